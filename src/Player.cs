/*
 * Drives the single player character: Init claims the static instance, pools projectiles and
 * effects for the base attack and each selected skill, hides glow sprites and starts a per-frame
 * movement loop and a two-second regeneration loop. Input code sets xSpeed and facing through the
 * static Move and ChangeDirection methods, and CustomUpdate turns that into translation and idle
 * or walk states. SpreadFire and ForceOfWrath set executingSkill and skillControlsAttack while
 * their coroutines run, then re-enable attacks and call SetAttackType. The static getters return
 * fixed fallbacks when no instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameData;
using UI;

public class Player : Npc
{
    // Variables
    private Dictionary<SkillTypes, SkillData> skillsData = new Dictionary<SkillTypes, SkillData>();
    /// <summary>
    /// Shown with crossBowBoltGlow during SpreadFire and FeelThePower; hidden at start by
    /// PrepareSprites and added to the character's skipOverlay list in Init.
    /// </summary>
    public SpriteRenderer crossBowGlow;
    public SpriteRenderer crossBowBoltGlow;
    public SpriteRenderer swordGlow;
    public TrailRenderer swordTrail;
    /// <summary>
    /// Each pair's sprite1 is the normal look and sprite2 the powered-up look; FeelThePower swaps
    /// them and FeelThePowerTimeout swaps them back.
    /// </summary>
    public spritePair[] feelThePowerSpriteSwap;

    // Properties
    public static Player instance { get; private set; }
    /// <summary>
    /// MoveLeft, MoveRight and SetMovable set this to -1, 0 or 1; CustomUpdate only checks it for
    /// nonzero, because the actual direction of travel comes from moveDirection, not from this
    /// sign.
    /// </summary>
    public int xSpeed { get; private set; }
    private float moveToPos { get; set; }
    /// <summary>
    /// Speed multiplier that ramps toward 1 in CustomUpdate; ChangeDirection restarts it at 0.5 and
    /// WalkStandCheck drops it to 0 whenever xSpeed is 0, so every fresh walk ramps up again.
    /// </summary>
    private float acceleration { get; set; }
    /// <summary>
    /// True while SpreadFire or ForceOfWrath runs; while set, SetAttackType changes nothing and
    /// GetAttackDelay falls back to 1.
    /// </summary>
    private bool skillControlsAttack { get; set; }
    /// <summary>
    /// Guards FeelThePower against stacking its multipliers; cleared only by FeelThePowerTimeout.
    /// </summary>
    private bool growActive { get; set; }
    private bool executingSkill { get; set; }

    // Functions
    public void Init()
    {
        // If the player was already initialized
        if (init)
        {
            // Repeat calls return here once init is set, so pools, event handlers and coroutines
            // are not added a second time.
            return;
        }

        // Player instance
        if (instance == null)
        {
            // Create has already assigned instance before calling Init, so this only matters for a
            // Player that reached Init another way.
            instance = this;
        }

        // Set Properties
        objectKind = ObjectKinds.player;
        // The player starts facing right; MoveLeft and ChangeDirection compare against
        // Vector2.right to decide facing.
        objectType = (int) UnitTypes.player;
        moveDirection = Vector2.right;

        // Main Init
        NpcInit();

        // Character
        if (character != null)
        {
            // Sprites
            character.SetSpriteOrder(Settings.playerSortingOrder);
            character.skipOverlay.Add(crossBowGlow);
            character.skipOverlay.Add(crossBowBoltGlow);
            character.skipOverlay.Add(swordGlow);
        }

        // Death Procedure
        deadProcedure += PlayerDead;

        // Prepare Objects & Sprites
        PrepareObjects();
        // Must follow the character setup above, because PrepareSprites offsets the sword trail by
        // character.currentSpriteOrder.
        PrepareSprites();

        // Init & Start
        DefaultStart();

        // Start State
        NewActionState(ActionStates.idle);

        // Coroutines
        StartCoroutine(CustomUpdate());
        // Both loops run for the player's lifetime: CustomUpdate until the game state is finished,
        // RegenerateHp until death.
        StartCoroutine(RegenerateHp());

        // Invulnerable
        if (Settings.debug && Settings.playerInvulnerable)
        {
            // Invulnerability is granted here only when both debug settings are on.
            invulnerable = true;
        }

        // Player is Allowed to Move
        movable = true;

        // Mark the player as initialized
        InitComplete();
    }

    /// <summary>
    /// Preloads four base-attack projectiles and two each of the ranged and the attack's own damage
    /// effects, then the per-skill objects.
    /// </summary>
    void PrepareObjects()
    {
        // Projectile -> e.g. Arrows
        ObjectPool.PrepareObject(ObjectKinds.projectile, (int) baseStats.projectileType, 4);

        ObjectPool.PrepareObject(ObjectKinds.damageEffect, (int) EffectTypes.ranged, 2);

        // Damage Effect -> e.g. Damage on hit
        ObjectPool.PrepareObject(ObjectKinds.damageEffect, (int) baseStats.attackData.damageEffectType, 2);

        // Skill Objects
        PrepareSkillObjects();
    }

    /// <summary>
    /// For each selected skill, stores its SkillData at the saved level and pools what the skill
    /// spawns; a skill listed twice keeps its first SkillData but still runs the switch again.
    /// </summary>
    void PrepareSkillObjects()
    {
        // Skills
        var skillsList = Level.GetSelectedFinal(ObjectKinds.skill);

        // Loop
        if (skillsList != null)
        {
            // The SpreadFire, ForceOfWrath, FeelThePower and Invulnerable methods read their data
            // from skillsData, which is filled only here.
            foreach (var s in skillsList)
            {
                // Skill Stats
                skillsData.TryAdd((SkillTypes) s, GameData.GetSkillData(s, DataManager.GetLevel(ObjectKinds.skill, s)));

                // Spawn Skill Objects
                switch ((SkillTypes) s)
                {
                    case SkillTypes.spreadFire:
                        ObjectPool.PrepareObject(ObjectKinds.projectile, (int) ProjectileTypes.playerBoltGlow, Settings.spreadFireBoltAmount);
                        ObjectPool.PrepareObject(ObjectKinds.damageEffect, (int) EffectTypes.ranged, Settings.spreadFireBoltAmount);

                        // Anim Event
                        if (character.animationEvents != null)
                        {
                            // SpreadFire only starts the animation; the bolts are fired when this
                            // animation event calls SpreadFireAnimEvent.
                            character.animationEvents.specialRangedAttack += SpreadFireAnimEvent;
                        }
                        break;

                    case SkillTypes.forceOfWrath:
                        // Works because TryAdd above has just stored this skill's data.
                        ObjectPool.PrepareObject(ObjectKinds.damageEffect, (int) skillsData[SkillTypes.forceOfWrath].attackData.damageEffectType, 10);
                        break;

                    case SkillTypes.invulnerable:
                        ObjectPool.PrepareObject(ObjectKinds.afflictionEffect, (int) EffectTypes.invulnerable, 50);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Each glow renderer is checked for null before use, so it can be left unassigned in the
    /// inspector.
    /// </summary>
    void PrepareSprites()
    {
        if (crossBowGlow)
        {
            crossBowGlow.enabled = false;
        }
        if (crossBowBoltGlow)
        {
            crossBowBoltGlow.enabled = false;
        }
        if (swordGlow)
        {
            swordGlow.enabled = false;
        }
        if (swordTrail)
        {
            // Additive so the trail keeps its own offset on top of the character's sorting order.
            swordTrail.sortingOrder += character.currentSpriteOrder;
            swordTrail.enabled = false;
        }
        foreach (var p in feelThePowerSpriteSwap)
        {
            if (p.sprite2)
            {
                p.sprite2.enabled = false;
            }
        }
    }

    /// <summary>
    /// Each frame, moves the transform by moveDirection times speed times acceleration, raises
    /// acceleration by 0.1 per frame while below 1 and mirrors it to the animator's moveSpeed
    /// parameter. Starting from 0.5 after a turn, full speed arrives after about five moving
    /// frames.
    /// </summary>
    IEnumerator CustomUpdate()
    {
        while (GameManager.gameState != GameStates.finished)
        {
            // Movement
            if (IsMovable() && xSpeed != 0)
            {
                // Movement Acceleration
                thisTransform.Translate(moveDirection * (stats.speed * acceleration * Time.deltaTime));

                if (acceleration < 1f)
                {
                    // The float sum can land slightly above 1, which the branch below clamps on
                    // the next frame.
                    acceleration += 0.1f;
                    character.animator.SetFloat("moveSpeed", acceleration);
                }
                else if (acceleration > 1f)
                {
                    acceleration = 1f;
                    character.animator.SetFloat("moveSpeed", acceleration);
                }
            }

            // Set Animation State & internal Action State
            WalkStandCheck();

            // Yielding null gives one loop iteration per rendered frame.
            yield return null;
        }
    }

    /// <summary>
    /// At or beyond playerWalkLimit, xSpeed becomes 0, so pressing right there only turns the
    /// player.
    /// </summary>
    public static void MoveRight()
    {
        // Instance
        if (instance == null)
        {
            return;
        }

        // Validate Movement
        if (instance.thisTransform.position.x < Settings.playerWalkLimit)
        {
            instance.xSpeed = 1;
        }
        else
        {
            instance.xSpeed = 0;
        }

        // Direction
        if (instance.moveDirection != Vector2.right) // Right
        {
            // Skipped when already facing right, because ChangeDirection would reset acceleration,
            // cancel the attack and drop the target on every call.
            ChangeDirection(Vector2.right);
        }
    }

    /// <summary>
    /// The left bound is 3.8 units right of playerStartPos; with a start x of 0 the player cannot
    /// walk left of x = 3.8.
    /// </summary>
    public static void MoveLeft()
    {
        // Instance
        if (instance == null)
        {
            return;
        }

        // Validate Movement
        if (instance.thisTransform.position.x > Settings.playerStartPos.x + 3.8f)
        {
            instance.xSpeed = -1;
        }
        else
        {
            instance.xSpeed = 0;
        }

        // Direction
        if (instance.moveDirection == Vector2.right) // Left
        {
            // Any facing other than exactly right counts as left here.
            ChangeDirection(-Vector2.right);
        }
    }

    /// <summary>
    /// Unlike the movement methods around it this is an instance method, so callers need a Player
    /// reference.
    /// </summary>
    public void MoveStop()
    {
        xSpeed = 0;
    }

    void MoveTurn()
    {
        if (moveDirection == Vector2.right)
        {
            ChangeDirection(-Vector2.right);
        }
        else
        {
            ChangeDirection(Vector2.right);
        }
    }

    /// <summary>
    /// Flips the model by setting the sign of localScale.x from its absolute value, so repeated
    /// calls in the same direction leave it unchanged. Every call also restarts acceleration at
    /// 0.5, cancels any attack in progress and clears targetNpc, so turning always drops the
    /// current target.
    /// </summary>
    public static void ChangeDirection(Vector2 direction)
    {
        // Instance
        if (instance == null)
        {
            return;
        }

        // Change Model direction
        if (instance.character != null && instance.character.thisTransform != null)
        {
            if (direction == Vector2.right)
            {
                instance.character.thisTransform.localScale = new Vector3(Mathf.Abs(instance.character.thisTransform.localScale.x), instance.character.thisTransform.localScale.y, instance.character.thisTransform.localScale.z);
            }
            else
            {
                instance.character.thisTransform.localScale = new Vector3(-Mathf.Abs(instance.character.thisTransform.localScale.x), instance.character.thisTransform.localScale.y, instance.character.thisTransform.localScale.z);
            }
        }

        // Assign Direction
        instance.moveDirection = direction;

        // Reset Acceleration
        instance.acceleration = 0.5f;

        // Stop Attacking
        instance.StopAttack();

        // Clear target
        instance.targetNpc = null;
    }

    /// <summary>
    /// Clearing the attack trigger keeps a queued attack from playing; the 0.1 s cross-fade returns
    /// to idle or walk, and any other action state leaves the animator untouched.
    /// </summary>
    void StopAttack()
    {
        if (attacking)
        {
            attacking = false;
            character.animator.ResetTrigger("attack");
            if (actionState == ActionStates.idle)
            {
                character.animator.CrossFade("idle", 0.1f);
            }
            else if (actionState == ActionStates.walk)
            {
                character.animator.CrossFade("walk", 0.1f);
            }
        }
    }

    /// <summary>
    /// Picks idle or walk each frame from xSpeed alone; acceleration is zeroed on idle so the next
    /// walk starts from a standstill.
    /// </summary>
    void WalkStandCheck()
    {
        if (xSpeed == 0) // Idle
        {
            NewActionState(ActionStates.idle);

            acceleration = 0f;
        }
        else // Move
        {
            NewActionState(ActionStates.walk);
        }
    }

    /// <summary>
    /// Every two seconds, adds regeneration and rounds to a whole number clamped to 0..maxHp. With
    /// hp 97, regeneration 1.4 and maxHp 100, hp becomes RoundToInt(98.4) = 98; a regeneration
    /// below 0.5 on whole hp rounds back to no gain.
    /// </summary>
    IEnumerator RegenerateHp()
    {
        while (actionState != ActionStates.dead && stats.hp >= 0)
        {
            // Hp Regeneration
            if (stats.hp < stats.maxHp)
            {
                stats.hp = Mathf.Clamp(Mathf.RoundToInt(stats.hp + stats.regeneration), 0, stats.maxHp);

                // Bar UI
                if (hpBar != null)
                {
                    hpBar.UpdateBar(stats.hp, stats.maxHp, true);
                }
            }

            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Subscribed to deadProcedure in Init, so the player's death ends the level as a defeat.
    /// </summary>
    public void PlayerDead()
    {
        GameManager.GameOver(LevelResults.defeat);
    }

    // -->> Active Skills
    public void SpreadFire()
    {
        // Blocks normal attacks, lights the crossbow glows and plays attack4; the bolts follow
        // when the animation raises its special ranged event.
        Helper.Log("SpreadFire!");

        executingSkill = true;
        skillControlsAttack = true;
        attackAllowed = false;
        attacking = false;

        // Sprites
        if (crossBowGlow)
        {
            crossBowGlow.enabled = true;
        }
        if (crossBowBoltGlow)
        {
            crossBowBoltGlow.enabled = true;
        }

        // Sound Effect
        AudioManager.PlayCollection((int)SkillTypes.spreadFire, AudioKinds.skill);

        character.animator.CrossFade("attack4", 0.1f);
    }

    /// <summary>
    /// Freezes the animator on the firing frame; SpreadFireRoutine sets the speed back to 1 after
    /// the last bolt.
    /// </summary>
    public void SpreadFireAnimEvent()
    {
        // Animation State
        character.animator.speed = 0;

        // Coroutine
        StartCoroutine(SpreadFireRoutine());
    }

    /// <summary>
    /// Fires one aimed bolt per target returned by CheckForTargets, up to spreadFireBoltAmount,
    /// then fills the rest with untargeted bolts, 0.02 s apart. With 8 bolts and 3 targets, 3 are
    /// aimed and 5 go to random points, about 0.16 s in all.
    /// </summary>
    IEnumerator SpreadFireRoutine()
    {
        // Keyvalue list
        var targetList = CheckForTargets(ObjectKinds.enemy, false, -1);

        int count = 0;

        // Skill Stats
        skillsData.TryGetValue(SkillTypes.spreadFire, out var skillData);

        // Loop targets
        foreach (var target in targetList)
        {
            if (count >= Settings.spreadFireBoltAmount)
            {
                break;
            }

            ShootProjectile(ProjectileTypes.playerBoltGlow, target.Key, skillData.attackData, false);

            count++;
            yield return new WaitForSeconds(0.02f);
        }

        // Loop remaining shots
        while (count < Settings.spreadFireBoltAmount)
        {
            // x lies 80 to 100 percent of atkRange ahead in the facing direction, y 0.5 to 3.5
            // above the collider's bottom; at x 10 with range 10 facing left, x falls between 0
            // and 2.
            Vector2 randomPos = new Vector2(thisTransform.position.x + Random.Range(stats.atkRange * 0.8f, stats.atkRange) * moveDirection.x, character.thisCollider.bounds.min.y + Random.Range(0.5f, 3.5f));
            ShootProjectile(ProjectileTypes.playerBoltGlow, null, skillData.attackData, true, randomPos);

            count++;
            yield return new WaitForSeconds(0.02f);
        }

        // Player animation resume
        character.animator.speed = 1;

        // Wait
        yield return new WaitForSeconds(0.5f);

        // Sprites
        if (crossBowGlow)
        {
            crossBowGlow.enabled = false;
        }
        if (crossBowBoltGlow)
        {
            crossBowBoltGlow.enabled = false;
        }

        // Clearing skillControlsAttack must come before SetAttackType, which does nothing while it
        // is set.
        skillControlsAttack = false;
        attackAllowed = true;

        SetAttackType();

        executingSkill = false;
    }

    /// <summary>
    /// Same lock as SpreadFire, but the strike is driven entirely by ForceOfWrathRoutine rather
    /// than an animation event.
    /// </summary>
    public void ForceOfWrath()
    {
        Helper.Log("ForceOfWrath!");

        executingSkill = true;
        skillControlsAttack = true;
        attackAllowed = false;
        attacking = false;

        // Sprites
        if (swordGlow)
        {
            swordGlow.enabled = true;
        }

        // Sound Effect
        AudioManager.PlayCollection((int)SkillTypes.forceOfWrath, AudioKinds.skill);

        // Coroutine
        StartCoroutine(ForceOfWrathRoutine());
    }

    /// <summary>
    /// Splits the current animator state's length 40/60: the skill object spawns 1.8 units ahead of
    /// the collider centre at y 0 after the first part, and attacks are restored after the second.
    /// </summary>
    IEnumerator ForceOfWrathRoutine()
    {
        character.animator.CrossFade("attack3", 0.1f);

        // Wait for the strike
        yield return new WaitForSeconds(character.animator.GetCurrentAnimatorStateInfo(0).length * 0.4f);

        float xPos = 1.8f * moveDirection.x;

        ObjectPool.SpawnSkill(SkillTypes.forceOfWrath, new Vector3(character.thisCollider.bounds.center.x + xPos, 0f));

        // Wait for the animation end
        yield return new WaitForSeconds(character.animator.GetCurrentAnimatorStateInfo(0).length * 0.6f);

        // Sprites
        if (swordGlow)
        {
            swordGlow.enabled = false;
        }

        skillControlsAttack = false;
        attackAllowed = true;

        SetAttackType();

        executingSkill = false;
    }

    /// <summary>
    /// Spawns 3 units beyond the collider's right edge whichever way the player faces, so facing
    /// left it lands at max.x - 3; unlike the two skills above, no attack lock is taken.
    /// </summary>
    public void BlackHole()
    {
        Helper.Log("BlackHole!");

        float xPos = 3f * moveDirection.x;  // 3f

        // Sound Effect
        AudioManager.PlayCollection((int)SkillTypes.blackHole, AudioKinds.skill);

        ObjectPool.SpawnSkill(SkillTypes.blackHole, new Vector3(character.thisCollider.bounds.max.x + xPos, character.thisCollider.bounds.min.y));
    }

    /// <summary>
    /// The x position is clamped between 2.5 units left of the player base and 2 units left of the
    /// enemy base; at centre 20 facing right, 22.9 becomes 19 if enemyBasePos.x is 21.
    /// </summary>
    public void MeteorStrike()
    {
        Helper.Log("MeteorStrike!");

        float xPos = 2.9f * moveDirection.x;    // 2.9f

        // Sound Effect
        AudioManager.PlayCollection((int)SkillTypes.meteorStrike, AudioKinds.skill);

        ObjectPool.SpawnSkill(SkillTypes.meteorStrike, new Vector3(Mathf.Clamp(character.thisCollider.bounds.center.x + xPos, Settings.playerBasePos.x - 2.5f, Settings.enemyBasePos.x - 2f), -0.2f));
    }

    /// <summary>
    /// Uses a fixed point relative to unitStartPos, independent of player position and facing, and
    /// plays no sound here.
    /// </summary>
    public void CallOfTheKnights()
    {
        Helper.Log("CallOfTheKnights!");

        ObjectPool.SpawnSkill(SkillTypes.callOfTheKnights, new Vector3(Settings.unitStartPos.x - 2f, Settings.unitStartPos.y + 1.1f));
    }

    /// <summary>
    /// Triples damage, doubles current hp without raising maxHp, so hp can exceed maxHp, and halves
    /// atkSpeed, which GetAttackDelay adds to each attack delay. Calls while growActive is set are
    /// ignored; FeelThePowerTimeout undoes the effect after the skill's duration.
    /// </summary>
    public void FeelThePower(float targetScale = 1.25f)
    {
        Helper.Log("Grow!");

        if (!growActive)
        {
            // Boost stats
            stats.attackData.dmg *= 3f;
            stats.hp *= 2f;
            stats.atkSpeed *= 0.5f;

            // Visual effect
            if (crossBowGlow)
            {
                crossBowGlow.enabled = true;
            }
            if (crossBowBoltGlow)
            {
                crossBowBoltGlow.enabled = true;
            }
            if (swordGlow)
            {
                swordGlow.enabled = true;
            }

            // Health bar
            if (hpBar != null)
            {
                hpBar.UpdateBar(stats.hp, stats.maxHp, true);
            }

            // Sound Effect
            AudioManager.PlayCollection((int)SkillTypes.feelThePower, AudioKinds.skill);

            // Sprites Swap
            foreach (var p in feelThePowerSpriteSwap)
            {
                if (p.sprite1)
                {
                    p.sprite1.enabled = false;
                }
                if (p.sprite2)
                {
                    p.sprite2.enabled = true;
                }
            }

            // Animation
            StartCoroutine(ScaleEffect(targetScale));

            // Set True
            growActive = true;

            // Skill props
            skillsData.TryGetValue(SkillTypes.feelThePower, out var skillData);

            // Timeout
            Invoke("FeelThePowerTimeout", skillData.duration);
        }
    }

    /// <summary>
    /// Divides damage by 3 but not below base damage, scales hp by 0.6 within 1..maxHp and doubles
    /// atkSpeed up to its base. With damage 10 boosted to 30, it returns to 10; with hp 80 of 100
    /// boosted to 160, it ends at 96.
    /// </summary>
    void FeelThePowerTimeout()
    {
        if (growActive)
        {
            // Boost stats downgrade
            stats.attackData.dmg = Mathf.Clamp(stats.attackData.dmg / 3f, baseStats.attackData.dmg, stats.attackData.dmg);
            stats.hp = Mathf.Clamp(stats.hp * 0.6f, 1f, stats.maxHp);
            stats.atkSpeed = Mathf.Clamp(stats.atkSpeed * 2f, stats.atkSpeed, baseStats.atkSpeed);

            // Visual effect downgrade
            if (crossBowGlow)
            {
                crossBowGlow.enabled = false;
            }
            if (crossBowBoltGlow)
            {
                crossBowBoltGlow.enabled = false;
            }
            if (swordGlow)
            {
                swordGlow.enabled = false;
            }

            // Health bar
            if (hpBar != null)
            {
                hpBar.UpdateBar(stats.hp, stats.maxHp, true);
            }

            // Sprites Swap
            foreach (var p in feelThePowerSpriteSwap)
            {
                if (p.sprite1)
                {
                    p.sprite1.enabled = true;
                }
                if (p.sprite2)
                {
                    p.sprite2.enabled = false;
                }
            }

            // Animation downgrade
            StartCoroutine(ScaleEffect());

            // Set False
            growActive = false;
        }
    }

    /// <summary>
    /// Scales the model in four steps toward targetScale times its current size, easing halfway
    /// back between steps and fading alpha up with each step. For 1.25 the step factor is -0.0625,
    /// giving 1.0625, 1.125, 1.1875 and finally 1.25, with pulses at 1.03125, 1.0625 and 1.09375.
    /// </summary>
    IEnumerator ScaleEffect(float targetScale = 0f)
    {
        if (character == null || character.thisTransform == null || character.spriteRenderers == null)
        {
            yield break;
        }

        var startScale = new Vector2(Mathf.Abs(character.thisTransform.localScale.x), Mathf.Abs(character.thisTransform.localScale.y));
        var startPos = (Vector2) character.thisTransform.localPosition;

        if (Mathf.Approximately(targetScale, 0f))
        {
            if (afflictions.ContainsKey(EffectTypes.strength))
            {
                // Turns an absolute size into a multiplier of the current one: a current scale of
                // 1.25 with a normal target gives 0.8, which brings the model back to 1.
                targetScale = Settings.strengthScale / startScale.x;    // Big
            }
            else
            {
                targetScale = 1f / startScale.x; // Normal
            }
        }

        int scaleTimes = 4;
        float scaleFactor = (1 - targetScale) / scaleTimes;
        int scaleCount = 0;

        // Base colors
        var spriteColors = new List<Color>();
        for (int i = 0; i < character.spriteRenderers.Length; i++)
        {
            spriteColors.Add(character.spriteRenderers[i].color);
        }

        // Inflate sprite
        for (int i = scaleTimes - 1; i >= 0; i--)
        {
            if (actionState != ActionStates.dead && GameManager.gameState != GameStates.finished)
            {
                scaleCount++;

                // Color
                for (int j = 0; j < character.spriteRenderers.Length; j++)
                {
                    var col = spriteColors[j];
                    // Step i counts down from 3, so alpha runs 0.4, 0.6, 0.8 and 1.0 of each
                    // renderer's starting value.
                    character.spriteRenderers[j].color = new Color(col.r, col.g, col.b, col.a * (1 - 0.2f * i));
                }

                // Scale
                float scale = 1f - (scaleFactor * scaleCount);
                character.thisTransform.localScale = new Vector2(startScale.x * moveDirection.x, startScale.y) * scale;
                // Shifts y by the change in height, so growing from 1 to 1.25 raises
                // localPosition.y by 0.25.
                character.thisTransform.localPosition = new Vector2(startPos.x, startPos.y - (startScale.y - character.thisTransform.localScale.y));

                // Last Iteration
                if (i == 0)
                {
                    // Breaking on the last step leaves the model at exactly the target instead of
                    // ending on a half-back pulse.
                    break;
                }

                yield return new WaitForSeconds(0.08f);
                scale = 1f - (scaleFactor * 0.5f * scaleCount);
                character.thisTransform.localScale = new Vector2(startScale.x * moveDirection.x, startScale.y) * scale;
                character.thisTransform.localPosition = new Vector2(startPos.x, startPos.y - (startScale.y - character.thisTransform.localScale.y));

                // Color
                for (int j = 0; j < character.spriteRenderers.Length; j++)
                {
                    var col = spriteColors[j];
                    character.spriteRenderers[j].color = new Color(col.r, col.g, col.b, col.a * (1 - 0.1f * i));
                }

                yield return new WaitForSeconds(0.08f);
            }
            else
            {
                // Reset colors
                for (int j = 0; j < character.spriteRenderers.Length; j++)
                {
                    // On death or game end, colours, scale and position return to the stored
                    // originals, keeping the current facing.
                    character.spriteRenderers[j].color = spriteColors[j];
                }

                // Reset Scale & Skip Scale Loop
                character.thisTransform.localScale = new Vector2(Mathf.Abs(character.originalScale.x) * moveDirection.x, character.originalScale.y);

                // Reset Posititon
                character.thisTransform.localPosition = character.originalPos;

                yield break;
            }
        }

        // Snaps back to originalPos only when the final y scale is about 1, the normal size.
        if (Mathf.Approximately(character.thisTransform.localScale.y, 1))
        {
            character.thisTransform.localPosition = character.originalPos;  // == startPos, but originalPos is more likely to be correct
        }
    }

    /// <summary>
    /// Applies the skill duration to the player, the player base, every active unit and every
    /// active tower's controller.
    /// </summary>
    public void Invulnerable()
    {
        Helper.Log("Invulnerable!");

        skillsData.TryGetValue(SkillTypes.invulnerable, out var skillData);

        // Sound Effect
        AudioManager.PlayCollection((int)SkillTypes.invulnerable, AudioKinds.skill);

        // Player
        AddAffliction(0, EffectTypes.invulnerable, skillData.duration, 1);
        PlayerBase.Invulnerable(skillData.duration);

        // Units
        for (int i = 0; i < GameManager.npcActive.Count; i++)
        {
            var n = GameManager.npcActive[i];
            if (n && n.objectKind == ObjectKinds.unit)
            {
                n.AddAffliction(0, EffectTypes.invulnerable, skillData.duration, 1);
            }
        }

        // Tower controllers
        for (int i = 0; i < GameManager.npcActive.Count; i++)
        {
            var n = GameManager.npcActive[i];
            if (n && n.objectKind == ObjectKinds.tower)
            {
                n.towerController.Invulnerable(skillData.duration);
            }
        }
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so the old player object still exists
    /// when the new one is instantiated at playerStartPos.
    /// </summary>
    public static GameObject Create()
    {
        if (instance != null)
        {
            // The old player's GameObject is removed before a new one is created.
            Destroy(instance.gameObject);
            Helper.LogWarning("Already 1 Player in scene!");
        }

        // instance is assigned before Init runs, so Init sees itself as the instance; a failed
        // instantiation leaves instance null and returns null.
        instance = (Player) Helper.InstantiateFromResource(Settings.playerStartPos, ObjectKinds.player, (int) UnitTypes.player);
        if (instance != null)
        {
            // Init
            instance.Init();

            return instance.gameObject;
        }

        return null;
    }

    public static Transform GetTrans()
    {
        if (instance != null)
        {
            return instance.thisTransform;
        }

        // Callers get null with a warning when no player exists.
        Helper.LogWarning("Player instance not ready");
        return null;
    }

    public static Vector3 GetPos()
    {
        if (instance != null && instance.thisTransform)
        {
            return instance.thisTransform.position;
        }

        // Vector3.zero doubles as the no-player answer, so it cannot be told apart from a player
        // standing at the origin.
        return Vector3.zero;
    }

    public static Vector2 GetDirection()
    {
        if (instance != null)
        {
            return instance.moveDirection;
        }

        return Vector2.right;
    }

    public static Bounds GetColliderBounds()
    {
        // Without a player or collider, this returns an empty Bounds at the origin.
        return instance != null && instance.character != null && instance.character.thisCollider ? instance.character.thisCollider.bounds : new Bounds();
    }

    public static NpcData GetStats()
    {
        if (instance != null)
        {
            return instance.stats;
        }

        Helper.LogWarning("Player instance not ready");
        // Fallback is a fresh NpcData, not null.
        return new NpcData();
    }

    public static bool SkillControlsAttack()
    {
        if (instance != null)
        {
            return instance.skillControlsAttack;
        }

        return false;
    }

    public static bool ExecutingSkill()
    {
        if (instance != null)
        {
            return instance.executingSkill;
        }

        return false;
    }

    public static bool PlayerIsMovable()
    {
        if (instance != null)
        {
            return instance.IsMovable();
        }

        return false;
    }

    /// <summary>
    /// true also sets xSpeed to 1, so the player starts walking at once in its current facing;
    /// false stops it.
    /// </summary>
    public static void SetMovable(bool state)
    {
        if (instance == null)
        {
            return;
        }

        instance.movable = state;

        if (state)
        {
            instance.xSpeed = 1;
        }
        else
        {
            instance.xSpeed = 0;
        }
    }

    /// <summary>
    /// Any integer is accepted; CustomUpdate only cares whether it is zero.
    /// </summary>
    public static void SetSpeed(int val)
    {
        if (instance != null)
        {
            instance.xSpeed = val;
        }
    }

    public static ActionStates GetActionState()
    {
        if (instance != null)
        {
            return instance.actionState;
        }

        // Reports still when no player exists.
        return ActionStates.still;
    }

    /// <summary>
    /// Measures the gap between the player's front edge and the target's near edge; Abs makes a
    /// slight overlap count too. With player max.x 5, target min.x 6.2 and playerMeleeRange 1.5,
    /// the gap 1.2 is in range.
    /// </summary>
    public static bool WithinMeleeRange(Npc checkTarget)
    {
        if (instance != null && checkTarget != null)
        {
            if (instance.moveDirection == Vector2.right && Mathf.Abs(checkTarget.character.thisCollider.bounds.min.x - instance.character.thisCollider.bounds.max.x) < Settings.playerMeleeRange
            || instance.moveDirection == -Vector2.right && Mathf.Abs(checkTarget.character.thisCollider.bounds.max.x - instance.character.thisCollider.bounds.min.x) < Settings.playerMeleeRange)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Chooses melee or ranged from the current target's distance and mirrors the choice to the
    /// animator's secondaryAttack bool; with no target or during a skill, the previous choice
    /// stays.
    /// </summary>
    public static void SetAttackType()
    {
        if (instance == null)
        {
            return;
        }

        if (instance.targetNpc != null && !instance.skillControlsAttack)
        {
            if (WithinMeleeRange(instance.targetNpc))
            {
                instance.rangedAttack = false;
                instance.character.animator.SetBool("secondaryAttack", false);
            }
            else
            {
                instance.rangedAttack = true;
                instance.character.animator.SetBool("secondaryAttack", true);
            }
        }
    }

    /// <summary>
    /// The &amp;&amp; binds before ||, so any enemy within melee range also counts. In melee range
    /// the delay is the chosen attack's clip length plus atkSpeed, for example 0.6 + 0.4 = 1.0.
    /// With nothing there it is attack2's length plus atkSpeed times playerRangeSpeedMultiplier,
    /// for example 0.8 + 0.4 × 1.5 = 1.4.
    /// </summary>
    public static float GetAttackDelay()
    {
        if (instance != null && !instance.skillControlsAttack && instance.character != null)
        {
            if (instance.targetNpc != null && WithinMeleeRange(instance.targetNpc) || instance.CheckForTarget(ObjectKinds.enemy, false, Settings.playerMeleeRange) != null)
            {
                if (instance.rangedAttack)
                {
                    return instance.character.attack2AnimLength + instance.stats.atkSpeed;
                }
                return instance.character.attack1AnimLength + instance.stats.atkSpeed;
            }
            return instance.character.attack2AnimLength + (instance.stats.atkSpeed * Settings.playerRangeSpeedMultiplier); // No Target
        }

        return 1;
    }

    /// <summary>
    /// Returns the choice last made by SetAttackType; false without a player.
    /// </summary>
    public static bool UsingRangedAttack()
    {
        if (instance == null)
        {
            return false;
        }

        return instance.rangedAttack;
    }

    /// <summary>
    /// Stays true from FeelThePower until its timeout fires.
    /// </summary>
    public static bool GrowActive()
    {
        if (instance == null)
        {
            return false;
        }

        return instance.growActive;
    }
}
