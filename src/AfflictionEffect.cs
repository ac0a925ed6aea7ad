/*
 * Builds and runs a visual effect for pooled or standalone use. Init caches the transform,
 * particle systems and renderers, records each renderer's starting sorting order, moves renderers
 * onto the "npc" sorting layer unless they use "BackgroundFront", and hides the object. Show then
 * may parent it to an Npc, offsets the sorting orders, tints magic particles or fits the
 * invulnerability effect, unhides it and plays particles. Stop hides it again, and Remove also
 * returns pooled instances to ObjectPool. Init must run before Show, which relies on the cached
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class AfflictionEffect : MonoBehaviour {

	// is the AfflictionEffect for an object pool or an NPC - maybe this should be diferent classes
	bool forObjectPool { get; set; }

	public EffectTypes objectType;

	public Transform thisTransform { get; private set; }
	ParticleSystem[] thisParticles { get; set; }
	SpriteRenderer[] spriteRenderers { get; set; }
	Renderer[] renderers { get; set; }
	Bounds spriteBounds { get; set; }
	/// <summary>
	/// Base sorting order per renderer, index-aligned with renderers, so every offset applies to
	/// the original value and repeated Show calls never add up.
	/// </summary>
	List<int> spriteOrder = new List<int> ();

	bool init { get; set; }

	/// <summary>
	/// With objectPool false there is no table registration and no InitComplete call here, so init
	/// stays false until InitComplete is called separately.
	/// </summary>
	public void Init (int type, bool objectPool = true) {
		objectType = (EffectTypes)type;
		forObjectPool = objectPool;

		thisTransform = transform;
		thisParticles = thisTransform.GetComponentsInChildren<ParticleSystem> ();

		if ((spriteRenderers = thisTransform.GetComponentsInChildren<SpriteRenderer> ()) != null) {
			spriteBounds = Helper.GetSpriteBounds (thisTransform, spriteRenderers);
		}

		if ((renderers = thisTransform.GetComponentsInChildren<Renderer> ()) != null) {
			for (int i=0; i < renderers.Length; i++) {
				spriteOrder.Add (renderers [i].sortingOrder);

				// sprites for background effects are set in level prefab sortingLayer dropdown
				if (renderers [i].sortingLayerName != "BackgroundFront") {
					renderers [i].sortingLayerName = "npc";
				}
				// The default material is swapped only once a level exists, so effects initialised
				// earlier keep it.
				if ((PrefabManager.level != null) && (renderers [i].sharedMaterial != null) && (renderers [i].sharedMaterial.name == "Sprites-Default")) {
					renderers [i].sharedMaterial = PrefabManager.level.materialSprite;
				}

			}
		}

		// The effect starts on the hidden layer; only Show moves it to Layers.def.
		Helper.SetLayer (thisTransform, (int)Layers.hidden);

		if (forObjectPool) {
			GameManager.afflictionEffectTable.TryAdd (thisTransform, this);

			InitComplete ();
		}

	}

	public void InitComplete () {
		ObjectPool.ObjectInitDone (gameObject);
		init = true;
	}

	public void Show (int spriteOrderOffset, Npc npcParent = null, Npc npcAttacker = null) {

		// if for enemy - make child of enemy
		if (npcParent != null) {
			thisTransform.SetParent (npcParent.thisTransform);
		}

		// Example: a renderer recorded at order 2 gets 12 with offset 10, and still 12 on a second
		// Show with offset 10.
		SetSpriteOrder (spriteOrderOffset);

		// colorize magic effect to corresponding character
		if (objectType == EffectTypes.magic) {
			SetMagicColor (npcAttacker);
		}

		if (objectType == EffectTypes.invulnerable) {
			InvulnerableFit (npcParent);
		}

		Helper.SetLayer (thisTransform, (int)Layers.def);
		PlayParticles ();
	}

	void SetSpriteOrder (int spriteOrderOffset) {
		if (renderers == null) {
			return;
		}

		for (int i=0; i < renderers.Length; i++) {
			if (spriteOrder.Count > i) {
				renderers [i].sortingOrder = spriteOrder [i] + spriteOrderOffset;
			}
		}

	}

	void SetMagicColor (Npc npcAttacker) {

		if ((thisParticles == null) || (npcAttacker == null)) {
			return;
		}

		foreach (ParticleSystem particle in thisParticles) {
			if (particle != null) {
				ParticleSystem.MainModule main = particle.main;

				// colorize magic effect to corresponding character
				Color color = Helper.HexToColor ( Settings.EnemyHealEffectColor ((EnemyTypes)npcAttacker.objectType) );
				// Only RGB comes from the attacker's colour; each system keeps its own start
				// alpha.
				main.startColor = new Color (color.r, color.g, color.b, main.startColor.color.a);
			}
		}
	}

	void PlayParticles () {
		if (thisParticles == null) {
			return;
		}

		foreach (ParticleSystem particle in thisParticles) {
			particle.Play ();
		}
	}


	void StopParticles () {
		if (thisParticles == null) {
			return;
		}

		foreach (ParticleSystem particle in thisParticles) {
			particle.Stop ();
		}
	}
		

	public void Stop () {
		Helper.SetLayer (thisTransform, (int)Layers.hidden);
		StopParticles ();
	}

	// re-release object in effect pool
	public void Remove () {
		Stop ();

		if (forObjectPool) {
			// Returned under the afflictionEffect kind and this effect's type, so it goes back to
			// the matching pool.
			ObjectPool.RemoveObject (ObjectKinds.afflictionEffect, (int)objectType, thisTransform);
		}

	}


	// reposition and scale invulnerability effect to look nice
	void InvulnerableFit (Npc npcParent) {

		if ((npcParent == null) || (npcParent.character == null) || (npcParent.character.thisCollider == null)) {
			return;
		}


		// parent to character
		thisTransform.SetParent (npcParent.character.thisTransform);

		// effect size and pos
		float scaleX = npcParent.character.thisCollider.size.x / spriteBounds.size.x * 1.4f;
		// Example: collider 1×2 over sprite bounds 1×1 gives scaleX 1.4 (widened by 1.4) and
		// scaleY 2.
		float scaleY = npcParent.character.thisCollider.size.y / spriteBounds.size.y;

		// clamp scale to not get too weird proportions
		float maxScaleY = Mathf.Clamp (scaleY, scaleX * 0.8f, scaleY);
		// Each axis is raised toward the other: with 1.4 and 2, maxScaleY stays 2 and maxScaleX
		// rises to 1.9, since Mathf.Clamp applies the lower bound first.
		float maxScaleX = Mathf.Clamp (scaleX, scaleY * 0.95f, scaleX);

		// apply scale
		float scaleDiff = (maxScaleX + maxScaleY) * 0.5f;
		// Both axes grow by 30% of their mean: 1.9 and 2 average 1.95, giving 2.485 and 2.585.
		maxScaleX += scaleDiff * 0.3f;
		maxScaleY += scaleDiff * 0.3f;

		thisTransform.localScale = new Vector3 (maxScaleX, maxScaleY, thisTransform.localScale.z);
		// Centred on the collider, shifted along moveDirection.x by 0.35 of the x scale, lowered
		// by 0.3, with z forced to 0.
		thisTransform.position = new Vector3 (npcParent.character.thisCollider.bounds.center.x + maxScaleX * 0.35f * npcParent.moveDirection.x,
			npcParent.character.thisCollider.bounds.center.y - 0.3f, 0);

	}

}
