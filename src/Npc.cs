/*
 * Runs one lane combatant (player, unit, tower or enemy). NpcInit loads level-scaled base stats
 * and attaches the character visuals and hp bar. DefaultStart waits for InitComplete, copies
 * baseStats into stats and starts the AttackCheck loop, which picks targets through
 * CheckForTargets, ChooseTarget and TargetInRange and starts the Attack coroutine; MeleeAttack and
 * RangedAttack apply a hit only while attacking is still true. Incoming hits go through
 * TakeDamage, which heals on friendly effects or subtracts hp, and can start knockback and
 * per-type AfflictionRoutine coroutines tracked in afflictions. Death runs NewActionState(dead),
 * then Dead, the fade-out and Remove, which resets state and hands the object back to ObjectPool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Npc : MonoBehaviour {

	/// <summary>
	/// Current target picked by AttackCheck; MeleeAttack, RangedAttack, TargetValid and Attack read
	/// it.
	/// </summary>
	public Npc targetNpc;
	/// <summary>
	/// Level values loaded in NpcInit. Afflictions read them to restore speed, maxHp and damage,
	/// and SetOffset and ChangeAttackSpeed use them as bounds.
	/// </summary>
	public GameData.NpcData baseStats;
	/// <summary>
	/// Working values that combat reads and changes; DefaultStart fills it from baseStats.
	/// </summary>
	public GameData.NpcData stats;
	
	/// <summary>
	/// Effect type mapped to total duration in seconds. AfflictionRoutine ticks once per second
	/// while its tick count is below this value, so adding to it lengthens a running effect.
	/// </summary>
	public Dictionary<EffectTypes, float> afflictions = new Dictionary<EffectTypes, float>();
	/// <summary>
	/// At most one pooled visual per effect type, returned to the pool when that affliction ends or
	/// on Reset.
	/// </summary>
	private Dictionary<EffectTypes, AfflictionEffect> afflictionsEffect = new Dictionary<EffectTypes, AfflictionEffect>();
	
	/// <summary>
	/// Set by InitComplete; until then DefaultStart only waits.
	/// </summary>
	protected bool init { get; set; }
	/// <summary>
	/// Keeps DefaultStart from starting a second WaitForInit coroutine.
	/// </summary>
	private bool waitingForInit { get; set; }

	public Unit unitController { get; protected set; }
	public Enemy enemyController { get; protected set; }
	public Tower towerController { get; protected set; }
	public ObjectKinds objectKind { get; protected set; }
	public int objectType { get; protected set; }
	public Transform thisTransform { get; private set; }
	public ActionStates actionState { get; protected set; }
	/// <summary>
	/// Last requested state; NewActionState ignores a request equal to it or to the current state.
	/// </summary>
	private ActionStates nextActionState { get; set; }
	public bool movable { get; set; }
	public Vector2 moveDirection { get; protected set; }
	public bool attackAllowed { get; set; }
	private bool forceWalk { get; set; }
	/// <summary>
	/// True while KnockBackRoutine runs; it blocks another knockback and the unit gap push in
	/// TakeDamage.
	/// </summary>
	private bool gettingKnocked { get; set; }
	public bool invulnerable { get; set; }
	public bool targetable { get; set; }
	public bool tookDamage { get; set; }
	public bool attacking { get; set; }
	public bool knockImmune { get; set; }
	public bool secondAttack { get; set; }
	public bool rangedAttack { get; set; }
	/// <summary>
	/// Kind of what is being attacked; set to playerBase when an enemy attacks the base with no
	/// targetNpc.
	/// </summary>
	public ObjectKinds targetKind { get; protected set; }
	/// <summary>
	/// Offset from the transform where projectiles spawn; ShootProjectile mirrors its x when the
	/// shooter faces the other way.
	/// </summary>
	public Vector3 projectileSpawnPos { get; set; }
	
	public NpcCharacter character { get; private set; }
	public NpcHpBar hpBar { get; private set; }
	
	/// <summary>
	/// Callback run at the end of Dead.
	/// </summary>
	public Procedure deadProcedure { get; set; }

	/// <summary>
	/// Enemies take their level from the current map level; all other kinds use their stored level.
	/// A non-player with a projectile and no damage effect gets one derived from the projectile
	/// type. Anything still without an effect falls back to the kind's melee effect. The character
	/// is expected at the first child of the first child.
	/// </summary>
	public void NpcInit(){
		thisTransform = transform;
		actionState = ActionStates.still;
		nextActionState = ActionStates.still;
		// Registers this component under its transform in GameManager.npcTable.
		GameManager.npcTable.TryAdd(thisTransform, this);
		int nextLv;
		if(objectKind == ObjectKinds.enemy){
			nextLv = Helper.GetMapLevel(GameManager.playData.level);
		} else {
			nextLv = DataManager.GetLevel(objectKind, objectType);
		}
		baseStats = GameData.GetNpcData(objectKind, objectType, nextLv);
		if(baseStats.projectileType != ProjectileTypes.none){
			rangedAttack = true;
			projectileSpawnPos = Settings.ProjectileSpawnPos(objectKind, objectType);
			if(objectKind != ObjectKinds.player){
				if(baseStats.attackData.damageEffectType == EffectTypes.none){
					if(baseStats.projectileType == ProjectileTypes.bomb){
						baseStats.attackData.damageEffectType = EffectTypes.bomb;
					} else if(baseStats.projectileType == ProjectileTypes.chunk){
						baseStats.attackData.damageEffectType = EffectTypes.chunk;
					} else if(baseStats.projectileType == ProjectileTypes.ice){
						baseStats.attackData.damageEffectType = EffectTypes.ice;
					} else if(baseStats.projectileType == ProjectileTypes.water){
						baseStats.attackData.damageEffectType = EffectTypes.water;
					} else {
						baseStats.attackData.damageEffectType = EffectTypes.ranged;
					}
				}
			}
		}
		// Also covers melee NPCs and a ranged player whose data gives no effect.
		if(baseStats.attackData.damageEffectType == EffectTypes.none){
			baseStats.attackData.damageEffectType = Settings.MeleeEffectType(objectKind, objectType);
		}
		Transform characterChild = thisTransform.GetChild(0).GetChild(0);
		if(characterChild != null){
			character = characterChild.gameObject.AddComponent<NpcCharacter>();
			if(character != null){
				character.Init(characterChild, this);
			}
		} else {
			Helper.Log("Could not find SpriteCharacter for: " + objectKind + ", objectType ID:" + objectType);
		}
		// Created after the character, so the bar can be ordered against its sprites in SetOffset.
		hpBar = NpcHpBar.Create(this);
	}
	
	/// <summary>
	/// Called before InitComplete, it starts a single WaitForInit, which calls back here once init
	/// is true. After that it fills stats, applies level rules and kind-specific start-up, then
	/// begins polling for targets.
	/// </summary>
	public void DefaultStart(){
		if(!init){
			if(!waitingForInit){
				waitingForInit = true;
				StartCoroutine(WaitForInit());
			}
		} else {
			stats = baseStats;
			attackAllowed = true;
			if(objectKind != ObjectKinds.enemy){
				// Enemies stay untargetable here, so CheckForTargets skips them until targetable
				// is set elsewhere.
				targetable = true; //enemies can be targeted after spawned
			}
			if(objectKind == ObjectKinds.player){
				// On this level type the player starts with 5% hp and 10% maxHp; for example
				// 200/200 becomes 10/20.
				if(GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.playerLowHp)){
					stats.hp *= 0.05F;
					stats.maxHp *= 0.1F;
					if(hpBar != null){ 
						hpBar.UpdateBar(stats.hp, stats.maxHp); 
					}
				}
			} else if(objectKind == ObjectKinds.unit){
				unitController.AddStart();
			} else if(objectKind == ObjectKinds.tower) {
				towerController.AddStart();
			} else if(objectKind == ObjectKinds.enemy) {
				enemyController.AddStart();
			}
			// Started last, so the loop sees complete stats and the kind-specific start-up already
			// done.
			StartCoroutine(AttackCheck());
		}
	}

	/// <summary>
	/// Polls once per frame until InitComplete sets init.
	/// </summary>
	IEnumerator WaitForInit(){
		while(!init){
			yield return null;
		}
		waitingForInit = false;
		DefaultStart();
		yield return null;
	}
	
	public void InitComplete(){
		// The pool is notified before init is set, so DefaultStart's waiting coroutine only
		// resumes afterwards.
		ObjectPool.ObjectInitDone(gameObject);
		init = true;
	}

	/// <summary>
	/// Sorting offset for the sprites; the hp bar sits one order below the lowest sprite. Attack
	/// range becomes baseStats.atkRange + offset*0.18, clamped to [0.1, base+0.5]. With base 1.0:
	/// offset 2 gives 1.36, offset 5 is capped at 1.5, offset -6 rises to 0.1.
	/// </summary>
	public void SetOffset(int offset, int orderOffset){
		if(character != null){
			character.SetSpriteOffset(offset, orderOffset);
			if(hpBar != null){
				hpBar.SetSpriteOrder(character.lowestSpriteOrder-1);
			}
		}
		stats.atkRange = Mathf.Clamp((baseStats.atkRange + (offset*0.18F)), 0.1F, (baseStats.atkRange + 0.5F));
	}

	/// <summary>
	/// Moves only in walk or runAway, when movable and not attacking, by moveDirection*speed per
	/// second. A unit stops and goes idle once its right edge plus half its attack range reaches
	/// Settings.unitWalkLimit.
	/// </summary>
	public void Walk(){
		if(actionState == ActionStates.walk || actionState == ActionStates.runAway){
			if(IsMovable() && !attacking){
				if(objectKind != ObjectKinds.unit || (objectKind == ObjectKinds.unit && (character.thisCollider.bounds.max.x + (stats.atkRange * 0.5F)) < Settings.unitWalkLimit)){
					thisTransform.Translate(moveDirection * stats.speed * Time.deltaTime);
				} else {
					NewActionState(ActionStates.idle);
				}
			}
		}
	}
	
	/// <summary>
	/// Stops invokes and coroutines on this component and on the matching kind controller; for the
	/// player that is Player.instance.
	/// </summary>
	internal void StopAllInvokes() {
		CancelInvoke();
		StopAllCoroutines();
		if(objectKind == ObjectKinds.unit){
			unitController.CancelInvoke();
			unitController.StopAllCoroutines();
		} else if(objectKind == ObjectKinds.tower){
			towerController.CancelInvoke();
			towerController.StopAllCoroutines();
		} else if(objectKind == ObjectKinds.enemy) {
			enemyController.CancelInvoke();
			enemyController.StopAllCoroutines();
		} else if(objectKind == ObjectKinds.player) {
			Player.instance.CancelInvoke();
			Player.instance.StopAllCoroutines();
		}
	}

	/// <summary>
	/// Polls every 0.01s until the game finishes. It only acts when not attacking, attacks are
	/// allowed and the state is idle or walk.
	/// </summary>
	public IEnumerator AttackCheck(){
		while(GameManager.gameState != GameStates.finished) {
			if(!attacking && attackAllowed){
				if((actionState == ActionStates.idle || actionState == ActionStates.walk)) {
					if(forceWalk && actionState != ActionStates.walk){
						NewActionState(ActionStates.walk);
					}
					switch(objectKind){
						case ObjectKinds.player:
							// The player only looks for targets while facing right. It first tries
							// its melee range, then its full attack range, unless the level is
							// melee-only.
							if(moveDirection == Vector2.right){ //player can only attack forwards
								targetNpc = CheckForTarget(ObjectKinds.enemy, false, Settings.playerMeleeRange);
								if(targetNpc == null && !GameManager.playData.level.IsSpecialLevelType(SpecialLevelTypes.playerOnlyMelee)){
									targetNpc = CheckForTarget(ObjectKinds.enemy);
								}
							} else {
								targetNpc = null;
							}
							break;
						case ObjectKinds.tower:
							// Strength and heal towers scan players and units on both sides; other
							// towers scan enemies on both sides.
							if(objectType == (int) TowerTypes.strength || objectType == (int) TowerTypes.heal){
								targetNpc = CheckForTarget(new List<ObjectKinds>{ ObjectKinds.player, ObjectKinds.unit}, true);
							} else {
								targetNpc = CheckForTarget(ObjectKinds.enemy, true);
							}
							break;
						case ObjectKinds.unit:
							// A unit only looks for targets once its right edge is more than 2
							// past the unit start position.
							if(character.thisCollider.bounds.max.x > (Settings.unitStartPos.x + 2F)){
								targetNpc = CheckForTarget(ObjectKinds.enemy);
							}
							break;
						case ObjectKinds.enemy:
							// Once an enemy's left edge has passed the walk limit, a magic enemy
							// first looks at other enemies. Otherwise, or when none is found, it
							// scans players, units and towers. Before that point it only looks for
							// the player.
							if(character.thisCollider.bounds.min.x < Settings.unitWalkLimit){
								if(stats.attackData.damageEffectType == EffectTypes.magic){
									targetNpc = CheckForTarget(ObjectKinds.enemy);
								}
								if(stats.attackData.damageEffectType != EffectTypes.magic || targetNpc == null){
									targetNpc = CheckForTarget(new List<ObjectKinds>{ ObjectKinds.player, ObjectKinds.unit, ObjectKinds.tower});
								}
							} else {
								targetNpc = CheckForTarget(ObjectKinds.player);
							}
							break;
					}
				
					if(targetNpc == null){ //no target
						// An enemy with no target attacks the base when it is within
						// max(atkRange-0.3, atkRange*0.7). For atkRange 2 that is 1.7; for 0.5 it
						// is 0.35.
						if(objectKind == ObjectKinds.enemy && PlayerBase.hp > 0 && TargetInRange(PlayerBase.GetCollider(), Mathf.Max((stats.atkRange - 0.3F), (stats.atkRange * 0.7F)))){
							targetKind = ObjectKinds.playerBase;
							StartCoroutine(Attack()); //player base attack
						} else if(objectKind != ObjectKinds.player){
							ContinueWalking(); //targetNPC is dead or out of range
						}
		 			} else { 
						// A target with hp left is attacked; the player never starts an attack
						// while walking.
						if(targetNpc.stats.hp > 0){
							targetKind = targetNpc.objectKind;
							if(objectKind != ObjectKinds.player || (objectKind == ObjectKinds.player && actionState != ActionStates.walk)){ //player can't attack in walk mode
								StartCoroutine(Attack());
							}
						} else if(objectKind != ObjectKinds.player){
							ContinueWalking(); //targetNPC is dead or out of range
						}
					}
				}
			}
			yield return new WaitForSeconds(0.01F);
		}
	}

	public Npc CheckForTarget(ObjectKinds targetKind, bool aeRange = false, float range = -1) {
		return CheckForTarget(new List<ObjectKinds>{targetKind}, aeRange, range);
	}
	
	/// <summary>
	/// Returns null when no candidate passes the range and state checks.
	/// </summary>
	public Npc CheckForTarget(List<ObjectKinds> targetKindList, bool aeRange = false, float range = -1) {
		List<KeyValuePair<Npc, float>> targetList = CheckForTargets(targetKindList, aeRange, range);
		
		if(targetList.Count > 0){
			return ChooseTarget(targetList);	
		} 
		return null;
	}

	public List<KeyValuePair<Npc, float>> CheckForTargets(ObjectKinds targetKind, bool aeRange = false, float range = -1) {
		return CheckForTargets(new List<ObjectKinds>{targetKind}, aeRange, range);
	}

	/// <summary>
	/// Collects every targetable, living NPC of the listed kinds in range, plus Player.instance
	/// when the player kind is requested, keyed by edge distance. A range of -1 means
	/// stats.atkRange. The list is sorted nearest first, so index 0 is the closest.
	/// </summary>
	public List<KeyValuePair<Npc, float>> CheckForTargets(List<ObjectKinds> targetKindList, bool aeRange = false, float range = -1) {
		Dictionary<Npc, float> targetDictionary = new Dictionary<Npc, float>();
		for(int i = 0; i < GameManager.npcActive.Count; i++) {
			if(targetKindList.Contains(GameManager.npcActive[i].objectKind)) {
				float distance = 0;
				if (GameManager.npcActive[i].targetable && GameManager.npcActive[i].stats.hp > 0 && TargetInRange(GameManager.npcActive[i], range, out distance, aeRange)) {
					targetDictionary.Add(GameManager.npcActive[i], distance);
				}
			} 
		}
		
		if(targetKindList.Contains(ObjectKinds.player) && Player.instance.targetable && Player.instance.stats.hp > 0){
			float distance = 0;
			if (TargetInRange(Player.instance, range, out distance, aeRange)) {
				targetDictionary.Add(Player.instance, distance);
		 	}
		}

		List<KeyValuePair<Npc, float>>  targetList = targetDictionary.ToList();
		targetList.Sort(delegate (KeyValuePair<Npc, float> pair1, KeyValuePair<Npc, float> pair2) {
			if(pair1.Value > pair2.Value){
				return 1; 
			} else if (pair1.Value == pair2.Value){
				return 0;
			} else {
				return -1;
			}
		});
		return targetList;
	}

	public bool TargetInRange(Npc targetController, bool aeRange = false){
		float distance = 0;
		return TargetInRange(targetController, stats.atkRange, out distance, aeRange);
	}
	
	public bool TargetInRange(Npc targetController, float range, bool aeRange = false){
		float distance = 0;
		return TargetInRange(targetController, range, out distance, aeRange);
	}

	/// <summary>
	/// Uses the NPC's own attack range and its atkRangeIsAe setting.
	/// </summary>
	public bool TargetInRange(Npc targetController, out float distance){
		distance = 0;
		if(targetController == null || targetController.character == null || targetController.character.thisCollider == null){
			return false;
		}
		return TargetInRange(targetController.character.thisCollider, stats.atkRange, out distance, stats.atkRangeIsAe);
	}

	public bool TargetInRange(Npc targetController, float range, out float distance, bool aeRange = false){
		distance = 0;
		if(targetController == null || targetController.character == null || targetController.character.thisCollider == null) {
			return false;
		}
		return TargetInRange(targetController.character.thisCollider, range, out distance, aeRange);
	}

	public bool TargetInRange(BoxCollider2D targetCollider){
		float distance = 0;
		return TargetInRange(targetCollider, out distance);
	}
	
	public bool TargetInRange(BoxCollider2D targetCollider, float range){
		float distance = 0;
		return TargetInRange(targetCollider, range, out distance);
	}
	
	/// <summary>
	/// Uses the NPC's own attack range and its atkRangeIsAe setting.
	/// </summary>
	public bool TargetInRange(BoxCollider2D targetCollider, out float distance) {
		distance = 0;
		return TargetInRange(targetCollider, stats.atkRange, out distance, stats.atkRangeIsAe);
	}

	/// <summary>
	/// A range of zero or below falls back to stats.atkRange. An AE check looks both ways.
	/// Otherwise only targets ahead count: facing right, the target's left edge must lie right of
	/// this collider's center, and the mirror holds for left. Any other moveDirection returns
	/// false.
	/// </summary>
	public bool TargetInRange(BoxCollider2D targetCollider, float range, out float distance, bool aeRange = false) {
		distance = 0;
		if (character == null || character.thisCollider == null || targetCollider == null) {
			return false;
		}
		if (range <= 0) {
			range = stats.atkRange;
		}
		if (aeRange) {
			return InRangeAe(targetCollider, range, out distance);
		} else if (moveDirection == Vector2.right) {
			if (character.thisCollider.bounds.center.x > targetCollider.bounds.min.x) {
				return false;
			}
			return InRangeRight(targetCollider, range, out distance);
		} else if (moveDirection == -Vector2.right) {
			if (character.thisCollider.bounds.center.x < targetCollider.bounds.max.x) {
				return false;
			}
			return InRangeLeft(targetCollider, range, out distance);
		}
		return false;
	}

	/// <summary>
	/// Ignores targets whose left edge is still past enemyStartPos.x-2.5. Distance is the gap from
	/// this right edge to the target's left edge; for example edges at 3.0 and 4.2 give 1.2, which
	/// is in range for range 1.5.
	/// </summary>
	private bool InRangeRight(BoxCollider2D targetCollider, float range, out float distance) {
		distance = 0;
		if(targetCollider.bounds.min.x > (Settings.enemyStartPos.x - 2.5F)){ return false; }
		distance = Mathf.Abs(targetCollider.bounds.min.x - character.thisCollider.bounds.max.x);
		if (distance < range) {
			return true;
		}
		return false;
	}

	private bool InRangeLeft(BoxCollider2D targetCollider, float range, out float distance) {
		distance = 0;
		// Ignores targets whose right edge is left of unitStartPos.x+2. Distance is measured from
		// the target's right edge to this left edge.
		if(targetCollider.bounds.max.x < (Settings.unitStartPos.x + 2F)){ return false; }
		distance = Mathf.Abs(targetCollider.bounds.max.x - character.thisCollider.bounds.min.x);
		if (distance < range) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries the right side first and then the left, with no facing check, so a target on either
	/// side counts. The distance comes from whichever check ran last.
	/// </summary>
	private bool InRangeAe(BoxCollider2D targetCollider, float range, out float distance) {
		distance = 0;
		bool rangeCheck = InRangeRight(targetCollider, range, out distance);
		if(rangeCheck){
			return rangeCheck;
		}
		return InRangeLeft(targetCollider, range, out distance);
	}

	/// <summary>
	/// The player always takes the nearest target. Other kinds choose by their damage effect type.
	/// </summary>
	private Npc ChooseTarget(List<KeyValuePair<Npc, float>>  targetList){
		if(objectKind == ObjectKinds.player) {
			return targetList[0].Key;
		} else { //no AI for player
			switch(stats.attackData.damageEffectType) {
				case EffectTypes.magic:
					return GetBestMagicNpc(targetList);
				case EffectTypes.heal:
					return GetBestHealNpc(targetList);
				case EffectTypes.strength:
					return GetBestStrengthNpc(targetList);
				default:
					return GetBestAttackNpc(targetList);
			}
		}
	}

	/// <summary>
	/// Returns the heal choice only if every candidate is on this NPC's team; one opponent in the
	/// list switches to the attack choice.
	/// </summary>
	private Npc GetBestMagicNpc(List<KeyValuePair<Npc, float>>  targetList) {
		bool sameTeam = false;
		foreach(KeyValuePair<Npc, float> targetPair in targetList){
			if(objectKind.IsSameTeam(targetPair.Key.objectKind)) {
				sameTeam = true;
			} else {
				sameTeam = false;
				break;
			}
		}
		if(sameTeam) { //if all targets are from the same team - try to heal
			return GetBestHealNpc(targetList);
		}
		//if not - try to hurt the enemy targets
		return GetBestAttackNpc(targetList);
	}

	/// <summary>
	/// Picks the lowest hp fraction, and the nearer one wins ties because the comparison is strict.
	/// For A at 80/100 and B at 30/60, B (0.5) is chosen. Returns null if even that one is at full
	/// hp.
	/// </summary>
	private Npc GetBestHealNpc(List<KeyValuePair<Npc, float>>  targetList) {
		Npc closestInjuredNpc = null;
		float lowestHp = 1.0F;
		foreach(KeyValuePair<Npc, float> targetPair in targetList){ //check closest injured npc
			if(closestInjuredNpc == null || (targetPair.Key.stats.hp / targetPair.Key.stats.maxHp) < lowestHp){
				closestInjuredNpc = targetPair.Key;
				lowestHp = closestInjuredNpc.stats.hp / closestInjuredNpc.stats.maxHp;
			}
		}
		if(closestInjuredNpc.stats.hp < closestInjuredNpc.stats.maxHp){ //check if its injured
			return closestInjuredNpc;
		}
		return null; //nobody is injured
	}

	/// <summary>
	/// Returns the nearest candidate without a strength affliction. If all have one, it takes the
	/// one whose stored strength duration is lowest.
	/// </summary>
	private Npc GetBestStrengthNpc(List<KeyValuePair<Npc, float>> targetList) {
		Npc bestStrengthNpc = null;
		foreach(KeyValuePair<Npc, float> targetPair in targetList){ //check closest npc with lowest strength affliction value
			if(!targetPair.Key.afflictions.ContainsKey(EffectTypes.strength)){
				return targetPair.Key;
			} else {
				if(bestStrengthNpc == null || targetPair.Key.afflictions[EffectTypes.strength] < bestStrengthNpc.afflictions[EffectTypes.strength]){
					bestStrengthNpc = targetPair.Key;
				}
			}
		}
		return bestStrengthNpc;
	}

	/// <summary>
	/// With two or more candidates it picks the one missing the most absolute hp: A missing 10 at
	/// distance 1 loses to B missing 40 at distance 3. Ties have no guaranteed order. With one
	/// candidate, or nobody injured, it picks the nearest.
	/// </summary>
	private Npc GetBestAttackNpc(List<KeyValuePair<Npc, float>>  targetList){
		if(targetList.Count > 1) { //deal damage to injured enemies first
			Dictionary<Npc, float> hpDictionary = new Dictionary<Npc, float>();
			foreach(KeyValuePair<Npc, float> pair in targetList){
				float missingHp = pair.Key.stats.maxHp - pair.Key.stats.hp;
				if(missingHp > 0){
					hpDictionary.Add(pair.Key, missingHp);
				}
			}
			if(hpDictionary.Count > 0){
				List<KeyValuePair<Npc, float>>  injuredList = hpDictionary.ToList();
				injuredList.Sort(delegate (KeyValuePair<Npc, float> pair1, KeyValuePair<Npc, float> pair2) {
					if(pair1.Value > pair2.Value){
						return -1; 
					} else if (pair1.Value == pair2.Value){
						return 0;
					} else {
						return 1;
					}
				});
				return injuredList[0].Key;// deal dmg to injured target
			}
		}
		return targetList[0].Key; //simply return closest target
	}
 
	/// <summary>
	/// Marks the NPC as attacking for the length of one attack cycle. Non-players wait the attack
	/// animation length plus atkSpeed, for example 0.6+1.0 = 1.6s; the player asks Player for its
	/// delay. Going idle makes AttackCheck choose afresh after the cycle.
	/// </summary>
	private IEnumerator Attack(){
		attacking = true;
		float delayDuration = 1.0F;
		if(objectKind == ObjectKinds.player){
			Player.SetAttackType();
			delayDuration = Player.GetAttackDelay(); //is determined with each attack anim
		} else {
			delayDuration = character.attack1AnimLength + stats.atkSpeed;
			NewActionState(ActionStates.idle); //so it can't attack immedatly again
		}

		// A frozen animator (speed 0, as set by frost) gets no attack trigger, but the wait still
		// runs.
		if(character.animator.speed > 0){
			if(objectKind == ObjectKinds.tower && towerController != null){
				towerController.CheckDirection(targetNpc.character.thisCollider.bounds.center.x);
			}
			character.animator.SetTrigger("attack");
		}
		
		float time = 0;
		// The wait is checked in 0.1s steps and ends early if MeleeAttack or RangedAttack clear
		// attacking for an invalid target. A ranged player's delay is read again on each step.
		while(attacking){
			yield return new WaitForSeconds(0.1F);
			time += 0.1F;
			if(objectKind == ObjectKinds.player && Player.UsingRangedAttack()){
				delayDuration = Player.GetAttackDelay();
			}
			if(time >= delayDuration){ //stop waiting
				break;
			}
		}
		attacking = false;
		
		if(objectKind == ObjectKinds.tower && towerController != null){
			// Turns the tower back 3s after each attack.
			towerController.Invoke("DefaultDirection", 3.0F);
		}
	}

	/// <summary>
	/// addRange gives a tolerance beyond the range used for selection. A player not using a ranged
	/// attack is checked against the melee range, and towers are checked on both sides.
	/// </summary>
	private bool TargetValid(float addRange = 0.1F){
		if(targetNpc != null && targetNpc.actionState != ActionStates.dead && targetNpc.targetable && targetNpc.stats.hp > 0){
			if(objectKind == ObjectKinds.player && !Player.UsingRangedAttack()){
				return TargetInRange(targetNpc, (Settings.playerMeleeRange + addRange));
			}
			return TargetInRange(targetNpc, (stats.atkRange + addRange), objectKind == ObjectKinds.tower);
		}
		return false;
	}

	/// <summary>
	/// Enemies only need to be movable to walk. Other kinds also have to be short of the walk
	/// limit; otherwise they go idle, which keeps them inside AttackCheck's idle-or-walk condition
	/// so they can still attack.
	/// </summary>
	private void ContinueWalking(){
		//continue walking if not in action state...
		if(actionState != ActionStates.walk){
			if(objectKind == ObjectKinds.enemy){
				if(IsMovable()){
					NewActionState(ActionStates.walk);
				}
			} else if(IsMovable() && (character.thisCollider.bounds.max.x + (stats.atkRange * 0.5F)) < Settings.unitWalkLimit){
				NewActionState(ActionStates.walk);
			} else {
				NewActionState(ActionStates.idle); //if unit can't walk any futher - set walk state to idle so it can attack
			}
		}
	}

	public void MeleeAttack(){
		if(attacking){
			// Base attacks skip TargetValid because there is no targetNpc to check.
			if(TargetValid() || (objectKind == ObjectKinds.enemy && targetKind == ObjectKinds.playerBase)){
				if(targetKind == ObjectKinds.playerBase){
					PlayerBase.TakeDamage(this);
				} else {
					targetNpc.TakeDamage(this);
				}
				// A creeper triggers its explosion after landing the hit.
				if(objectKind == ObjectKinds.enemy && objectType == (int) EnemyTypes.creeper && enemyController != null){
					enemyController.CreeperExplosion();
				}
			} else {
				attacking = false;
			}
		}
	}

	public void MeleeSfx(){
		AudioManager.PlayCollection(objectType, thisTransform.position, AudioKinds.melee, objectKind, true);
	}

	public void RangedAttack(){
		if(attacking){
			// Ranged hits allow one extra unit of range. A base attack passes a null targetNpc to
			// the projectile.
			if(TargetValid(1)  || (objectKind == ObjectKinds.enemy && targetKind == ObjectKinds.playerBase)){
				AudioManager.PlayCollection(objectType, thisTransform.position, AudioKinds.ranged, objectKind, true);
				ShootProjectile(stats.projectileType, targetNpc, stats.attackData);
			} else {
				attacking = false;
			}
		}
	}

	/// <summary>
	/// Does nothing for ProjectileTypes.none. The spawn x is mirrored when the player faces left or
	/// a tower is turned from its default direction. A null from the pool means no shot.
	/// </summary>
	public void ShootProjectile(ProjectileTypes type, Npc target, GameData.AttackData attackData, bool blankShot = false, Vector3 blankPos = default(Vector3)) {
		if(type == ProjectileTypes.none){
			return;
		}
		
		Projectile projectile; 
		float projectileX = thisTransform.position.x + projectileSpawnPos.x;
		if((objectKind == ObjectKinds.player && moveDirection == -Vector2.right) || (objectKind == ObjectKinds.tower && towerController != null && towerController.personDirection != towerController.defaultDirection)){
			projectileX = thisTransform.position.x - projectileSpawnPos.x;
		}
		if((projectile = ObjectPool.SpawnProjectile(type, new Vector3(projectileX, thisTransform.position.y + projectileSpawnPos.y, 0))) != null) {
			projectile.Shoot(this, attackData, target, blankShot, blankPos);
		}
	}

	public void TakeDamage(GameData.AttackData attackerData){
		// Treats the attacker as facing right, with no known position.
		TakeDamage(attackerData, Vector2.right, default(Vector2));
	}
	
	public void TakeDamage(Npc attackerNpc, Vector2 attackerPos = default(Vector2)){
		// When no position is given, the attacker's collider center is used to place the hit
		// effect.
		if(attackerPos == default(Vector2) && attackerNpc.character != null && attackerNpc.character.thisCollider != null){
			attackerPos = attackerNpc.character.thisCollider.bounds.center;
		}
		TakeDamage(attackerNpc.stats.attackData, attackerNpc.moveDirection, attackerPos);
	}

	/// <summary>
	/// Ignored once hp is 0, while dead or cheering, or when the game is not running. On the same
	/// team only friendly effects apply, and dmg is added as healing capped at maxHp. From
	/// opponents, dmg is subtracted and floored at 0 unless invulnerable; hp 30 taking 45 becomes 0
	/// and the NPC dies.
	/// </summary>
	public void TakeDamage(GameData.AttackData attackerData, Vector2 attackerMoveDirection, Vector2 attackerPos = default(Vector2)) {
		if(stats.hp > 0 && GameManager.gameState == GameStates.running && actionState != ActionStates.cheer && actionState != ActionStates.dead){
			if(objectKind.IsSameTeam(attackerData.objectKind)){
				if(attackerData.damageEffectType.IsFriendlyAffliction()){
					stats.hp = Mathf.Clamp(stats.hp + attackerData.dmg, 0, stats.maxHp);
					if(hpBar != null){ hpBar.UpdateBar(stats.hp, stats.maxHp); }
					if(attackerData.damageEffectTime > 0){
						AddAffliction(attackerData);
					}
				}
			} else {
				if(!invulnerable){
					stats.hp = Mathf.Clamp(stats.hp - attackerData.dmg, 0, stats.maxHp);
					
					if(hpBar != null){ hpBar.UpdateBar(stats.hp, stats.maxHp); }
					
					if(stats.hp > 0) { //continue action
						tookDamage = true;
						// TookDamageEnd clears the flag one second later.
						Invoke("TookDamageEnd", 1.0F);
						GameManager.FightCheckReset();
					
						if(character.animator.speed > 0 && character.animator.GetBool("hasDamage")){
							character.animator.SetTrigger("damage");
						}
						
						if(attackerData.knockback > 0 && AllowedToGetKnocked()) {	
							GetKnockBacked(attackerData.knockback);
						}
						// A unit pushed past the walk limit is moved back 0.05 per hit, unless it
						// is being knocked back.
						if(objectKind == ObjectKinds.unit && moveDirection == Vector2.right && !gettingKnocked){
							if(character.thisCollider.bounds.max.x > Settings.unitWalkLimit){ // don't let enemy me push units into the gap
								thisTransform.position = new Vector3(thisTransform.position.x - 0.05F, thisTransform.position.y, thisTransform.position.z);
							}
						}
						
						if(objectKind == ObjectKinds.player){
							UI.Level.ShowBloodscreen();
						}
						
						if(attackerData.damageEffectTime > 0){
							AddAffliction(attackerData);
						}
						AudioManager.PlayCollection(objectType, thisTransform.position, AudioKinds.damage, objectKind);
					} else { //stop action
						NewActionState(ActionStates.dead);
					}
				}
			}
			// The effect visual and sound play for every accepted hit, including heals and hits on
			// an invulnerable NPC.
			if(attackerData.damageEffectType != EffectTypes.none){
				ShowDamageEffect(attackerData.damageEffectType, attackerMoveDirection, attackerPos);
				AudioManager.PlayCollection((int) attackerData.damageEffectType, thisTransform.position, AudioKinds.effect);
			}
		}
	}

	/// <summary>
	/// Towers are never knocked. The player needs to be movable and ahead of its start x, units
	/// need their left edge past the unit start, and enemies need their right edge before the enemy
	/// start.
	/// </summary>
	private bool AllowedToGetKnocked() {
		if(!gettingKnocked && !knockImmune){
			if(objectKind == ObjectKinds.player){
				if(IsMovable() && (Player.instance.transform.position.x > Settings.playerStartPos.x)){
					return true;
				}
			} else if(objectKind == ObjectKinds.unit){
				if(character.thisCollider.bounds.min.x > Settings.unitStartPos.x){
					return true;
				}
			} else if(objectKind == ObjectKinds.enemy){
				if(character.thisCollider.bounds.max.x < Settings.enemyStartPos.x){
					return true;
				}
			}
		}
		return false;
	}
	
	private void GetKnockBacked(float range) {
		gettingKnocked = true;
		// Movement stays off until KnockBackRoutine finishes.
		movable = false;
		if(objectKind == ObjectKinds.player){
			Player.instance.MoveStop();
			NewActionState(ActionStates.idle);
		}
		StartCoroutine(KnockBackRoutine(range));
	}

	/// <summary>
	/// After a 0.1s delay the push is knockback*0.1, toward the left for the player and
	/// right-facing NPCs and toward the right otherwise. The move follows Helper.BezierCurve
	/// through a midpoint raised by a tenth of the push. Speed is clamp(10/push, 1, 8) curve units
	/// per second: knockback 5 gives 0.5 and speed 8 (about 0.125s), knockback 20 gives speed 5
	/// (0.2s).
	/// </summary>
	private IEnumerator KnockBackRoutine(float range) {
		yield return new WaitForSeconds(0.1F);
		range *= 0.1F;
		
		float rangeDir = range;
		if(moveDirection == Vector2.right || objectKind == ObjectKinds.player){
			rangeDir = -range;
		}
		
		Vector3 startPos = thisTransform.position;
		Vector3 controlPos = new Vector2((thisTransform.position.x) + (rangeDir*0.5F), (thisTransform.position.y) + (range*0.1F));
		Vector3 targetPos = new Vector2((thisTransform.position.x) + rangeDir, (thisTransform.position.y));
		
		float speed = Mathf.Clamp(1F/range * 10F, 1F, 8F);
		float moveTime = 0;
		while(moveTime < 1) {
			thisTransform.position = Helper.BezierCurve(startPos, controlPos, targetPos, moveTime);
			moveTime += speed * Time.deltaTime;
			yield return null;
		}
		// Snaps to the end point, since the last step can stop short of the curve's end.
		thisTransform.position = targetPos;
		
		gettingKnocked = false;
		movable = true;
	}

	public void TookDamageEnd(){
		tookDamage = false;
	}
	
	/// <summary>
	/// Placed one sprite order above the character's highest sprite; a null from the pool shows
	/// nothing.
	/// </summary>
	private void ShowDamageEffect(EffectTypes type, Vector2 attackerMoveDirection, Vector2 attackerPos = default(Vector2)) {
		DamageEffect damageEffect;
		if((damageEffect = ObjectPool.SpawnDamageEffect(type, attackerMoveDirection, Settings.DamageEffectSpawnPos(type, character.thisCollider, attackerMoveDirection, attackerPos))) != null) {
			damageEffect.Show(character.highestSpriteOrder+1, this);
		}
	}

	public void AddAffliction(GameData.AttackData attackData) {
		AddAffliction(attackData.effectDmg, attackData.damageEffectType, attackData.damageEffectTime, attackData.level);
	}

	/// <summary>
	/// Only a living NPC takes afflictions, and invulnerability blocks all but friendly ones. A new
	/// type records its duration, shows its effect and starts its routine. A repeated type only
	/// adds duration, so a 3s effect plus 2s runs 5 ticks with the first call's strength.
	/// </summary>
	public void AddAffliction(float effectDmg, EffectTypes type, float duration, int lv = 1) {
		if (stats.hp > 0) {
			if(!invulnerable || type.IsFriendlyAffliction()){
				if (!afflictions.ContainsKey(type)) {
					afflictions.Add(type, duration);
					AddAfflictionEffect(type);
					StartCoroutine(AfflictionRoutine(effectDmg, type, duration, lv));
				} else {
					afflictions[type] += duration; //reset duration
				}
			}
		}
	}
	
	/// <summary>
	/// Towers get no material overlay, and each type gets only one effect visual.
	/// </summary>
	private void AddAfflictionEffect(EffectTypes type){
		if(objectKind != ObjectKinds.tower){
			if(PrefabManager.level.materialEffects.ContainsKey(type)){
				character.AddMaterialOverlay(PrefabManager.level.materialEffects[type]);
			}
		}
		if(!afflictionsEffect.ContainsKey(type)){
			AfflictionEffect afflictionEffect;
			if((afflictionEffect = ObjectPool.SpawnAfflictionEffect(type, character.thisCollider.bounds.center)) != null) {
				afflictionsEffect.Add(type, afflictionEffect);
				afflictionEffect.Show(character.highestSpriteOrder+1, this);
			}
		}
	}
	
	/// <summary>
	/// Applies the start effect, ticks once per second while alive and while the stored duration
	/// exceeds the tick count, then undoes the effect and cleans up.
	/// </summary>
	IEnumerator AfflictionRoutine(float effectDmg, EffectTypes type, float duration = 1, int lv = 1) {
		bool changeHp = false;
		switch(type){
			case (EffectTypes.fire):
				changeHp = true;
				break;
			case (EffectTypes.frost):
				changeHp = true;
				character.animator.speed = 0;
				break;
			case (EffectTypes.poison):
				changeHp = true;
				break;
			case (EffectTypes.slow):
				// Speed is multiplied by effectDmg and kept within 10% to 100%: speed 4 with 0.5
				// gives 2, and with 0.01 gives 0.4.
				stats.speed = Mathf.Clamp(stats.speed*effectDmg, stats.speed*0.1F, stats.speed);
				break;
			case (EffectTypes.weakness):
				// maxHp and hp both lose the effectDmg fraction, neither going below 10% of the
				// reduced maxHp.
				stats.maxHp = Mathf.Clamp(stats.maxHp - (stats.maxHp*effectDmg), stats.maxHp*0.1F, stats.maxHp);
				stats.hp = Mathf.Clamp(stats.hp - (stats.hp*effectDmg), stats.maxHp*0.1F, stats.maxHp);
				if(hpBar != null){ hpBar.UpdateBar(stats.hp, stats.maxHp); }
				break;
			case (EffectTypes.strength):
				// Damage grows by the effectDmg fraction; it is restored from baseStats at the
				// end.
				stats.attackData.dmg = stats.attackData.dmg + (stats.attackData.dmg*effectDmg);
				character.Scale(Settings.strengthScale);
				break;
			case (EffectTypes.heal):
				changeHp = true;
				// A negative value makes the subtraction in the tick loop heal.
				effectDmg = -Mathf.Abs(effectDmg);
				break;
			case (EffectTypes.invulnerable):
				invulnerable = true;
				break;
		}
		// Spreads the total over the initial duration: 30 fire damage over 3s deals 10 per tick.
		// Extra duration added later keeps that per-tick amount.
		if(changeHp && duration > 0){
			effectDmg /= duration;
		}

		int time = 0;
		while(GameManager.gameState != GameStates.finished){
			float totalTime = 0;
			if(stats.hp > 0 && afflictions.TryGetValue(type, out totalTime) && totalTime > time) {
				yield return new WaitForSeconds(1F);				
				if(changeHp){
					stats.hp = Mathf.Clamp(stats.hp - effectDmg, 0, stats.maxHp);
					if(hpBar != null){ hpBar.UpdateBar(stats.hp, stats.maxHp); }
					if(stats.hp > 0){
						// Heal ticks (negative effectDmg) play no damage animation.
						if(character.animator.speed > 0 && effectDmg > 0){
							character.animator.SetTrigger("damage");
						}
					} else {
						// A fatal tick kills the NPC and leaves the loop, and the cleanup below
						// still runs.
						NewActionState(ActionStates.dead);
						break;
					}
				}
				time++;
			} else {
				break;
			}
		}
		
		switch(type){
			case (EffectTypes.frost):
				character.animator.speed = 1;
				break;
			case (EffectTypes.slow):
				stats.speed = baseStats.speed;
				break;
			case (EffectTypes.weakness):
				stats.maxHp = baseStats.maxHp;
				// Gives back hp*effectDmg, kept between the current hp and the restored maxHp.
				stats.hp = Mathf.Clamp(stats.hp + (stats.hp*effectDmg), stats.hp, stats.maxHp);
				if(hpBar != null){ hpBar.UpdateBar(stats.hp, stats.maxHp); }
				break;
			case (EffectTypes.strength):
				stats.attackData.dmg = baseStats.attackData.dmg;
				character.Scale();
				break;
			case (EffectTypes.invulnerable):
				invulnerable = false;
				break;
		}
		
		if(afflictions.ContainsKey(type)){
			afflictions.Remove(type);
		}
		
		if(afflictionsEffect.ContainsKey(type)){
			afflictionsEffect[type].Remove();
			afflictionsEffect.Remove(type);
		}
			
		// The overlay is cleared for all types, then reapplied from any affliction still active.
		character.RemoveMaterialOverlay();
		if(afflictions.Count > 0){
			UpdateAfflictionOverlay();
		}
	}
	
	/// <summary>
	/// Picks the last remaining affliction, in dictionary order, that has a material.
	/// AddAfflictionEffect then reapplies its overlay and skips a visual already shown.
	/// </summary>
	private void UpdateAfflictionOverlay(){
		EffectTypes remainingAffliction = EffectTypes.none;
		foreach(var affliction in afflictions){
			if(PrefabManager.level.materialEffects.ContainsKey(affliction.Key)){
				remainingAffliction = affliction.Key;
			}
		}	
		if(remainingAffliction != EffectTypes.none){
			AddAfflictionEffect(remainingAffliction);
		}
	}
	
	public void ResetAttackSpeed(){
		ChangeAttackSpeed(baseStats.atkSpeed);
	}
	
	/// <summary>
	/// New attack speed is clamped between 1.0 and the base value. It is left alone for the player
	/// while a skill controls its attacks.
	/// </summary>
	private void ChangeAttackSpeed(float newAtkSpeed){
		if(objectKind != ObjectKinds.player || (objectKind == ObjectKinds.player && !Player.SkillControlsAttack())){
			stats.atkSpeed = Mathf.Clamp(newAtkSpeed, 1.0F, baseStats.atkSpeed);
		}
	}

	/// <summary>
	/// Non-players freeze on the first idle frame, show a death effect and start fading after 0.1s;
	/// the player stays visible. deadProcedure runs for every kind.
	/// </summary>
	private void Dead() {
		AudioManager.PlayCollection(objectType, thisTransform.position, AudioKinds.death, objectKind, false);
		if(objectKind != ObjectKinds.player){ 
			character.animator.Play("idle",0,0);
			ShowDamageEffect(EffectTypes.death, moveDirection);
			Invoke("FadeOut", 0.1F);
		}
		if(deadProcedure != null){
			deadProcedure();
		}
	}
	
	private void FadeOut() {
		StartCoroutine(FadeOutRoutine());
	}

	/// <summary>
	/// Lowers alpha by 0.2 every 0.03s until it reaches 0, then returns the NPC to the pool.
	/// </summary>
	IEnumerator FadeOutRoutine() {
		var alpha = 1F;
		while(alpha > 0F){
			alpha -= 0.2F;
			foreach(SpriteRenderer spriteRenderer in character.spriteRenderers) {
				spriteRenderer.color = new Color(spriteRenderer.color.r,spriteRenderer.color.g,spriteRenderer.color.b, alpha);
			}
			yield return new WaitForSeconds(0.03F);
		}
		Remove();
	}
	
	/// <summary>
	/// Frost blocks movement in addition to the movable flag and the dead and cheer states.
	/// </summary>
	public bool IsMovable(){
		if(movable && actionState != ActionStates.dead && actionState != ActionStates.cheer && !afflictions.ContainsKey(EffectTypes.frost)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Stops everything and clears state before the pool takes the object back.
	/// </summary>
	public void Remove() {
		StopAllInvokes();
		Reset();
		ObjectPool.RemoveObject(objectKind, objectType, thisTransform);
	}

 	/// <summary>
 	/// Leaves the NPC in the still state with no target, movement or attacks.
 	/// </summary>
 	public void Pause(){
 		StopAllInvokes();
		targetNpc = null;
		movable = false;
		attackAllowed = false;
		NewActionState(ActionStates.still);
	}
 
	public void Reset(){
		gettingKnocked = false;
		tookDamage = false;
		targetNpc = null;
		attacking = false;
		attackAllowed = true;
		character.Reset();
		// Overlays are cleared only when afflictions are present, and the dictionaries are emptied
		// and the effects go back to the pool, so a reused NPC starts clean.
		if(afflictions.Count > 0){
			character.RemoveMaterialOverlay();
		}
		afflictions.Clear();
		foreach(AfflictionEffect effect in afflictionsEffect.Values){
			effect.Remove();
		}
		afflictionsEffect.Clear();
	}

	/// <summary>
	/// Repeated requests for the current or last requested state are dropped, so Dead cannot run
	/// twice through this path.
	/// </summary>
	public void NewActionState(ActionStates newState){
		if(newState != actionState && newState != nextActionState){
			nextActionState = newState;
			ChangeActionState(newState);
		}
	}
	
	/// <summary>
	/// Walk audio stops when leaving walk and starts again when entering it. Animator triggers are
	/// reset and the state number is passed to the animator. Entering dead first stops every
	/// coroutine and invoke on this component and its controller, including AttackCheck, Attack and
	/// afflictions.
	/// </summary>
	private void ChangeActionState(ActionStates newState=ActionStates.walk){
		switch(actionState) {
			case(ActionStates.walk):
				if(character.audioSource != null){
					AudioManager.StopExternalSource(character.audioSource);
				}
				break;
		}
		
		character.ResetTriggers();
		
		actionState = newState;
		character.animator.SetInteger("actionState", (int) actionState);
		
		switch(newState) {
			case(ActionStates.still):
				character.animator.Play("still", 0, 0);
				break;
			case(ActionStates.dead):
				StopAllInvokes();
				Dead();
				break;
			case(ActionStates.cheer):
				if(hpBar != null){ 
					hpBar.HideBar(); 
				}
				break;
			case(ActionStates.walk):
				if(character.audioSource != null){
					AudioManager.PlayCollection(objectType, AudioKinds.walk, objectKind, character.audioSource);
				}
				break;
		}	
	}
}
