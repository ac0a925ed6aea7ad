/*
 * Runs a pooled pickup for gold or diamonds: it is tossed out along a curve, can then be
 * collected, and fades out before going back to the pool. Init caches the sprite, shadow and
 * animator, sets sorting layers and registers the object in GameManager.collectableTable, so it
 * must run before Spawn. At the end of its arc, SpawnRoutine sets canCollect and, on first
 * registration in GameManager.collectableActive, schedules DeSpawn after 10 s. Collect and
 * QuickCollect clear canCollect and cancel that timer, so the reward is granted once.
 * FadeOutRoutine finally calls Remove, which hands the object back to ObjectPool.
 */
using Prime31;
using System.Collections;
using UnityEngine;

public class Collectable : MonoBehaviour
{
    /// <summary>
    /// Set in Init by casting the pool's integer type, and used to choose scale, flight target,
    /// sound and reward.
    /// </summary>
    public CollectableTypes objectType { get; private set; }
    private bool init { get; set; }
    /// <summary>
    /// Drop size set by Spawn; SetSize and GiveCollectAmount read it.
    /// </summary>
    private int amount { get; set; }
    public Transform thisTransform { get; private set; }
    private Transform thisGraphic { get; set; }
    private SpriteRenderer[] spriteRenderers { get; set; }
    private SpriteRenderer thisSprite { get; set; }
    private SpriteRenderer thisShadow { get; set; }
    private Color spriteColor { get; set; }
    private float spriteHeight { get; set; }
    private Animator thisAnimation { get; set; }
    /// <summary>
    /// Gate for both collect paths: true only between the end of the spawn arc and the start of
    /// collecting or despawning.
    /// </summary>
    public bool canCollect { get; private set; }

    public void Init(int type)
    {
        objectType = (CollectableTypes)type;
        thisTransform = transform;

        if (thisTransform != null)
        {
            spriteRenderers = thisTransform.GetComponentsInChildren<SpriteRenderer>();
            if (spriteRenderers != null)
            {
                for (int i = 0; i < spriteRenderers.Length; i++)
                {
                    // Any renderer whose name contains "shadow" goes on the shadow sorting layer,
                    // and the last such renderer becomes thisShadow.
                    if (spriteRenderers[i].name.Contains("shadow"))
                    {
                        spriteRenderers[i].sortingLayerName = "shadow";
                        thisShadow = spriteRenderers[i];
                    }
                    else
                    {
                        spriteRenderers[i].sortingLayerName = "npc";
                        // Only the first non-shadow renderer becomes the main sprite that later
                        // fades and scales.
                        if (thisSprite == null)
                        {
                            thisSprite = spriteRenderers[i];
                        }
                    }
                    spriteRenderers[i].sharedMaterial = PrefabManager.level.materialSprite;
                }
            }

            if (thisSprite != null)
            {
                spriteColor = thisSprite.color;
                // The sprite height is cached so SpawnRoutine can start the arc 20% of it above
                // the transform.
                spriteHeight = thisSprite.bounds.size.y;
                thisAnimation = thisSprite.GetComponent<Animator>();
                if (thisAnimation != null)
                {
                    thisAnimation.cullingMode = AnimatorCullingMode.CullCompletely;
                }
            }

            GameManager.collectableTable.TryAdd(thisTransform, this);
        }
        InitComplete();
    }
    public void InitComplete()
    {
        ObjectPool.ObjectInitDone(gameObject);
        init = true;
    }
    /// <summary>
    /// posOffset is the sideways distance of the toss and spriteOrder is the main sprite's sorting
    /// order.
    /// </summary>
    public void Spawn(float posOffset, int spriteOrder, int dropAmount = 1)
    {
        amount = dropAmount;

        // The object stays hidden until SpawnRoutine moves the sprite to the default layer after
        // its 0.5 s wait.
        Helper.SetLayer(thisTransform, (int)Layers.hidden);

        if (thisSprite != null)
        {
            thisSprite.sortingOrder = spriteOrder;
        }
        // Scale is reset to the type's base first because SetSize subtracts from the current
        // scale; without the reset, a pooled object would shrink a little more on each reuse.
        ResetSize();

        if (amount > 1)
        {
            SetSize();
        }

        StartCoroutine(SpawnRoutine(posOffset));
    }
    private void ResetSize()
    {
        switch (objectType)
        {
            case CollectableTypes.gold:
                thisTransform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
                break;
            case CollectableTypes.diamond:
                thisTransform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
                break;
        }
    }
    /// <summary>
    /// Looks up amount in the type's size list, starting at index 1, and shrinks each axis by 0.2
    /// per index. For example, gold at base 0.85 matching at index 2 becomes 0.45. If no entry
    /// matches, the base scale stays.
    /// </summary>
    private void SetSize()
    {
        if (!Settings.dropSizeAmount.ContainsKey(objectType))
        {
            return;
        }

        for (int i = 1; i < Settings.dropSizeAmount[objectType].Length; i++)
        {
            if (amount == Settings.dropSizeAmount[objectType][i])
            {
                thisTransform.localScale = new Vector3(thisTransform.localScale.x - (i * 0.2f), thisTransform.localScale.y - (i * 0.2f), thisTransform.localScale.z - (i * 0.2f));
                break;
            }
        }
    }
    private IEnumerator SpawnRoutine(float posOffset)
    {
        // Example: at y = 0 with spriteHeight 1, the arc starts at y 0.4, peaks through a control
        // point at y 1.4 halfway across, and lands at y 0.2, posOffset to the side.
        float startPosY = thisTransform.position.y + (spriteHeight * 0.2f);
        Vector3 startPos = new Vector3(thisTransform.position.x, startPosY + 0.2f, 0f);

        Vector3 controlPos = new Vector3(startPos.x + (posOffset * 0.5f), startPos.y + 1f, 0f);
        Vector3 targetPos = new Vector3(startPos.x + posOffset, startPosY, 0f);

        Vector3 startScale = new Vector3(0.4f, 0.4f, 0.4f);
        Vector3 endScale = new Vector3(1f, 1f, 1f);

        // At 4 units of moveTime per second, the arc lasts about 0.25 s after the wait.
        int moveSpeed = 4;
        float moveTime = 0f;

        yield return new WaitForSeconds(0.5f);

        if (thisSprite != null)
        {
            Helper.SetLayer(thisSprite.transform, (int)Layers.def);
        }

        while (moveTime < 1)
        {
            thisTransform.position = Helper.BezierCurve(startPos, controlPos, targetPos, moveTime);
            moveTime += moveSpeed * Time.deltaTime;

            if (thisSprite != null)
            {
                // Alpha rises as moveTime × 2 over the first half of the arc, reaching full
                // opacity halfway, and only while the sprite is still below full opacity.
                if (moveTime < 0.5f)
                {
                    if (thisSprite.color.a < 1f)
                    {
                        thisSprite.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, moveTime * 2f);
                    }
                }
                thisSprite.transform.localScale = Vector3.Lerp(startScale, endScale, moveTime);
            }

            yield return null;
        }

        // The loop exits once moveTime reaches 1, but its last position was computed from a
        // smaller moveTime, so the object is snapped onto the target.
        thisTransform.position = targetPos;

        if (thisSprite != null)
        {
            thisSprite.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, 1f);
            thisSprite.transform.localScale = endScale;

            if (thisAnimation != null)
            {
                thisAnimation.Play("bounce");
            }
        }
        ToggleShadow(true);
        canCollect = true;
        
        // The despawn timer is only scheduled when this object was newly added to the active set.
        if (GameManager.collectableActive.TryAdd(this))
        {
            Invoke("DeSpawn", 10f);
        }
    }
    private void DeSpawn()
    {
        // During the tutorial, the collectable stays collectable and never fades.
        if (GameManager.playData != null && GameManager.playData.tutorial)
        {
            return;
        }
        canCollect = false;
        FadeOut(5f, 0.1f);
    }

    /// <summary>
    /// Because canCollect is cleared before the flight starts, repeated calls do nothing.
    /// </summary>
    public void Collect()
    {
        if (canCollect)
        {
            canCollect = false;
            CancelInvoke("DeSpawn");
            StartCoroutine(CollectRoutine());
        }
    }

    /// <summary>
    /// Grants the reward at once and fades in place, with no flight to the HUD.
    /// </summary>
    public void QuickCollect()
    {
        if (canCollect)
        {
            canCollect = false;
            CancelInvoke("DeSpawn");
            GiveCollectAmount();
            FadeOut(5f, 0.1f);
        }
    }

    /// <summary>
    /// Flies the pickup to a fixed viewport spot: diamonds go to the lower right (0.92, 0.12) and
    /// gold to the upper right (0.92, 0.84). The control point is offset by one world unit toward
    /// the inside of the screen.
    /// </summary>
    private IEnumerator CollectRoutine()
    {
        Vector3 viewportTargetPos = new Vector3();
        Vector2 viewportControlOffset = new Vector2();
        switch (objectType)
        {
            case CollectableTypes.diamond:
                viewportTargetPos = new Vector3(0.92f, 0.12f, MainCamera.thisTransform.position.z);
                viewportControlOffset = new Vector2(-1, -1);
                AudioManager.PlayCollection((int)AudioTypes.collectDiamond, AudioKinds.general);
                break;
            case CollectableTypes.gold:
                viewportTargetPos = new Vector3(0.92f, 0.84f, MainCamera.thisTransform.position.z);
                viewportControlOffset = new Vector2(-1, 1);
                AudioManager.PlayCollection((int)AudioTypes.collectGold, AudioKinds.general);
                break;
        }

        Vector2 startPos = thisTransform.position;

        float moveSpeed = 0.05f;
        float acceleration = 0.06f;
        float moveTime = 0f;
        bool fadeOut = false;
        bool uiCamera = false;


        if (thisSprite != null)
        {
            thisSprite.sortingOrder = Settings.playerSortingOrder - 10;
        }
        ToggleShadow(false);

        while (moveTime < 1)
        {
            // The target is recomputed every frame from the main camera, so it follows a moving
            // camera.
            Vector2 targetPos = MainCamera.thisCamera.ViewportToWorldPoint(viewportTargetPos);

            Vector2 controlPos = new Vector2(targetPos.x + viewportControlOffset.x, targetPos.y + viewportControlOffset.y);

            if (uiCamera)
            {
                targetPos = UI.UICamera.thisCamera.ScreenToWorldPoint(MainCamera.thisCamera.WorldToScreenPoint(targetPos));
                controlPos = UI.UICamera.thisCamera.ScreenToWorldPoint(MainCamera.thisCamera.WorldToScreenPoint(controlPos));
            }

            thisTransform.position = Helper.BezierCurve(startPos, controlPos, targetPos, moveTime);

            // After 20% of the flight, the start and current positions are re-expressed through
            // screen space in UI camera world coordinates, so the object keeps its on-screen spot,
            // and it moves to layer 8.
            if (!uiCamera && moveTime > 0.2f)
            {
                uiCamera = true;
                startPos = UI.UICamera.thisCamera.ScreenToWorldPoint(MainCamera.thisCamera.WorldToScreenPoint(startPos));
                thisTransform.position = UI.UICamera.thisCamera.ScreenToWorldPoint(MainCamera.thisCamera.WorldToScreenPoint(thisTransform.position));
                Helper.SetLayer(thisTransform, 8, thisShadow != null ? thisShadow.transform : null);
            }

            // The fade starts once, past 75% of the flight, at four times the current speed.
            if (!fadeOut && moveTime > 0.75f)
            {
                fadeOut = true;
                FadeOut(moveSpeed * 4f, acceleration);
            }

            // Speed grows by acceleration each frame rather than each second.
            moveTime += moveSpeed * Time.deltaTime;
            moveSpeed += acceleration;

            yield return null;
        }

        // The reward is given when the flight ends, while the fade started above may still be
        // running.
        GiveCollectAmount();
    }
    /// <summary>
    /// Gold updates the energy button and diamonds are added to playData; any other type grants
    /// nothing.
    /// </summary>
    private void GiveCollectAmount()
    {
        switch (objectType)
        {
            case CollectableTypes.gold:
                UI.EnergyButton.UpdateAmount(amount, false);
                break;
            case CollectableTypes.diamond:
                GameManager.playData.collectAmount.TryIncrease(objectType, amount);
                break;
        }
    }
    /// <summary>
    /// The shadow is hidden and the animator is set back to idle before the shrink-and-fade runs.
    /// </summary>
    private void FadeOut(float speed = 5f, float acceleration = 0.1f)
    {
        ToggleShadow(false);

        if (thisAnimation != null)
        {
            thisAnimation.Play("idle");
        }

        StartCoroutine(FadeOutRoutine(speed, acceleration));
    }
    /// <summary>
    /// Shrinks the sprite from 1 to 0.4 while alpha drops as 1 − moveTime, with speed growing by
    /// acceleration each frame. For example, at speed 5 and 60 fps, the first step is about 0.083.
    /// </summary>
    private IEnumerator FadeOutRoutine(float speed, float acceleration)
    {
        Vector3 startScale = new Vector3(1f, 1f, 1f);
        Vector3 endScale = new Vector3(0.4f, 0.4f, 0.4f);
        float moveTime = 0f;

        while (moveTime < 1)
        {
            moveTime += speed * Time.deltaTime;
            speed += acceleration;

            if (thisSprite != null)
            {
                if (thisSprite.color.a > 0f)
                {
                    thisSprite.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, 1f - moveTime);
                }

                thisSprite.transform.localScale = Vector3.Lerp(startScale, endScale, moveTime);

                // The shadow only fades while it is on the default layer.
                if (thisShadow != null && thisShadow.gameObject.layer == (int)Layers.def)
                {
                    if (thisShadow.color.a > 0f)
                    {
                        thisShadow.color = new Color(1f, 1f, 1f, 1f - moveTime);
                    }
                }
            }

            yield return null;
        }

        // Returns the object to the pool once the fade completes.
        Remove();
    }
    private void ToggleShadow(bool state)
    {
        if (thisShadow == null)
        {
            return;
        }

        if (state)
        {
            Helper.SetLayer(thisShadow.transform, (int)Layers.def);
            // Showing the shadow restores full opacity because an earlier fade may have lowered
            // its alpha.
            thisShadow.color = new Color(1, 1, 1, 1f);
        }
        else
        {
            Helper.SetLayer(thisShadow.transform, (int)Layers.hidden);
        }
    }
    private void Remove()
    {
        ObjectPool.RemoveObject(ObjectKinds.collectable, (int)objectType, thisTransform);
    }
}
