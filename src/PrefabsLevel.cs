/*
 * Holds a level's shared prefabs and materials, and in Awake indexes the assigned effect materials
 * by EffectTypes so callers can look one up by effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabsLevel : MonoBehaviour
{
	public NpcHpBar hpBar;
	
	public Material materialSprite;
	public Material materialFrost;
	public Material materialFire;
	public Material materialPoison;
	public Material materialWeakness;
	public Material materialStrength;
	public Material materialHeal;
	
	public RuntimeAnimatorController npcAnimController;
	public PlayerBase playerBase;
	
    public Dictionary<EffectTypes, Material> materialEffects = new Dictionary<EffectTypes, Material>();	
	
	/// <summary>
	/// Unassigned materials are skipped, so their types have no key. materialSprite is not indexed
	/// because Projectile uses it to replace the default sprite material.
	/// </summary>
	private void Awake(){
		if(materialFrost != null){
			materialEffects.Add(EffectTypes.frost, materialFrost);
		}
		if(materialFire != null){
			materialEffects.Add(EffectTypes.fire, materialFire);
		}
		if(materialPoison != null){
			materialEffects.Add(EffectTypes.poison, materialPoison);
		}
		if(materialWeakness != null){
			materialEffects.Add(EffectTypes.weakness, materialWeakness);
		}
		if(materialStrength != null){
			materialEffects.Add(EffectTypes.strength, materialStrength);
		}
		if(materialHeal != null){
			materialEffects.Add(EffectTypes.heal, materialHeal);
		}
	}	
}
