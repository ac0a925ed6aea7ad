/*
 * Runs the player's base as a static singleton: health, invulnerability and the hp bar are static,
 * while the transform, collider and invulnerability visual belong to the first instance to run
 * Awake. Start sets hp to 1000, tags the collider, places an hp bar above it from the level
 * prefabs and prepares the invulnerability visual. The bar only appears if PrefabManager.level
 * already exists when Start runs. Npcs and projectiles call the static TakeDamage, which lowers
 * hp, plays effects and sounds, and ends the game when hp reaches zero. Invulnerable switches
 * damage off for a timed span.
 */
using UnityEngine;

public class PlayerBase : MonoBehaviour
{
	public static PlayerBase instance  { get; private set; }
	protected bool init                { get; set; }	
	
	public static NpcHpBar hpBar       { get; private set; }
	public static float hp             { get; private set; }
	public static float maxHp          { get; private set; }
	public static bool invulnerable    { get; set; }
	public Transform thisTransform     { get; private set; }
	public BoxCollider2D thisCollider  { get; private set; }
	
	public AfflictionEffect invulAffliction { get; private set; }
	
	
	public void Awake(){
		// Only the first PlayerBase to wake becomes instance; the static calls never reach any
		// later one.
		if(instance == null){
			instance = this;
		}
	}

	public void Start(){
		// Keeps a second Start from resetting hp and spawning another bar and visual.
		if(init) return;
		
		maxHp = 1000f;
		hp = maxHp;
		thisTransform = transform;		
		
		if((thisCollider = thisTransform.GetComponent<BoxCollider2D>()) != null){
			thisCollider.tag = "building";
		}

		if(PrefabManager.level != null && PrefabManager.level.hpBar != null){
			// The bar sits 0.75 right of the collider's center and 1 unit above its top edge.
			hpBar = Instantiate(PrefabManager.level.hpBar, new Vector2(thisCollider.bounds.center.x + 0.75f, thisCollider.bounds.max.y + 1f), Quaternion.identity);
			if(hpBar != null){
				hpBar.transform.localScale *= 1.2f;
				hpBar.Init(ObjectKinds.playerBase);
			}
		}
		
		InvulnerablePrepare();
		init = true;
	}	
	
	public static BoxCollider2D GetCollider(){
		if(instance != null){
			return instance.thisCollider;
		}else{
			return null;
		}
	}	
	
	public static void TakeDamage(Npc attackerNpc, Vector2 attackerPos = new Vector2()){
		// A zero attackerPos counts as "not given", so the attacker's collider center is used; an
		// attacker really at the origin is handled the same way.
		if(attackerPos == new Vector2() && attackerNpc.character != null && attackerNpc.character.thisCollider != null){
			attackerPos = attackerNpc.character.thisCollider.bounds.center;
		}
		TakeDamage(attackerNpc.stats.attackData, attackerNpc.moveDirection, attackerPos);
	}
	public static void TakeDamage(GameData.AttackData attackerData, Vector2 attackerMoveDirection = new Vector2(), Vector2 attackerPos = new Vector2()){
		// Once hp is 0, hits are ignored, so a destroyed base cannot call GameOver again.
		if(hp <= 0f || invulnerable) return;
		if(GameManager.gameState != GameStates.running) return;
		
		// Example: hp 30 and dmg 50 give 0, not -20; negative dmg would heal but never above
		// maxHp.
		hp = Mathf.Clamp(hp - attackerData.dmg, 0f, maxHp);
				
		if(hpBar != null){ 
			hpBar.UpdateBar(hp, maxHp, true);
		}
		
		if(attackerData.damageEffectType != EffectTypes.none){
			if(instance != null){
				instance.ShowDamageEffect(attackerData.damageEffectType, attackerMoveDirection, attackerPos);
				AudioManager.PlayCollection((int)attackerData.damageEffectType, instance.thisTransform.position, AudioKinds.effect);
			}
		}
		
		if(hp > 0f){
			AudioManager.PlayCollection((int)AudioTypes.castleDamage, GetPos(), AudioKinds.general);
			GameManager.FightCheckReset();
		}else{
			AudioManager.PlayCollection((int)AudioTypes.castleDestroyed, GetPos(), AudioKinds.general);
			GameManager.GameOver(LevelResults.defeat);
		}
	}
	
	public static Vector2 GetPos(){
		if(instance != null){
			return instance.thisTransform.position;
		}else{
			return new Vector2();
		}
	}	
	
	private void ShowDamageEffect(EffectTypes type, Vector2 attackerMoveDirection = new Vector2(), Vector2 attackerPos = new Vector2()){
		// A zero direction falls back to right, so the effect always has an orientation.
		if(attackerMoveDirection == new Vector2()){
			attackerMoveDirection = Vector2.right;
		}
		
		DamageEffect damageEffect;
		if((damageEffect = ObjectPool.SpawnDamageEffect(type, attackerMoveDirection, Settings.DamageEffectSpawnPos(type, thisCollider, attackerMoveDirection, attackerPos))) != null){
			damageEffect.Show(0);
		}
	}

	private void InvulnerablePrepare(){
		GameObject inv;
		// If the resource fails to load, invulAffliction stays null and Invulnerable only toggles
		// the flag.
		if((inv = (GameObject)Helper.InstantiateFromResource(Settings.scenePosition, "AfflictionEffect/Invulnerable/Castle", null)) != null){
			if((invulAffliction = inv.AddComponent<AfflictionEffect>()) != null){
				invulAffliction.Init((int)EffectTypes.invulnerable);
			}
		}
	}
	public static void Invulnerable(float duration){ 
		// Without an instance the flag is not set either, so damage still lands.
		if(instance == null) return;
		
		invulnerable = true;
		if(instance.invulAffliction != null){
			instance.invulAffliction.Show(0);	
		}
		// A second call before the first ends replaces the scheduled end, so the new duration counts.
		instance.CancelInvoke(nameof(InvulnerableEnd));
		instance.Invoke(nameof(InvulnerableEnd), duration);
	}
	private void InvulnerableEnd(){
		invulnerable = false;
		if(invulAffliction != null){
			invulAffliction.Stop();
		}
	}
}
