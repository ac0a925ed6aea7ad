/*
 * Shows an NPC's health. Create either attaches a component that forwards to the screen's player
 * bar or spawns a world bar prefab above the NPC; Init then sets that bar up hidden, green, and
 * parented to the NPC's head or body. UpdateBar turns hp into a fraction; for world bars it swaps
 * between green and yellow at 50%, scales the current bar, shows it for ten seconds and lets the
 * red bar catch up after 0.4 s. Bars are shown and hidden by moving them between the default and
 * hidden layers. The static instance holds only the most recently created bar.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using System.Linq;


public class NpcHpBar : MonoBehaviour
{
    public static NpcHpBar instance { get; private set; }
    public static UI.PlayerHpBar playerBar;
    /// <summary>
    /// Fraction of max hp after UpdateBar, although Init starts it at 100.
    /// </summary>
    public float hpPercent = 0f;
    public Transform barGreen;
    public Transform barYellow;
    public Transform barRed;

    Transform thisTransform { get; set; }
    Transform barCurrent { get; set; }
    SpriteRenderer[] spriteList { get; set; }
    int layerOrderOffset { get; set; }
    Npc npc { get; set; }
    Transform npcHead { get; set; }
    /// <summary>
    /// Sorting orders of spriteList captured in Init, matched by index.
    /// </summary>
    private readonly List<int> spriteOrder = new List<int>();
    private Vector3 defaultScale = Vector3.one;
    private Quaternion defaultRotation = Quaternion.AngleAxis(0, Vector3.forward);
    private ObjectKinds parentKind { get; set; }

    /// <summary>
    /// The player uses the screen's bar, while other kinds get a bar spawned 0.3 units above
    /// their collider.
    /// </summary>
    public static NpcHpBar Create(Npc npcParent)
    {
        // Cleared first, so a missing prefab returns null rather than the previous bar.
        instance = null;
        if (npcParent.objectKind == ObjectKinds.player)
        {
            playerBar = UI.PlayerHpBar.instance;
            instance = npcParent.gameObject.AddComponent<NpcHpBar>();
        }
        else if (PrefabManager.level != null && PrefabManager.level.hpBar != null)
        {
            instance = Instantiate(PrefabManager.level.hpBar, new Vector3(npcParent.character.thisCollider.bounds.center.x, npcParent.character.thisCollider.bounds.max.y + 0.3f, 0f), Quaternion.identity);
        }
        if (instance != null)
            instance.Init(npcParent.objectKind, npcParent);

        return instance;
    }

    public void Init(ObjectKinds kind, Npc npcParent = null)
    {
        parentKind = kind;
        if (npcParent != null)
            npc = npcParent;

        hpPercent = 100f;
        // Player bars record only the kind and owner; with no thisTransform, the world-bar layer
        // calls do nothing for them.
        if (parentKind != ObjectKinds.player)
        {
            thisTransform = transform;

            if ((spriteList = thisTransform.GetComponentsInChildren<SpriteRenderer>()) != null)
                SaveSpriteOrder();

            // Player-base bars keep their spawn position and are not parented.
            if (parentKind != ObjectKinds.playerBase)
            {
                if ((npcHead = FindNpcHead()) != null)
                    SetBarPosition();
            }

            HideBar();
            barCurrent = barGreen;
            if (barYellow != null)
                barYellow.gameObject.layer = (int)Layers.hidden;
        }
    }

    /// <summary>
    /// Places the bar 0.5 above the collider top, shifted left by 10% of its width: center x 2,
    /// width 1 and top 3 give (1.9, 3.5). defaultScale is read after parenting, so it is the local
    /// scale under the new parent.
    /// </summary>
    private void SetBarPosition()
    {
        if (npc == null || thisTransform == null)
            return;

        thisTransform.position = new Vector3(npc.character.thisCollider.bounds.center.x
                                               - (npc.character.thisCollider.size.x * 0.1f),
                                             npc.character.thisCollider.bounds.max.y + 0.5f, 0f);
        if (npcHead != null)
            thisTransform.SetParent(npcHead.transform);
        else
            thisTransform.SetParent(npc.character.transform);

        defaultScale = thisTransform.localScale;
    }

    /// <summary>
    /// Four passes over the character's children: tag "head", name containing "head", name
    /// containing the UnitTypes name plus "_body", then "body". The first hit wins.
    /// </summary>
    private Transform FindNpcHead()
    {
        if (npc != null && npc.character != null && npc.character.thisTransform != null)
        {
            Transform[] children = npc.character.thisTransform.GetComponentsInChildren<Transform>();
            foreach (var child in children)
            {
                if (child.tag == "head")
                    return child;
            }
            string searchKey = "head";
            foreach (var child in children)
            {
                if (child.name.Contains(searchKey))
                    return child;
            }
            searchKey = ((UnitTypes)npc.objectType).ToString() + "_body";
            foreach (var child in children)
            {
                if (child.name.Contains(searchKey))
                    return child;
            }
            searchKey = "body";
            foreach (var child in children)
            {
                if (child.name.Contains(searchKey))
                    return child;
            }
        }

        if (Settings.isEditor)
            Helper.LogWarning("HpBar: No head found for: " + npc.objectKind 
                              + ", ID: " + Helper.GetNameFromEnum(npc.objectKind, npc.objectType));
        return null;
    }

    private void SaveSpriteOrder()
    {
        if (spriteList == null)
            return;

        for (int i = 0; i < spriteList.Length; i++)
        {
            spriteOrder.Add(spriteList[i].sortingOrder);
        }
    }

    /// <summary>
    /// Restores the saved orders first, so the offset is absolute rather than cumulative.
    /// </summary>
    public void SetSpriteOrder(int orderOffset)
    {
        if (spriteList == null)
            return;

        ResetSpriteOrder();

        for (int i = 0; i < spriteList.Length; i++)
        {
            spriteList[i].sortingOrder += orderOffset;
        }
    }

    private void ResetSpriteOrder()
    {
        if (spriteList == null)
            return;

        for (int i = 0; i < spriteList.Length; i++)
        {
            if (spriteOrder.Count > i)
                spriteList[i].sortingOrder = spriteOrder[i];
        }
    }

    /// <summary>
    /// With hp 30 and maxHp 100 the fraction is 0.3, which selects the yellow bar; zero or less
    /// hides the bar.
    /// </summary>
    public void UpdateBar(float hp, float maxHp, bool show = true)
    {
        if (GameManager.gameState == GameStates.finished)
        {
            HideBar();
            return;
        }

        hpPercent = hp / maxHp;
        if (hpPercent > 0)
        {
            if (parentKind == ObjectKinds.player)
            {
                playerBar.UpdateBars(hpPercent);
            }
            else
                UpdateBars(show);
        }
        else
        {
            HideBar();
        }
    }

    /// <summary>
    /// Crossing 0.5 in either direction swaps green and yellow by layer. When shown, the ten-second
    /// hide timer restarts, and the red bar trails the current one by 0.4 s; otherwise red updates
    /// at once.
    /// </summary>
    private void UpdateBars(bool show)
    {
        if (barCurrent == barGreen && hpPercent < 0.5f)
        {
            barYellow.gameObject.layer = (int)Layers.def;
            barGreen.gameObject.layer = (int)Layers.hidden;
            barCurrent = barYellow;
        }
        else if (barCurrent != barGreen && hpPercent >= 0.5f)
        {
            barGreen.gameObject.layer = (int)Layers.def;
            barYellow.gameObject.layer = (int)Layers.hidden;
            barCurrent = barGreen;
        }
        barCurrent.localScale = new Vector2(Mathf.Clamp(hpPercent, 0f, 1f), barCurrent.localScale.y);

        if (show)
        {
            CancelInvoke("HideBar");
            ShowBar();
            Invoke("HideBar", 10f);
            Invoke("UpdateRedBar", 0.4f);
        }
        else
            UpdateRedBar();
    }

    public void UpdateRedBar()
    {
        barRed.localScale = new Vector2(Mathf.Clamp(hpPercent, 0f, 1f), barCurrent.localScale.y);
    }

    /// <summary>
    /// After the bar moves to the default layer, whichever of yellow or green is not current is put
    /// back on hidden.
    /// </summary>
    private void ShowBar()
    {
        if (thisTransform != null)
            Helper.SetLayer(thisTransform, (int)Layers.def);
        if (barCurrent != barYellow)
            barYellow.gameObject.layer = (int)Layers.hidden;
        else if (barCurrent != barGreen)
            barGreen.gameObject.layer = (int)Layers.hidden;
    }

    public void HideBar()
    {
        // The player's screen bar hides only at zero health or less.
        if (parentKind == ObjectKinds.player && hpPercent <= 0)
        {
            playerBar.HideBar();
            return;
        }
        if (thisTransform != null)
            Helper.SetLayer(thisTransform, (int)Layers.hidden);
    }

    /// <summary>
    /// Resets to defaultScale, then divides by the resulting lossyScale so the parent's scale is
    /// cancelled; defaultScale 1 under a lossy scale of 2 gives a local scale of 0.5. Rotation is
    /// forced back to the identity in world space.
    /// </summary>
    public void LockRotationAndScale()
    {
        if (thisTransform != null)
        {
            if (thisTransform.localScale != defaultScale)
            {
                thisTransform.localScale = defaultScale;
                thisTransform.localScale = new Vector3(defaultScale.x / thisTransform.lossyScale.x, defaultScale.y / thisTransform.lossyScale.y, defaultScale.z / thisTransform.lossyScale.z);
            }
            if (thisTransform.rotation != defaultRotation)
            {
                thisTransform.rotation = defaultRotation;
            }
        }
    }
}
