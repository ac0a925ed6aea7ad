/*
 * Sets up an enemy Npc that walks left, drops gold and diamonds when it dies, and, for the creeper
 * type, can blow itself up. Init runs once per object: it reads drop limits from Settings and
 * hooks the death handler. AddStart then applies any active boosts and keeps the enemy
 * untargetable until protectionTimeStamp has passed. On death, DropLoot spawns collectables
 * through ObjectPool, spreading them to alternating sides through a shared direction-distance
 * array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Enemy : Npc
{
	/// <summary>
	/// Number of diamonds to drop on death; DropItem counts it down to 0.
	/// </summary>
	public int dropAmount {get; set;}
	public int maxDropAmount {get; set;}
	public int dropChance {get; set;}
	/// <summary>
	/// Pack sizes tried in order when diamonds drop.
	/// </summary>
	public int[] dropSizeAmount {get; set;}
	/// <summary>
	/// Game time until which AddStart keeps the enemy untargetable.
	/// </summary>
	public float protectionTimeStamp {get; set;}


	public void Init(int type)
	{
		// Returns at once when init is already set, so the death handler is not added a second
		// time.
		if(this.init)
		{
			return;
		}

		enemyController = this;
		objectKind = ObjectKinds.enemy;
		objectType = type;

		moveDirection = Vector2.left;

		if(Settings.maxDropAmount.ContainsKey(CollectableTypes.gold))
		{
			maxDropAmount = Settings.maxDropAmount[CollectableTypes.gold];
		}

		if(Settings.defaultDropChance.ContainsKey(CollectableTypes.gold))
		{
			dropChance = Settings.defaultDropChance[CollectableTypes.gold];
		}

		if(Settings.dropSizeAmount.ContainsKey(CollectableTypes.diamond))
		{
			dropSizeAmount = Settings.dropSizeAmount[CollectableTypes.diamond];
		}
		
		NpcInit();

		// Each time the death handler runs, the kill is reported before the loot drops.
		deadProcedure += () => 
		{ 
			GameManager.KilledEnemy();
			
			DropLoot(); 
		};

		if(objectType == (int)EnemyTypes.creeper)
		{
			// Pools one chunk effect in advance for the creeper's explosion.
			ObjectPool.PrepareObject(ObjectKinds.damageEffect, (int)EffectTypes.chunk, 1);
		}

		InitComplete();
	}


	public void CreeperExplosion()
	{
		// attackAllowed is cleared first, so the explosion starts only once; the enemy stops and
		// idles while the routine waits.
		if(attackAllowed)
		{
			attackAllowed = false;
			movable = false;

			NewActionState(ActionStates.idle);

			StartCoroutine(CreeperExplosionRoutine());
		}
	}


	private IEnumerator CreeperExplosionRoutine()
	{
		// Two-second fuse before any damage is dealt.
		yield return new WaitForSeconds(2f);

		int targetSortLayer = character.highestSpriteOrder;

		List<KeyValuePair<Npc, float> > targetList = CheckForTargets(new List<ObjectKinds>(){ObjectKinds.player, ObjectKinds.unit}, true, 3f);

		foreach(KeyValuePair<Npc, float> target in targetList)
		{
			target.Key.TakeDamage(this);

			if(target.Key.character != null && target.Key.character.highestSpriteOrder > targetSortLayer)
			{
				targetSortLayer = target.Key.character.highestSpriteOrder;
			}
		}

		DamageEffect dmgEffect = ObjectPool.SpawnDamageEffect(EffectTypes.chunk, moveDirection, thisTransform.position);
		if(dmgEffect != null)
		{
			// Draws the effect 5 above the highest sprite order among the creeper and the targets
			// hit, so it appears over all of them.
			dmgEffect.Show(targetSortLayer + 5, this);
		}
		
		stats.hp = 0;
		NewActionState(ActionStates.dead);
		yield break;
	}


	public void AddStart()
	{
		BoostModifiers();

		movable = true;
		targetable = false;

		NewActionState(ActionStates.walk);

		StartCoroutine(ProtectionTimeCheck());
	}


	/// <summary>
	/// enemyHp2 is checked after enemyHp1, so when both are active its percentage replaces the
	/// first one instead of adding to it. Hp drops by that percent of current hp: 100 hp with a
	/// boost of 20 leaves 80. A drop boost raises its value by its percent, rounded: a chance of 30
	/// with a boost of 50 becomes 45.
	/// </summary>
	private void BoostModifiers()
	{
		if(GameManager.BoostActive(BoostTypes.enemyHp1) || GameManager.BoostActive(BoostTypes.enemyHp2))
		{
			float boostAmount = 0f;

			if(GameManager.BoostActive(BoostTypes.enemyHp1))
			{
				boostAmount = Settings.boostAmounts[BoostTypes.enemyHp1] * 0.01f;
			}
			if(GameManager.BoostActive(BoostTypes.enemyHp2))
			{
				boostAmount = Settings.boostAmounts[BoostTypes.enemyHp2] * 0.01f;
			}

			stats.hp -= stats.hp * boostAmount;

			if(hpBar != null)
			{
				hpBar.UpdateBar(stats.hp, stats.maxHp);
			}
		}
		
		if(GameManager.BoostActive(BoostTypes.dropGold))
		{
			dropChance += Mathf.RoundToInt(dropChance * (Settings.boostAmounts[BoostTypes.dropGold] * 0.01f));
		}
		
		if(GameManager.BoostActive(BoostTypes.dropDiamond))
		{
			dropAmount += Mathf.RoundToInt(dropAmount * (Settings.boostAmounts[BoostTypes.dropDiamond] * 0.01f));
		}
	}


	/// <summary>
	/// Returns at once if the enemy is already targetable; otherwise it polls every 0.1 s until
	/// Time.time passes protectionTimeStamp.
	/// </summary>
	private IEnumerator ProtectionTimeCheck()
	{
		if(targetable)
		{
			yield break;
		}
		
		while(protectionTimeStamp > Time.time)
		{
			yield return new WaitForSeconds(0.1f);
		}

		targetable = true;

		yield break;
	}


	public void DropLoot(bool force = false)
	{
		Vector2 pos = DropPosition();
		int spriteOrder = DropSortOrder();
		float[] directionDist = DropDirectionDistance();
		
		// Gold is skipped on these two special level types, while diamonds always drop. Both drops
		// share one direction-distance array, so the sideways spread continues from gold to
		// diamonds.
		if(!GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.fixedMineAmount) &&
			!GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.only15Horseman))
		{
			directionDist = DropEnergy(CollectableTypes.gold, pos, spriteOrder, directionDist, force);
		}

		directionDist = DropItem(CollectableTypes.diamond, pos, spriteOrder, directionDist);
	}


	public Vector2 DropPosition()
	{
		float posX = thisTransform.position.x;
		float posY = Settings.playerStartPos.y;
		
		if(character != null && character.thisCollider != null)
		{
			// The drop point sits a quarter of the collider width right of its centre, kept
			// between unitStartPos.x + 3 and just past the player walk limit. Its y is the
			// collider's bottom, kept within a band around the player start height.
			posX = Mathf.Clamp(character.thisCollider.bounds.center.x + (character.thisCollider.bounds.size.x * 0.25f), 
				Settings.unitStartPos.x + 3, Settings.playerWalkLimit + 0.5f);
			
			posY = Mathf.Clamp(character.thisCollider.bounds.min.y, Settings.playerStartPos.y - 1.1f, Settings.playerStartPos.y + 3);
		}
		
		return new Vector2(posX, posY);
	}
	
	
	private int DropSortOrder()
	{
		int spriteOrder = Settings.playerSortingOrder - 10;
		if(character != null)
		{
			spriteOrder = character.highestSpriteOrder;
		}

		return spriteOrder;
	}


	private float[] DropDirectionDistance()
	{
		return new float[2]{0.1f, 0.1f};
	}


	private float[] DropEnergy(CollectableTypes dropType, Vector2 pos, int spriteOrder, float[] directionDistance, bool force)
	{
		if(force)
		{
			// force drops exactly one gold piece without rolling.
			ObjectPool.SpawnCollectable(CollectableTypes.gold, pos, DropPosOffset(directionDistance, pos, out directionDistance), spriteOrder);
		}
		else
		{
			// Each of the maxDropAmount slots rolls dropChance separately.
			for(int i=0; i < maxDropAmount; i++)
			{
				if(GameManager.playData.DropChance(CollectableTypes.gold, dropChance))
				{
					ObjectPool.SpawnCollectable(CollectableTypes.gold, pos, DropPosOffset(directionDistance, pos, out directionDistance), spriteOrder);
				}
			}
		}
		
		return directionDistance;
	}

	
	/// <summary>
	/// While diamonds remain, walks the pack sizes in order and drops each one that fits. With
	/// sizes {5, 1} and 7 diamonds, the first pass drops packs of 5 and 1 and the next pass drops
	/// 1. Every diamond in a pack shares one sideways offset.
	/// </summary>
	private float[] DropItem(CollectableTypes dropType, Vector2 pos, int spriteOrder, float[] directionDistance)
	{
		while(dropAmount > 0)
		{
			foreach(int sizeAmount in dropSizeAmount)
			{
				if(sizeAmount <= dropAmount)
				{
					float xOffset = DropPosOffset(directionDistance, pos, out directionDistance);
					Vector2 packPos = pos;
					
					for(int i=0; i < sizeAmount; i++)
					{
						// The offsets build on each other within a pack, so each following diamond
						// is placed further down and to the left; each pack starts at pos.
						packPos.y -= i * 0.35f;
						packPos.x -= i * 0.15f;
						ObjectPool.SpawnCollectable(CollectableTypes.diamond, packPos, xOffset, spriteOrder);
					}

					dropAmount -= sizeAmount;
				}
			}
		}

		return directionDistance;
	}


	/// <summary>
	/// newDirectionDistance is the same array as directionDistance, so each increment shows in the
	/// return value and in later calls. Starting at {0.1, 0.1} left of the walk limit, the first
	/// call sets index 1 to 0.5 and returns 0.5. The next finds 0.1 &lt; 0.5, sets index 0 to 0.5
	/// and returns -0.5 when pos.x is past unitStartPos.x + 3. The drops alternate sides at growing
	/// distance.
	/// </summary>
	private float DropPosOffset(float[] directionDistance, Vector2 pos, out float[] newDirectionDistance)
	{
		newDirectionDistance = directionDistance;

		if(pos.x < Settings.playerWalkLimit && directionDistance[0] >= directionDistance[1])
		{
			newDirectionDistance[1] = directionDistance[1] + 0.4f;
			return directionDistance[1];
		}
		else if(pos.x > Settings.unitStartPos.x + 3)
		{
			newDirectionDistance[0] = directionDistance[0] + 0.4f;
			return -directionDistance[0];
		}
		else
		{
			return 0;
		}
	}
}
