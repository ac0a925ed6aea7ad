/*
 * Sets up and drives the visual side of one NPC. Init takes the character transform and its owning
 * Npc, gathers the Animator, audio source, collider, renderers and shadow, and wires animation
 * events to the parent's attack handlers. It then tries to build an override controller and
 * finally saves each renderer's starting sorting order. Later calls work from that saved state:
 * the sorting methods shift non-shadow renderers from the saved baseline, the overlay methods swap
 * shared materials except on skipOverlay renderers, and Scale tweens toward a multiple of the
 * scale and position captured in Init. Init must run first, because every other method reads what
 * it fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class NpcCharacter : MonoBehaviour
{
    /// <summary>
    /// Sorting order of each entry in renderers, matched by index and filled by SaveSpriteOrder;
    /// ResetSpriteOrder restores from it, so it must be captured before any offset is applied.
    /// </summary>
    public List<int> spriteOrder = new List<int>();
    /// <summary>
    /// Clip slot names for which FindAnimationClip found no match; MarkMissingAnimations turns them
    /// into Animator flags or warnings.
    /// </summary>
    public List<string> missingAnimations = new List<string>();
    /// <summary>
    /// Sprite renderers left untouched by AddMaterialOverlay and RemoveMaterialOverlay; Init adds
    /// the shadow here.
    /// </summary>
    public List<SpriteRenderer> skipOverlay = new List<SpriteRenderer>();
    public Color[] commonColor = new Color[2];

    Npc npcParent { get; set; }
    /// <summary>
    /// Running scale coroutine, kept so a new Scale call can stop it before starting another.
    /// </summary>
    IEnumerator scaleRoutine;
    bool shrinked { get; set; }
    bool grown { get; set; }
    bool spritesChanged { get; set; }
    public Transform thisTransform { get; private set; }
    public Transform towerPerson { get; private set; }
    public AnimationList animationList { get; private set; }
    public Animator animator { get; private set; }
    public AnimationEvents animationEvents { get; private set; }
    public BoxCollider2D thisCollider { get; private set; }
    public AudioSource audioSource { get; private set; }
    public SpriteRenderer[] spriteRenderers { get; private set; }
    public Renderer[] renderers { get; private set; }
    public List<Sprite> originalSprites { get; private set; }
    public SpriteRenderer thisShadow { get; private set; }
    public int spriteOffset { get; private set; }
    public int spriteOrderOffset { get; private set; }
    /// <summary>
    /// Set by SetSpriteOrder; highest and lowest start from the applied order itself, so they
    /// always span at least that value.
    /// </summary>
    public int currentSpriteOrder { get; private set; }
    public int highestSpriteOrder { get; private set; }
    public int lowestSpriteOrder { get; private set; }
    public Bounds spriteBounds { get; private set; }
    /// <summary>
    /// Read in Init before ScaleCharacter scales the parent, so it is the character's own local
    /// scale; ScaleAnim and Reset use it as the baseline.
    /// </summary>
    public Vector3 originalScale { get; set; }
    public Vector2 originalPos { get; set; }
    public float attack1AnimLength { get; set; }
    public float attack2AnimLength { get; set; }

    /// <summary>
    /// Returns without setting anything when either argument is null. The shadow must be found
    /// before SetSortingLayer, which gives it its own layer and leaves it out of the npc or tower
    /// layer.
    /// </summary>
    public void Init(Transform trans, Npc parent)
    {
        if (trans == null || parent == null)
            return;

        npcParent = parent;
        thisTransform = trans;

        // Towers keep their Animator on a child named "Pers"; other kinds carry it on the
        // character itself.
        if (npcParent.objectKind == ObjectKinds.tower)
        {
            towerPerson = thisTransform.Find("Pers");
            if (towerPerson != null)
                animator = towerPerson.GetComponent<Animator>();
        }
        else
            animator = thisTransform.GetComponent<Animator>();

        audioSource = thisTransform.GetComponent<AudioSource>();
        // A source is added only when none exists and AudioManager reports this kind and type
        // needs one; it is built from the sfx prefab's AudioSource and set to loop, and any source
        // found or made is registered with AudioManager.
        if (audioSource == null && AudioManager.NeedExternalAudioSource(npcParent.objectKind, npcParent.objectType))
        {
            if (Settings.isEditor)
                Helper.Log("Creating missing AudioSource for: " + thisTransform.name
                           + ", Would be better to add an AudioSource component manually to the prefab.");

            if (AudioManager.instance != null && AudioManager.instance.sfxSourcePrefab != null)
            {
                audioSource = thisTransform.gameObject.AddComponent<AudioSource>(
                    AudioManager.instance.sfxSourcePrefab.GetComponent<AudioSource>());
                audioSource.loop = true;
            }
        }
        if (audioSource != null)
            AudioManager.AddExternalAudioSource(audioSource);

        originalScale = thisTransform.localScale;
        originalPos = thisTransform.localPosition;
        thisCollider = thisTransform.GetComponent<BoxCollider2D>();
        animationList = thisTransform.GetComponent<AnimationList>();

        spriteRenderers = thisTransform.GetComponentsInChildren<SpriteRenderer>();
        renderers = thisTransform.GetComponentsInChildren<Renderer>();

        if (animator != null)
        {
            animationEvents = animator.transform.GetComponent<AnimationEvents>();
            // CullCompletely stops the animation while the renderers are not visible.
            animator.cullingMode = AnimatorCullingMode.CullCompletely;
            // The assignment inside the condition adds an AnimationEvents component when none
            // exists, so the parent's MeleeAttack, MeleeSfx and RangedAttack handlers are
            // subscribed in both cases.
            if (animationEvents != null || (animationEvents = animator.gameObject.AddComponent<AnimationEvents>()) != null)
            {
                animationEvents.meleeAttack += npcParent.MeleeAttack;
                animationEvents.meleeSfx += npcParent.MeleeSfx;
                animationEvents.rangedAttack += npcParent.RangedAttack;
            }
        }
        else
            Helper.Log("Missing Animator for: " + parent.objectKind + ", objectType ID:" + parent.objectType);

        // Towers skip the shadow lookup, so their thisShadow stays null and no renderer is
        // excluded from sorting or overlays.
        if (npcParent.objectKind != ObjectKinds.tower)
            thisShadow = GetShadow();
        if (thisShadow != null)
            skipOverlay.Add(thisShadow);

        ScaleCharacter();

        originalSprites = new List<Sprite>();
        if (spriteRenderers != null)
        {
            spriteBounds = Helper.GetSpriteBounds(npcParent.thisTransform, spriteRenderers);
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                // Every sprite renderer gets the level's shared sprite material, which
                // RemoveMaterialOverlay later restores; only renderers with a sprite are added to
                // originalSprites, so its indices need not match spriteRenderers.
                if (PrefabManager.level != null)
                    spriteRenderers[i].sharedMaterial = PrefabManager.level.materialSprite;
                if (spriteRenderers[i].sprite != null)
                    originalSprites.Add(spriteRenderers[i].sprite);
            }
        }
        commonColor = Settings.GetCommonColor(npcParent.objectKind, npcParent.objectType);
        SetSortingLayer();

        if (Settings.isEditor)
            ComponentCheck();
        SetAnimations();
        SaveSpriteOrder();
    }

    /// <summary>
    /// Scales the parent transform rather than the character, skipping zero, negative and near-1
    /// values; a scale of 1.5 on a parent at (1,1,1) gives (1.5,1.5,1.5).
    /// </summary>
    private void ScaleCharacter()
    {
        var scale = npcParent.baseStats.scale;
        if (scale > 0
            && !Mathf.Approximately(scale, 1f))
            thisTransform.parent.localScale *= npcParent.baseStats.scale;
    }

    /// <summary>
    /// In the editor, draws spriteBounds as a white wire box offset by this transform's position.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        var center = thisTransform.position + spriteBounds.center;
        var size = spriteBounds.size;

        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(center, size);
    }

    private void ComponentCheck()
    {
        if (animationEvents == null)
            Helper.LogMissing("AnimationEvents", npcParent.objectKind, npcParent.objectType);

        if (animator == null)
            Helper.LogMissing("Animator", npcParent.objectKind, npcParent.objectType);
        else if (animator.runtimeAnimatorController == null)
            Helper.LogMissing("Animator RuntimeAnimatorController", npcParent.objectKind, npcParent.objectType);

        if (thisCollider == null)
            Helper.LogMissing("BoxCollider2D", npcParent.objectKind, npcParent.objectType);
    }

    /// <summary>
    /// Returns the first sprite renderer tagged "shadow", or whose own or parent's name contains
    /// "shadow"; with no match it logs the missing shadow and returns null.
    /// </summary>
    private SpriteRenderer GetShadow()
    {
        if (spriteRenderers != null)
        {
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                if (spriteRenderers[i].tag == "shadow"
                    || spriteRenderers[i].name.Contains("shadow", true)
                    || (spriteRenderers[i].transform.parent != null && spriteRenderers[i].transform.parent.name.Contains("shadow", true)))
                    return spriteRenderers[i];
            }
        }

        Helper.LogMissing("ThisShadow", npcParent.objectKind, npcParent.objectType);
        return null;
    }

    private void SetSortingLayer()
    {
        if (renderers == null)
            return;

        string layerName = "npc";
        if (npcParent.objectKind == ObjectKinds.tower)
            layerName = "tower";

        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != thisShadow)
                renderers[i].sortingLayerName = layerName;
        }
        if (thisShadow != null)
            thisShadow.sortingLayerName = "shadow";
    }

    /// <summary>
    /// Shows or hides the shadow by moving it between the default and hidden layers; does nothing
    /// when there is no shadow.
    /// </summary>
    public void ToggleShadow(bool state)
    {
        if (thisShadow == null)
            return;

        if (state)
            Helper.SetLayer(thisShadow.transform, (int)Layers.def);
        else
            Helper.SetLayer(thisShadow.transform, (int)Layers.hidden);
    }

    /// <summary>
    /// Appends each renderer's current sortingOrder; Init calls it last, after SetSortingLayer.
    /// </summary>
    private void SaveSpriteOrder()
    {
        if (renderers == null)
            return;

        for (int i = 0; i < renderers.Length; i++)
        {
            spriteOrder.Add(renderers[i].sortingOrder);
        }
    }

    /// <summary>
    /// With offset 2 and orderOffset 3, the shift is 2*500 + 3*50 = 1150 on top of each saved
    /// order.
    /// </summary>
    public void SetSpriteOffset(int offset, int orderOffset)
    {
        spriteOffset = offset;
        spriteOrderOffset = orderOffset;

        SetSpriteOrder((offset * 500) + (orderOffset * 50));
    }

    public void SetSpriteOrder(int order)
    {
        if (renderers == null)
            return;

        // Restoring first makes the shift absolute from the saved baseline; without it, repeated
        // calls would stack their offsets. With saved orders 0, 3 and -1 and order 1150, the
        // renderers become 1150, 1153 and 1149, giving highest 1153 and lowest 1149. The shadow
        // keeps its saved order.
        ResetSpriteOrder();
        int highest = order;
        int lowest = order;
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != thisShadow)
            {
                renderers[i].sortingOrder += order;
                if (renderers[i].sortingOrder > highest)
                    highest = renderers[i].sortingOrder;
                if (renderers[i].sortingOrder < lowest)
                    lowest = renderers[i].sortingOrder;
            }
        }

        highestSpriteOrder = highest;
        lowestSpriteOrder = lowest;
        currentSpriteOrder = order;
    }

    /// <summary>
    /// Renderers with no saved entry keep their current order.
    /// </summary>
    public void ResetSpriteOrder()
    {
        if (renderers == null)
            return;

        for (int i = 0; i < renderers.Length; i++)
        {
            if (spriteOrder.Count > i)
                renderers[i].sortingOrder = spriteOrder[i];
        }
    }

    /// <summary>
    /// Builds an override of the level's shared npcAnimController, filling each of its clip slots
    /// with the best match from the character's own clips, then assigns it. It returns early when
    /// the animator, its name or controller, or the level controller is missing.
    /// </summary>
    public void SetAnimations()
    {
        if (animator == null || animator.name == string.Empty || animator.runtimeAnimatorController == null
            || PrefabManager.level == null || PrefabManager.level.npcAnimController == null)
            return;

        if (animationList == null)
            animationList = thisTransform.gameObject.AddComponent<AnimationList>();
        // Stores the character's own clips before the override replaces the controller;
        // FindAnimationClip searches this list.
        animationList.animationClips = animator.runtimeAnimatorController.animationClips;

        AnimatorOverrideController animOverride = new AnimatorOverrideController();
        animOverride.runtimeAnimatorController = PrefabManager.level.npcAnimController;
        for (int i = 0; i < animOverride.animationClips.Length; i++)
        {
            var key = animOverride.animationClips[i].name;

            AnimationClip tmpAnim = null;
            // A slot with no match keeps the shared controller's clip, and its name is recorded in
            // missingAnimations.
            if ((tmpAnim = FindAnimationClip(key)) != null)
            {
                animOverride[key] = tmpAnim;

                if (key == "attack1")
                    attack1AnimLength = tmpAnim.length;
                else if (key == "attack2")
                {
                    npcParent.secondAttack = true;
                    attack2AnimLength = tmpAnim.length;
                }
                else if (attack1AnimLength == 0f
                    && tmpAnim.name.Contains("attack", true))
                    attack1AnimLength = tmpAnim.length;

                if (tmpAnim.name.Contains("attack", true)                    
                    && !PrefabManager.modifiedClips.Contains(tmpAnim))
                {
                    if (tmpAnim.events.Length > 0 && tmpAnim.events[0] != null)
                    {
                        var animEvents = tmpAnim.events;
                        var animEvent = animEvents[0];
                        // Clips are shared assets, so the event is moved earlier by 0.1 seconds
                        // only once per clip, tracked through modifiedClips. events gives a copy,
                        // so the changed events are written back.
                        animEvent.time -= 0.1f;
                        tmpAnim.events = animEvents;

                        // For a melee hit, a MeleeSfx event is added at 70% of the shifted time:
                        // an event at 0.5 s moves to 0.4 s, and the sound fires at 0.28 s.
                        if (animEvent.functionName == "MeleeAttack")
                        {
                            var sfxEvent = new AnimationEvent();
                            sfxEvent.functionName = "MeleeSfx";
                            sfxEvent.time = animEvent.time * 0.7f;
                            tmpAnim.AddEvent(sfxEvent);
                        }

                        PrefabManager.modifiedClips.Add(tmpAnim);
                    }
                    else if (Settings.isEditor && npcParent.objectKind != ObjectKinds.player)
                        Helper.LogWarning("Missing Animation event for " + tmpAnim.name
                                          + " on " + npcParent.objectKind + " Enum ID: " + npcParent.objectType);
                }
            }
            else
                missingAnimations.TryAdd(key);
        }
        // MarkMissingAnimations runs after this assignment so its bools are set on the new
        // controller's parameters.
        animator.runtimeAnimatorController = animOverride;

        MarkMissingAnimations();
    }

    /// <summary>
    /// Clears pending attack and damage triggers so they don't fire on a later transition.
    /// </summary>
    public void ResetTriggers()
    {
        if (animator == null)
            return;

        animator.ResetTrigger("attack");
        animator.ResetTrigger("damage");
    }

    /// <summary>
    /// Three passes, each returning the first hit: exact name, name containing clipName, then name
    /// containing clipName without its last character. For "attack1" and a clip "orc_attack", the
    /// first two passes fail and the third matches on "attack". A missing "still" falls back to the
    /// same search for "idle".
    /// </summary>
    private AnimationClip FindAnimationClip(string clipName)
    {
        if (animationList == null || animationList.animationClips == null)
            return null;

        for (int i = 0; i < animationList.animationClips.Length; i++)
        {
            if (animationList.animationClips[i] != null
                && animationList.animationClips[i].name == clipName)
                return animationList.animationClips[i];
        }
        for (int i = 0; i < animationList.animationClips.Length; i++)
        {
            if (animationList.animationClips[i] != null
                && animationList.animationClips[i].name.Contains(clipName, true))
                return animationList.animationClips[i];
        }
        for (int i = 0; i < animationList.animationClips.Length; i++)
        {
            if (animationList.animationClips[i] != null
                && animationList.animationClips[i].name.Contains(clipName.Remove(clipName.Length - 1, 1), true))
                return animationList.animationClips[i];
        }
        if (clipName == "still")
            return FindAnimationClip("idle");

        return null;
    }

    /// <summary>
    /// Missing damage, dead and cheer clips set matching bools to false; missing attack3 and
    /// attack4 are accepted silently. Any other name gives an editor warning, except on towers.
    /// </summary>
    private void MarkMissingAnimations()
    {
        if (missingAnimations == null)
            return;

        for (int i = 0; i < missingAnimations.Count; i++)
        {
            switch (missingAnimations[i])
            {
                case "damage":
                    animator.SetBool("hasDamage", false); 
                    break;
                case "dead":
                    animator.SetBool("hasDead", false); 
                    break;
                case "cheer":
                    animator.SetBool("hasCheer", false); 
                    break;
                case "attack3":
                    break;
                case "attack4":
                    break;
                default:
                    if (Settings.isEditor && npcParent.objectKind != ObjectKinds.tower)
                    {
                        var tmpName = Helper.GetNameFromEnum(npcParent.objectKind, npcParent.objectType);
                        // While an object pool exists, each object name is warned about once
                        // through GameInfo.errorObjects; a repeat returns from the whole method
                        // and skips the remaining entries.
                        if (ObjectPool.instance != null)
                        {
                            if (GameInfo.instance.errorObjects.Contains(tmpName))
                                return;
                            GameInfo.instance.errorObjects.Add(tmpName);
                        }
                        Helper.LogWarning("Missing Animation: " + missingAnimations[i] + " on " + npcParent.objectKind
                                          + ": " + tmpName);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// A null material is ignored; renderers already using mat are not reassigned.
    /// </summary>
    public void AddMaterialOverlay(Material mat)
    {
        if (mat == null)
            return;

        foreach (var renderer in spriteRenderers)
        {
            if (!skipOverlay.Contains(renderer)
                && renderer.sharedMaterial != mat)
                renderer.sharedMaterial = mat;
        }
    }

    /// <summary>
    /// Puts the level's sprite material back on every renderer outside skipOverlay; does nothing if
    /// that material is unavailable.
    /// </summary>
    public void RemoveMaterialOverlay()
    {
        if (spriteRenderers == null)
            return;
        if (PrefabManager.level == null || PrefabManager.level.materialSprite == null)
            return;

        foreach (var renderer in spriteRenderers)
        {
            if (!skipOverlay.Contains(renderer)
                && renderer.sharedMaterial != PrefabManager.level.materialSprite)
                renderer.sharedMaterial = PrefabManager.level.materialSprite;
        }
    }

    /// <summary>
    /// Restores full opacity and keeps each renderer's RGB.
    /// </summary>
    private void ResetColor()
    {
        if (spriteRenderers == null)
            return;

        foreach (var renderer in spriteRenderers)
        {
            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1f);
        }
    }
        
    /// <summary>
    /// Stopping the previous routine keeps two tweens from fighting over the transform; the default
    /// factor of 1 returns to the original size.
    /// </summary>
    public void Scale(float scaleFactor = 1f)
    {
        // The player ignores scaling while the player's grow effect is active.
        if (npcParent.objectKind == ObjectKinds.player && Player.GrowActive())
            return;

        if (scaleRoutine != null)
            StopCoroutine(scaleRoutine);

        scaleRoutine = ScaleAnim(scaleFactor);
        StartCoroutine(scaleRoutine);
    }

    /// <summary>
    /// The target position drops by the height lost, so the feet stay put: originalScale.y 1 and
    /// factor 0.5 give targetScale.y 0.5 and targetPos.y originalPos.y - 0.5. The x scale's sign
    /// follows npcParent.moveDirection.x, so facing is kept throughout.
    /// </summary>
    IEnumerator ScaleAnim(float scaleFactor)
    {
        var speed = 10f;
        var moveTime = 0f;
        Vector2 startScale = thisTransform.localScale;
        Vector2 startPos = thisTransform.localPosition;
        Vector2 targetScale = originalScale * scaleFactor;
        Vector2 targetPos = new Vector2(originalPos.x, originalPos.y - (originalScale.y - targetScale.y));

        while (moveTime < 1f)
        {
            thisTransform.localScale = Vector2.Lerp(new Vector2(Mathf.Abs(startScale.x) * npcParent.moveDirection.x, startScale.y),
                                                    new Vector2(Mathf.Abs(targetScale.x) * npcParent.moveDirection.x, targetScale.y),
                                                    moveTime);
            thisTransform.localPosition = Vector2.Lerp(startPos, targetPos, moveTime);

            // At speed 10 the animation ends after about 0.1 seconds; the target is set exactly
            // after the last step.
            moveTime += speed * Time.deltaTime;
            yield return null;
        }

        thisTransform.localScale = new Vector2(Mathf.Abs(targetScale.x) * npcParent.moveDirection.x, targetScale.y);
        thisTransform.localPosition = targetPos;
    }

    /// <summary>
    /// Restores the scale and position captured in Init, the level sprite material and full
    /// opacity.
    /// </summary>
    public void Reset()
    {
        thisTransform.localScale = originalScale;
        thisTransform.localPosition = originalPos;
        RemoveMaterialOverlay();
        ResetColor();
    }
}
