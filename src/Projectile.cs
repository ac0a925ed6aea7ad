/*
 * Flies a pooled projectile from an npc toward a target npc, the player base or a fixed point.
 * Init reads speed and curve settings, records each renderer's base sort order, registers the
 * projectile and reports to the pool. Shoot either waits for Init through a coroutine or computes
 * the start, target and a Bezier control point. Each Move call advances a 0..1 moveTime along a
 * curve or a line and turns the graphic; at 1 it calls Hit, right away or after a short delay for
 * bombs and chunks. Hit applies area and direct damage, then schedules Remove, which returns the
 * object to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
	/// <summary>
	/// Fallback 0.2 by 0.2 size until SetBounds finds the graphic's sprite; half its height lifts
	/// ground hits onto the floor.
	/// </summary>
	private Bounds thisSpriteBounds = new Bounds(new Vector2(), new Vector3(0.2f, 0.2f));
	private bool init                                { get; set; }
	
	public ProjectileTypes objectType                { get; private set; }
	public bool movable                              { get; private set; }
	
	public Transform thisTransform                   { get; private set; }
	private Transform thisGraphic                    { get; set; }
	private Renderer[] renderers                     { get; set; }
	private SpriteRenderer[] spriteRenderers         { get; set; }
	private ParticleSystem[] thisParticles           { get; set; }
	
	private Npc npc                                  { get; set; }
	private Npc targetNpc                            { get; set; }
	private BoxCollider2D targetCollider             { get; set; }
	
	/// <summary>
	/// Base sorting order of each renderer, in the same order as renderers, so SetSpriteOrder adds
	/// offsets without drift between shots.
	/// </summary>
	private List<int> spriteOrder                    = new();
	private GameData.AttackData attackData;
	
	private Vector3 startPos                         { get; set; }
	private Vector3 controlPos                       { get; set; }
	private Vector3 targetPos                        { get; set; }
	
	private Quaternion startRot                      = Quaternion.AngleAxis(0f, Vector3.forward);
	private Quaternion targetRot                     = Quaternion.AngleAxis(0f, Vector3.forward);
	
	private float targetDistance                     { get; set; }
	private float curveFactor                        { get; set; }
	private float curveHeight                        { get; set; }
	private float projectileSizeX                    = 0.1f;
	private float maxRot                             { get; set; }
	private float curveSpeedFactor                   { get; set; }
	private float curveSpeedOffset                   { get; set; }
	private float speed                              { get; set; }
	private float speedCurrent                       { get; set; }
	private float moveSpeed                          { get; set; }
	private float moveTime                           { get; set; }
	
	private Vector2 moveDirection                    = UnityEngine.Vector2.right;
	private Vector3 targetDirection                  = UnityEngine.Vector3.zero;
	
	private bool changedSpriteOrder                  { get; set; }
	private bool waitingForInit                      { get; set; }
	private bool waitingBlankShot                    { get; set; }
	private int targetSortLayer                      { get; set; }
	private bool hitsGround                          { get; set; }


	public void Init(int type){
		objectType = (ProjectileTypes)type;
		thisTransform = transform;
		
		speed = Settings.ProjectileSpeed(type);
		speedCurrent = speed;	
		curveFactor = Settings.ProjectileCurveFactor((ProjectileTypes)type);

		if(thisTransform != null){
			thisParticles = thisTransform.GetComponentsInChildren<ParticleSystem>();
			// The first child is treated as the graphic that gets rotated and whose sprite sets
			// the bounds.
			thisGraphic = thisTransform.GetChild(0);
			spriteRenderers = thisTransform.GetComponentsInChildren<SpriteRenderer>();
			SetBounds();
			if((renderers = thisTransform.GetComponentsInChildren<Renderer>()) != null){
				foreach(Renderer render in renderers){
					spriteOrder.Add(render.sortingOrder);
					render.sortingLayerName = "npc";
					if(render.sharedMaterial == null){ Helper.LogWarning("Null: " + (ProjectileTypes)type + ", object: " + render.name); }
					if(PrefabManager.level != null && render.sharedMaterial != null && render.sharedMaterial.name == "Sprites-Default"){
						render.sharedMaterial = PrefabManager.level.materialSprite;
					}
					// Ends as the width of the last renderer in the list.
					projectileSizeX = render.bounds.size.x;
				}
			}
			
			// TryAdd keeps the first registration if Init runs again.
			GameManager.projectileTable.TryAdd(thisTransform, this);			
		}		
		
		// Bombs and chunks roll along the ground between fixed tilts about z: -40 to 25 degrees
		// for bombs, 127 to 0 for chunks.
		if(objectType == ProjectileTypes.bomb){
			hitsGround = true;
			startRot = Quaternion.AngleAxis(-40f, Vector3.forward);
			targetRot = Quaternion.AngleAxis(25f, Vector3.forward);
		}
		
		if(objectType == ProjectileTypes.chunk){
			hitsGround = true;
			startRot = Quaternion.AngleAxis(127f, Vector3.forward);
			targetRot = Quaternion.AngleAxis(0f, Vector3.forward);
		}	
		
		
		
		InitComplete();
	}

	private void SetBounds(){
		foreach(SpriteRenderer renderer in spriteRenderers){
			if(renderer.sprite != null && renderer.transform == thisGraphic){
				thisSpriteBounds.size = new Vector3(renderer.bounds.size.x, renderer.bounds.size.y);
				break;
			}
		}
	}

	public void InitComplete(){
		ObjectPool.ObjectInitDone(gameObject);
		init = true;
	}

	private IEnumerator WaitForInit(){
		while(!init){
			yield return null;
		}
		
		waitingForInit = false;
		// Replays the stored shot once Init has finished.
		Shoot(npc, attackData, targetNpc, waitingBlankShot, targetPos);
		yield return null;
	}
	
	public void Shoot(Npc npcParent, GameData.AttackData attackDataParent, Npc npcTarget = null, bool blankShot = false, Vector3 blankPos = new Vector3()){
		if(npcParent == null){
			Remove();
			return;
		}	
		
		npc = npcParent;
		attackData = attackDataParent;
		// A blank shot keeps a null target and flies to blankPos.
		targetNpc = null;
		targetCollider = null;
		if(!blankShot){
			if(npcTarget == null){ 
				targetNpc = npc.targetNpc;
			}else{
				targetNpc = npcTarget;
			}
		}
		
		
		// Before Init, the shooter, attack data, blank flag and point are stored and one coroutine
		// is started; repeated calls only overwrite the stored values.
		if(!init){
			waitingBlankShot = blankShot;
			targetPos = blankPos;
			if(!waitingForInit){
				waitingForInit = true;
				StartCoroutine(WaitForInit());
			}
			return;
		}
		
		
		if(objectType == ProjectileTypes.magic){
			SetMagicColor();
		}
		// Target order: a target npc with a character, then the player base when the shooter
		// targets it, then the blank point; otherwise the projectile is removed. Ground hitters
		// draw 5 above the target's highest sprite, flyers one below its current order.
		if(targetNpc != null && targetNpc.character != null){
			targetCollider = targetNpc.character.thisCollider;
			if(hitsGround){
				targetSortLayer = targetNpc.character.highestSpriteOrder + 5;
			}else{
				targetSortLayer = targetNpc.character.currentSpriteOrder - 1;
			}
		}else if(npc.targetKind == ObjectKinds.playerBase){
			targetCollider = PlayerBase.GetCollider();
			targetSortLayer = 0;
		}else if(blankShot){
			targetPos = blankPos;
			targetSortLayer = npc.character.currentSpriteOrder + 5;
		}else{
			Remove();
			return;
		}
		
		// Starts drawn 5 above the shooter.
		SetSpriteOrder(npc.character.currentSpriteOrder + 5);
		speedCurrent = speed;
		changedSpriteOrder = false;
		
		moveTime = 0f;
		curveSpeedFactor = 0f;
		startPos = thisTransform.position;
		moveDirection = GetMoveDirection();
		targetDistance = Vector2.Distance(startPos, GetTargetPos());
		
		// Example: distance 5.5 and curveFactor 0.5 give (5.5-1.5)*0.5 = 2; distances up to 1.5
		// fly flat, and the height is capped at 4. With speed 6, moveSpeed = 6/(5.5+4) ≈ 0.63,
		// about 1.6 s of flight before curve boosts.
		curveHeight = Mathf.Clamp((targetDistance - 1.5f) * curveFactor, 0f, 4f);
		moveSpeed = (speedCurrent) / (targetDistance + (curveHeight * 2f));
		
		targetPos = GetTargetPos();
		// The control point is the midpoint raised by curveHeight and moved 10% of it along the
		// travel direction. curveSpeedOffset shifts the slowest point of the arc 20% of the height
		// back toward the start.
		if(targetPos.x >= startPos.x){
			controlPos = new Vector2(((startPos.x + targetPos.x) * 0.5f) + (curveHeight * 0.1f), ((startPos.y + targetPos.y) * 0.5f) + curveHeight);
			curveSpeedOffset = -(curveHeight * 0.2f);
			FlipSprite(true);
		}else{
			controlPos = new Vector2(((startPos.x + targetPos.x) * 0.5f) - (curveHeight * 0.1f), ((startPos.y + targetPos.y) * 0.5f) + curveHeight);
			curveSpeedOffset = (curveHeight * 0.2f);
			FlipSprite(false);
		}
		
		startRot = GetStartRot();
		if(thisGraphic != null){
			thisGraphic.localRotation = startRot;
		}
		
		PlayParticles();
		
		movable = true;
		// The default layer shows the projectile; Remove moves it to the hidden layer.
		Helper.SetLayer(thisTransform, (int)Layers.def);
	}
	private void SetMagicColor(){
		if(npc == null) return;
		
		if(thisParticles != null){
			foreach(ParticleSystem particle in thisParticles){
				if(particle != null){
					var main = particle.main;
					// Particles take the heal effect color set for the shooter's type.
					main.startColor = Helper.HexToColor(Settings.EnemyHealEffectColor((EnemyTypes)npc.objectType));
				}
			}
		}
	}
	private void SetSpriteOrder(int spriteOrderOffset){  
		if(renderers == null) return;

		for(int i=0; i<renderers.Length; i++){
			// Renderers with no recorded order keep their current order.
			if(spriteOrder.Count > i){
				renderers[i].sortingOrder = spriteOrder[i] + spriteOrderOffset;
			}
		}
	}
	private void FlipSprite(bool state){
		foreach(SpriteRenderer sprite in spriteRenderers){
			if(sprite.sprite != null){
				sprite.flipX = state;
			}
		}
	}
	private Quaternion GetStartRot(){
		if(hitsGround) return startRot;
		
		Quaternion outRot = new();
		// Arcing flyers start facing the control point; zeroing x and y keeps only the turn about
		// z.
		if(curveFactor > 0.1f){
			Vector3 dir = (controlPos - startPos).normalized;
			if(dir != Vector3.zero){
				outRot = Quaternion.LookRotation(dir);
				outRot.x = 0f;
				outRot.y = 0f;
			}
		}		
		return outRot;
	}
	private Vector2 GetMoveDirection(){
		// && binds tighter than ||: go right when a targetless shot's point is at or right of the
		// start, or the target collider's center is; otherwise go left.
		if(targetNpc == null && targetCollider == null && startPos.x <= targetPos.x || targetCollider != null && startPos.x <= targetCollider.bounds.center.x){
			return Vector2.right;
		}else{
			return -Vector2.right;
		}
	}
	
	private float GetTargetPosX(){
		// Blank shots keep the stored point.
		if(targetCollider == null) return targetPos.x;
			
		if(targetCollider == PlayerBase.GetCollider()){
			// For the base, the aim point is just past its right edge, by a quarter of the
			// projectile width.
			return targetCollider.bounds.max.x + (projectileSizeX * 0.25f);
		}else if(hitsGround){
			return targetCollider.bounds.center.x;
		}else if(targetNpc != null && targetNpc.objectKind == ObjectKinds.tower){
			// Towers are hit 30% of their width right of center, pulled back half the projectile
			// width along travel, and kept 0.1 inside the edges.
			return Mathf.Clamp(
				targetCollider.bounds.center.x + ((targetCollider.bounds.size.x * 0.3f) - (projectileSizeX * 0.5f * moveDirection.x)),
				targetCollider.bounds.min.x + 0.1f,
				targetCollider.bounds.max.x - 0.1f
			);		
		}else{
			// Example: center 10, projectile width 0.4, moving right gives 9.8, so the front tip
			// meets the center; the result is clamped 0.1 inside the box.
			return Mathf.Clamp(
				targetCollider.bounds.center.x - (projectileSizeX * 0.5f * moveDirection.x), 
				targetCollider.bounds.min.x + 0.1f,
				targetCollider.bounds.max.x - 0.1f
			);
		}
	}
	private float GetTargetPosY(){ 
		if(targetCollider == null) return targetPos.y;
		
		if(hitsGround){
			// Ground hitters rest on the collider's bottom edge. Dead targets take hits just above
			// it; otherwise the aim is the mean of the start y and center y, raised by 30% of the
			// arc height, clamped inside the box.
			return targetCollider.bounds.min.y + (thisSpriteBounds.size.y * 0.5f);
		}else if(targetNpc != null && (targetNpc.actionState == ActionStates.dead || targetNpc.stats.hp <= 0f)){
			return targetCollider.bounds.min.y + 0.1f;
		}else{
			return Mathf.Clamp(
				((startPos.y + targetCollider.bounds.center.y) / 2f) + (curveHeight * 0.3f),
				targetCollider.bounds.min.y + 0.1f,
				targetCollider.bounds.max.y - 0.1f
			);
		}
	}
	
	private Vector2 GetTargetPos(){
		return new Vector2(GetTargetPosX(), GetTargetPosY());
	}
	/// <summary>
	/// Only x is tracked again; y stays as set by Shoot.
	/// </summary>
	private Vector2 UpdateTargetPos(){
		return new Vector2(GetTargetPosX(), targetPos.y);
	}
	
	
	
	public void Move(){
		if(moveTime < 1f){
			// Non-tower npcs are followed horizontally each call; towers, the base and blank
			// points stay fixed.
			if(targetNpc != null && targetNpc.objectKind != ObjectKinds.tower){
				targetPos = UpdateTargetPos();
			}
			
			if(curveHeight > 0f){
				// Use bezier curve for projectiles that travel in an arc
				thisTransform.position = Helper.BezierCurve(startPos, controlPos, targetPos, moveTime);
				// Extra speed grows 0.2 per unit of horizontal distance from the shifted apex, so
				// 3 units away adds 0.6 per second to moveTime's rate.
				curveSpeedFactor = Mathf.Abs(thisTransform.position.x - (controlPos.x + curveSpeedOffset)) * 0.2f;
			}else{
				// Use simple Lerp posiiton for straight projectiles
				thisTransform.position = Vector3.Lerp(startPos, targetPos, moveTime);
			}
			
			if(hitsGround){
				// Rotate a projectiles that move on the ground at the same rate like complete arcs
				thisGraphic.localRotation = Quaternion.Slerp(startRot, targetRot, moveTime);
			}else{
				// Rotate projectiles that are flying, so that they face the direction they are traveling to
				targetDirection = (targetPos - thisTransform.position).normalized;
				if(targetDirection != Vector3.zero){
					targetRot = Quaternion.LookRotation(targetDirection);
					targetRot.x = 0f;
					targetRot.y = 0f;
					// Tilt is limited to half of curveFactor in the quaternion's z component.
					targetRot.z = Mathf.Clamp(targetRot.z, (curveFactor * 0.5f) * -1f, curveFactor * 0.5f);
					thisGraphic.localRotation = Quaternion.Slerp(startRot, targetRot, moveTime);
				}		
			}
			
			// Past halfway the projectile takes the target's sort order, so it lands in front of
			// or behind the target.
			if(!changedSpriteOrder && moveTime > 0.5f){
				SetSpriteOrder(targetSortLayer);
			}
			
			// moveTime can overshoot 1; the next call snaps to targetPos.
			moveTime += (moveSpeed + curveSpeedFactor) * Time.deltaTime;
		}else{
			movable = false;
			thisTransform.position = targetPos;
			// Bombs wait 0.3 s and chunks 0.05 s before Hit; other types hit at once.
			if(objectType == ProjectileTypes.bomb){ 
				Invoke(nameof(Hit), 0.3f );
			}else if(objectType == ProjectileTypes.chunk){ 
				Invoke(nameof(Hit), 0.05f );
			}else{
				Hit();
			}
		}
	}
	private bool PastPosX(float PosX){
		if((moveDirection == Vector2.right && thisTransform.position.x > PosX) || (
			moveDirection == -Vector2.right && thisTransform.position.x < PosX
		)){
			return true;
		}else{
			return false;
		}
	}
	
	
	internal void Hit(){
		if(npc == null){
			Remove();
			return;
		}
		
		// Hits land at the leading edge, half the width ahead along travel.
		float sizeOffset = (projectileSizeX * 0.5f) * moveDirection.x;
		Vector2 hitPos = new Vector2(thisTransform.position.x + sizeOffset, thisTransform.position.y);
		// Area damage: enemy shooters hit players, units and the base within range; other shooters
		// hit enemies. Area victims take half the stored damage.
		if(npc.stats.attackData.aeRange > 0f){
			List<Npc> targetNpcs = new();
			if(npc.objectKind == ObjectKinds.enemy){
				List<ObjectKinds> targetKindList = new();
				targetKindList.Add(ObjectKinds.player);
				targetKindList.Add(ObjectKinds.unit);				
				targetNpcs = GetAETargets(targetKindList, npc.stats.attackData.aeRange);
				if(InAERange(PlayerBase.GetCollider(), npc.stats.attackData.aeRange) && PlayerBase.hp > 0f){
					PlayerBase.TakeDamage(npc.stats.attackData, moveDirection, hitPos);
				}
			}else{
				List<ObjectKinds> targetKindList = new();
				targetKindList.Add(ObjectKinds.enemy);
				targetNpcs = GetAETargets(targetKindList, npc.stats.attackData.aeRange);
			}

			GameData.AttackData aeAttackData = attackData;
			aeAttackData.dmg = attackData.dmg * 0.5f;
			
			foreach(Npc targetNpc in targetNpcs){
				targetNpc.TakeDamage(aeAttackData, moveDirection, hitPos);
			}
			
			EffectTypes damageEffectType = EffectTypes.bomb;
			if(objectType == ProjectileTypes.chunk){
				damageEffectType = EffectTypes.chunk;
			}
			
			if((int)damageEffectType >= 0){
				DamageEffect dmgEffect;
				if((dmgEffect = ObjectPool.SpawnDamageEffect(damageEffectType, moveDirection, thisTransform.position)) != null){
					dmgEffect.Show(targetSortLayer, npc);
				}
			}
		}

		// Direct hit goes to the base when the shooter targets it, otherwise to a living target
		// npc. Enemy attack data is halved and marked ranged here, which changes the stored
		// attackData.
		if(npc.targetKind == ObjectKinds.playerBase && PlayerBase.hp > 0f){
			PlayerBase.TakeDamage(attackData, moveDirection, hitPos);
		}else if(targetNpc != null && targetNpc.actionState != ActionStates.dead && targetNpc.stats.hp > 0f){
			if(attackData.objectKind == ObjectKinds.enemy){
				attackData.dmg = attackData.dmg * 0.5f;
				attackData.damageEffectType = EffectTypes.ranged;
			}
			targetNpc.TakeDamage(attackData, moveDirection, hitPos);
		}
		
		// The short delay lets the hit effect start before the projectile is pooled.
		Invoke(nameof(Remove), 0.05f);
	}
	
	
	
	
	private List<Npc> GetAETargets(List<ObjectKinds> targetKindList, float range = 1f){
		List<Npc> outTargetList = new();
		
		// A range of zero or less falls back to the stored attack's aeRange.
		if(range <= 0f){
			range = attackData.aeRange;
		}
		
		for(int i=0; i<GameManager.npcActive.Count; i++){
			if(targetKindList.Contains(GameManager.npcActive[i].objectKind)){
				Npc targetNpc = GameManager.npcActive[i];
				if(targetNpc.stats.hp > 0f && targetNpc.character != null && targetNpc.character.thisCollider != null && InAERange(targetNpc.character.thisCollider, range)){
					outTargetList.Add(GameManager.npcActive[i]);
				}
			}
		}
		
		return outTargetList;
	}
	
	private bool InAERange(BoxCollider2D targetCollider, float range){
		if(targetCollider == null) return false;
		
		// Only x is checked: the collider must overlap the open span from x-range to x+range. With
		// x 5 and range 2, a collider from 6.5 to 8 counts, one from 7 to 8 does not.
		if(targetCollider.bounds.min.x < thisTransform.position.x + range){
			if(targetCollider.bounds.max.x > thisTransform.position.x - range){
				return true;
			}
		}
		return false;
	}


	
	private void PlayParticles(){ 
		if(thisParticles == null) return;
		
		foreach(ParticleSystem particle in thisParticles){
			// Systems already playing are left alone, so they do not restart.
			if(!particle.isPlaying){
				particle.Play();
			}
		}
	}
	private void StopParticles(){
		if(thisParticles == null) return;
		
		foreach(ParticleSystem particle in thisParticles){
			particle.Stop();
		}
	}
	
	
	
	
	
	public void Remove(){
		StopParticles();
		
		Helper.SetLayer(thisTransform, (int)Layers.hidden);
		// Hands the transform back to the pool under its projectile type.
		ObjectPool.RemoveObject(ObjectKinds.projectile, (int)objectType, thisTransform);
	}
}
