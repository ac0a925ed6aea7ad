/*
 * Plays a pooled hit or death effect made of an optional Animator and any child particle systems.
 * Init caches components, records each renderer's original sorting order, replaces the default
 * sprite material, hides the object and registers it in GameManager.damageEffectTable. Show
 * offsets the sort orders, tints magic and death particles, unhides the object, plays "spawn" and
 * schedules Remove. Remove hides the object again, resets the animator, stops the particles and
 * returns the object to ObjectPool.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageEffect : MonoBehaviour
{
    public EffectTypes objectType;
    public Transform thisTransform { get; private set; }
    private ParticleSystem[] thisParticles { get; set; }
    private Renderer[] renderers { get; set; }
    private Animator animator { get; set; }
    private bool init { get; set; }
    private Npc npc { get; set; }
    /// <summary>
    /// Original sorting orders, in the same order as renderers, so each Show adds its offset to the
    /// base values and not to the previous offset.
    /// </summary>
    private List<int> spriteOrder = new List<int>();

    public void Init(int type)
    {
        objectType = (EffectTypes)type;
        thisTransform = transform;

        animator = thisTransform.GetComponent<Animator>();
        if (animator == null)
        {
            animator = thisTransform.GetComponentInChildren<Animator>();
        }

        thisParticles = thisTransform.GetComponentsInChildren<ParticleSystem>();

        renderers = thisTransform.GetComponentsInChildren<Renderer>();
        if (renderers != null)
        {
            foreach (Renderer renderer in renderers)
            {
                spriteOrder.Add(renderer.sortingOrder);
                renderer.sortingLayerName = "npc";

                if (renderer.sharedMaterial == null)
                {
                    Helper.LogWarning("Null: " + (EffectTypes)type + ", object: " + renderer.name);
                }

                // Only renderers still using the built-in "Sprites-Default" material are switched
                // to the level's sprite material, and only when a level exists.
                if (PrefabManager.level != null && renderer.sharedMaterial != null && renderer.sharedMaterial.name == "Sprites-Default")
                {
                    renderer.sharedMaterial = PrefabManager.level.materialSprite;
                }
            }
        }

        Helper.SetLayer(thisTransform, (int)Layers.hidden);
        GameManager.damageEffectTable.TryAdd(thisTransform, this);
        InitComplete();
    }
    public void InitComplete()
    {
        ObjectPool.ObjectInitDone(gameObject);
        init = true;
    }
    public void Show(int spriteOrderOffset, Npc npcParent = null, Npc npcAttacker = null)
    {
        SetSpriteOrder(spriteOrderOffset);

        if (objectType == EffectTypes.magic)
        {
            SetMagicColor(npcAttacker);
        }
     
        Helper.SetLayer(thisTransform, (int)Layers.def);

        // Effects without an Animator are removed after 0.1 s, plus the particle allowance.
        float maxTimer = 0.1f;

        if (animator != null)
        {
            animator.Play("spawn");
            // The state info still describes the previous state until the Animator is updated.
            animator.Update(0f);
            // Lifetime is the length of the spawn state. For example, a 0.6 s clip with particles
            // gives Remove after 2.6 s.
            maxTimer = animator.GetCurrentAnimatorStateInfo(0).length;

            // Death tinting only happens for effects that have an Animator.
            if (objectType == EffectTypes.death)
            {
                SetDeathColor(npcParent);
            }
        }

        if (thisParticles != null && thisParticles.Length > 0)
        {
            maxTimer = maxTimer + 2f;
            PlayParticles();
        }

        Invoke("Remove", maxTimer);
    }
    private void SetSpriteOrder(int spriteOrderOffset)
    {
        if (renderers == null)
        {
            return;
        }

        // Renderers beyond the recorded count keep their current order.
        for (int i = 0; i < renderers.Length; i++)
        {
            if (spriteOrder.Count > i)
            {
                renderers[i].sortingOrder = spriteOrder[i] + spriteOrderOffset;
            }
        }
    }
    /// <summary>
    /// Tints every particle system with the heal colour of the attacker's enemy type, keeping each
    /// system's existing start alpha.
    /// </summary>
    private void SetMagicColor(Npc npcAttacker)
    {
        if (thisParticles == null || npcAttacker == null)
        {
            return;
        }
        
        foreach (ParticleSystem particle in thisParticles)
        {
            if (particle != null)
            {
                ParticleSystem.MainModule main = particle.main;
                Color color = Helper.HexToColor(Settings.EnemyHealEffectColor((EnemyTypes)npcAttacker.objectType));
                main.startColor = new Color(color.r, color.g, color.b, main.startColor.color.a);
            }
        }
    }
    private void SetDeathColor(Npc npcParent)
    {
        // Skipped when both common colours are fully transparent, since their alphas sum to zero.
        if (thisParticles == null || npcParent == null || npcParent.character == null || (npcParent.character.commonColor[0].a + npcParent.character.commonColor[1].a) == 0f)
        {
            return;
        }

        foreach (ParticleSystem particle in thisParticles)
        {
            if (particle != null)
            {
                ParticleSystem.MainModule main = particle.main;
                // Particles start at a colour between the NPC's two common colours, each scaled by
                // 1.4, which brightens them and also multiplies alpha.
                main.startColor = new ParticleSystem.MinMaxGradient(npcParent.character.commonColor[0] * 1.4f, npcParent.character.commonColor[1] * 1.4f);
            }
        }
    }
    private void PlayParticles()
    {
        if (thisParticles == null)
        {
            return;
        }

        foreach (ParticleSystem particle in thisParticles)
        {
            // Systems that are already playing are not restarted.
            if (!particle.isPlaying)
            {
                particle.Play();
            }
        }
    }
    private void StopParticles()
    {
        if (thisParticles == null)
        {
            return;
        }

        foreach (ParticleSystem particle in thisParticles)
        {
            particle.Stop();
        }
    }
    /// <summary>
    /// Called by the timer from Show, and public so it can also be called directly.
    /// </summary>
    public void Remove()
    {
        Helper.SetLayer(thisTransform, (int)Layers.hidden);

        if (animator != null)
        {
            animator.Play("idle");
        }
        StopParticles();

        ObjectPool.RemoveObject(ObjectKinds.damageEffect, (int)objectType, thisTransform);
    }
}
