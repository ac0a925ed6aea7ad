/*
 * Drives one pooled skill effect from setup to return. Init runs once per pooled instance: it
 * collects the animator, audio source, particles and renderers, moves the renderers onto the skill
 * sorting layer, registers the skill in GameManager.skillTable and reports to ObjectPool.
 * DefaultStart needs Init to have run first, since it uses thisTransform. It starts the coroutine
 * for the skill type, and that coroutine times its phases against the animator, picks enemies
 * through GetAETargets and deals damage. Each coroutine ends in Remove, which stops the particles,
 * hides the object and hands it back to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Skill : MonoBehaviour {
    public GameData.SkillData stats;
    /// <summary>
    /// Holds the sorting order each renderer had before Init shifted it, at the same index as
    /// renderers. Init fills it, and the init guard keeps it from being filled twice.
    /// </summary>
    List<int> spriteOrder = new List<int>();

    public Transform thisTransform {
        get; private set;
    }

    public Animator animator {
        get; private set;
    }

    AudioSource audioSource {
        get; set;
    }

    ParticleSystem[] thisParticles {
        get; set;
    }

    Renderer[] renderers {
        get; set;
    }

    public SkillTypes objectType {
        get; private set;
    }

    bool init {
        get; set;
    }

    bool waitingForInit {
        get; set;
    }

    /// <summary>
    /// Returns at once on a pooled instance that is already set up, so renderer offsets and
    /// registrations are applied only once. stats is read only here, at the level DataManager
    /// reports at that moment.
    /// </summary>
    public void Init(int type) {
        if (init) return;

        objectType = (SkillTypes)type;
        stats = GameData.GetSkillData(type, DataManager.GetLevel(ObjectKinds.skill, type));

        thisTransform = transform;

        // Uses an Animator on this object when there is one, and otherwise the first one found in
        // the children.
        if ((animator = thisTransform.GetComponent<Animator>()) == null) {
            animator = thisTransform.GetComponentInChildren<Animator>();
        }

        // The audio source is handed to AudioManager once. The call of the knights sound is later
        // played through it.
        if ((audioSource = thisTransform.GetComponentInChildren<AudioSource>()) != null) {
            AudioManager.AddExternalAudioSource(audioSource);
        }

        thisParticles = thisTransform.GetComponentsInChildren<ParticleSystem>();

        string sortingLayer = "npc";
        // Each renderer gets this offset added to its own original order. For example, with
        // playerSortingOrder 100, a renderer at order 3 ends up at 53. The black hole keeps its
        // original orders on the GroundFront layer.
        int order = Settings.playerSortingOrder - 50;

        if (objectType == SkillTypes.blackHole) {
            sortingLayer = "GroundFront";
            order = 0;
        }

        if ((renderers = thisTransform.GetComponentsInChildren<Renderer>()) != null) {
            for (int i = 0; i < renderers.Length; i++) {
                spriteOrder.Add(renderers[i].sortingOrder);
                renderers[i].sortingLayerName = sortingLayer;
                renderers[i].sortingOrder = spriteOrder[i] + order;

                if (PrefabManager.level != null) {
                    // Renderers still on the Sprites-Default material take the current level's
                    // sprite material, but only while a level is loaded.
                    if (renderers[i].sharedMaterial.name == "Sprites-Default") renderers[i].sharedMaterial = PrefabManager.level.materialSprite;
                }
            }
        }

        // Force of wrath always uses the meleeThrust damage effect, whatever its data says.
        if (objectType == SkillTypes.forceOfWrath) {
            stats.attackData.damageEffectType = EffectTypes.meleeThrust;
        }

        // TryAdd leaves an existing entry for this transform in place.
        GameManager.skillTable.TryAdd(thisTransform, this);

        // Comes last so the pool is told only once every component above is set up.
        InitComplete();
    }

    /// <summary>
    /// Tells ObjectPool this object is ready, then sets the flag that makes later Init calls return
    /// early.
    /// </summary>
    public void InitComplete() {
        ObjectPool.ObjectInitDone(gameObject);
        init = true;
    }

    /// <summary>
    /// Any skill type not listed in the switch below only gets its layer changed and starts no
    /// coroutine.
    /// </summary>
    public void DefaultStart() {
        // Remove hides it again, so the default layer marks a skill that is in play.
        Helper.SetLayer(thisTransform, (int)Layers.def);

        switch (objectType) {
            case SkillTypes.forceOfWrath:
                StartCoroutine(ForceOfWrath());
                break;
            case SkillTypes.meteorStrike:
                StartCoroutine(MeteorStrike());
                break;
            case SkillTypes.blackHole:
                StartCoroutine(BlackHole());
                break;
            case SkillTypes.callOfTheKnights:
                StartCoroutine(CallOfTheKnights());
                // Only this skill plays a sound on start, through the audio source found in Init.
                AudioManager.PlayCollection((int)SkillTypes.callOfTheKnights, AudioKinds.skill, ObjectKinds.skill, audioSource);
                break;
        }
    }

    /// <summary>
    /// Damage lands partway through the spawn animation. Forty percent of the current state length
    /// passes before DoAEDamage, and the remaining sixty percent passes before Remove. If there is
    /// no animator, both waits are skipped and damage and removal happen in the same frame.
    /// </summary>
    IEnumerator ForceOfWrath() {
        // Init
        float range = stats.attackData.aeRange;

        // An aeRange of zero or less in the data falls back to the fixed range in Settings. The
        // other skills do the same.
        if (range <= 0f) {
            range = Settings.forceOfWrathAttackRange;
        }

        // Rotate nach owner direction
        if (Player.GetDirection() == -Vector2.right) {
            // A negative x scale mirrors the whole effect while the player faces left.
            thisTransform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else {
            thisTransform.localScale = new Vector3(1f, 1f, 1f);
        }

        if (animator != null) {
            animator.Play("spawn");
        }

        // Wait laut Animation
        if (animator != null) {
            // For example, with a 1 s clip, damage is dealt at 0.4 s and the skill is removed at
            // 1.0 s.
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * 0.4f);
        }

        // Do AE-Dmg
        DoAEDamage(range);

        // Wait bis Animation durch
        if (animator != null) {
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * 0.6f);
        }

        // Remove Skill
        if (animator != null) {
            animator.Play("idle");
        }

        Remove();
    }

    /// <summary>
    /// The phases are 30% of the clip, then particles, then 30%, then area damage, then 40%, then a
    /// fixed 2 s before removal. With a 1 s clip, particles start at 0.3 s, damage lands at 0.6 s
    /// and the skill is removed at 3.0 s.
    /// </summary>
    IEnumerator MeteorStrike() {
        // Init
        float range = stats.attackData.aeRange;

        if (range <= 0f) {
            range = Settings.meteorStrikeAttackRange;
        }

        // Rotate nach owner direction
        if (Player.GetDirection() == -Vector2.right) {
            thisTransform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else if (thisTransform.position.x < Settings.playerBasePos.x - 1.5f) {
            thisTransform.localScale = new Vector3(-1f, 1f, 1f);
            thisTransform.position = new Vector3(thisTransform.position.x + 2f, thisTransform.position.y, thisTransform.position.z);
        }
        else {
            thisTransform.localScale = new Vector3(1f, 1f, 1f);
        }

        // Anim PLay
        if (animator != null) {
            animator.Play("spawn");
        }

        // Wait laut Animation
        if (animator != null) {
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * 0.3f);
        }

        // Play Particle
        PlayParticles();

        if (animator != null) {
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * 0.3f);
        }

        // Do AE-Dmg
        DoAEDamage(range);

        if (animator != null) {
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * 0.4f);
        }

        yield return new WaitForSeconds(2f);

        // Remove Skill
        if (animator != null) {
            animator.Play("idle");
        }

        Remove();
    }

    /// <summary>
    /// Layer 0 plays spawn while layer 1 plays active. The wait is 70% of the layer 0 state length.
    /// After that, the hole pulls in enemies until its damage pool or its duration runs out, then
    /// plays despawn and removes itself.
    /// </summary>
    IEnumerator BlackHole() {
        // Init
        float range = stats.attackData.aeRange;

        if (range <= 0f) {
            range = Settings.blackHoleAttackRange;
        }

        // Anim PLay
        if (animator != null) {
            animator.Play("spawn", 0);
            animator.Play("active", 1);
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length * 0.7f);
        }

        // Play Particle
        PlayParticles();

        // Base
        int time = 0;
        // Holds enemies already being pulled in so that later ticks skip them. Their hp is also
        // set to 0, which keeps them out of GetAETargets.
        List<Npc> suckedList = new List<Npc>();
        GameData.AttackData tempAttackData = stats.attackData;
        // The skill's dmg acts as a pool that is used up by the hp of swallowed enemies.
        float availableDmg = stats.attackData.dmg;
        // The first enemy swallowed gets interval 0, and every one after it gets 3. The value
        // drops by 0.1 each tick, so a pull that starts after about 30 quiet ticks is fast again.
        // BlackHoleSuckTarget turns a larger interval into a slower pull.
        float interval = 0f;

        // Each pass waits 0.1 s, so duration is counted in tenths. For example, a duration of 5
        // allows 50 ticks.
        while (time < stats.duration * 10f && availableDmg > 0f) {
            List<KeyValuePair<Npc, float>> targetList = GetAETargets(range);

            foreach (KeyValuePair<Npc, float> target in targetList) {
                if (!suckedList.Contains(target.Key) && availableDmg > 0f) {
                    // target kommt ins schwarze loch
                    if (target.Key.stats.hp < availableDmg) {
                        target.Key.Pause();
                        target.Key.hpBar.HideBar();
                        availableDmg -= target.Key.stats.hp;
                        target.Key.stats.hp = 0f;
                        target.Key.character.ToggleShadow(false);

                        // start schwarzeLochZiehEvent
                        StartCoroutine(BlackHoleSuckTarget(target.Key, interval));

                        // add to suckedList
                        suckedList.Add(target.Key);
                        interval = 3f;
                    }
                    // finish black hole
                    else {
                        // The last target takes whatever is left in the pool as a normal hit. The
                        // pool is then set to 0 and the while loop stops.
                        tempAttackData.dmg = availableDmg;
                        target.Key.TakeDamage(tempAttackData);
                        availableDmg = 0f;
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(0.1f);
            if (interval > 0f)
                interval -= 0.1f;
            time++;
        }

        // After a short wait, particles stop and the despawn clip plays out in full, plus 0.05 s,
        // before Remove.
        yield return new WaitForSeconds(0.5f);

        StopParticles();

        if (animator != null) {
            animator.Play("despawn", 0);
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
            yield return new WaitForSeconds(0.05f);
        }

        Remove();
    }

    /// <summary>
    /// Pulls one enemy into the hole along Helper.BezierCurve. The enemy turns, shrinks to 20% of
    /// its size and fades out on the way. On arrival, its deadProcedure runs and the enemy is
    /// removed.
    /// </summary>
    IEnumerator BlackHoleSuckTarget(Npc npc, float interval) {
        // Init
        float moveTime = 0f;
        float scaleTime = 0f;
        // moveSpeed below comes from this value divided by the distance, clamped to 1.2–2.5 curve
        // units per second. For example, at a distance of 5 with interval 0, 7/5 gives 1.4, so the
        // trip takes about 0.71 s. With interval 3, 4/5 is clamped up to 1.2, so the trip takes
        // about 0.83 s.
        float baseSpeed = 7f - interval;
        float curveFactor = 0.5f;
        int rotateFactor = 100;
        float alpha = 1f;

        // Start
        Vector3 startPos = npc.thisTransform.position;
        Quaternion startRot = npc.character.thisTransform.localRotation;
        Vector3 startScale = npc.character.thisTransform.localScale;

        // Target
        Vector3 targetScale = npc.character.thisTransform.localScale * 0.2f;
        // The end point sits 0.1 units below the hole's centre.
        Vector3 targetPos = new Vector2(thisTransform.position.x, thisTransform.position.y - 0.1f);

        // Control
        Vector2 moveDirection = -Vector2.right;

        if (npc.character.thisCollider.bounds.center.x < thisTransform.position.x) {
            moveDirection = Vector2.right;
        }

        float targetDistance = Vector2.Distance(startPos, targetPos);
        // For example, a distance of 5 gives (5−1.5)×0.5 = 1.75 as the arc height. Short trips are
        // raised to at least 1, and long ones are capped at 4.
        float curveHeight = Mathf.Clamp((targetDistance - 1.5f) * curveFactor, 1f, 4f);
        float moveSpeed = Mathf.Clamp(baseSpeed / targetDistance, 1.2f, 2.5f);
        float scaleSpeed = npc.character.thisCollider.size.y * 0.75f;
        Vector3 controlPos;
        Quaternion targetRot;

        if (moveDirection == -Vector2.right) {
            controlPos = new Vector2((startPos.x + targetPos.x) * 0.5f - curveHeight * 0.1f, (startPos.y + targetPos.y) * 0.5f + curveHeight);
            // The end angle is curveHeight×100 clamped to 130–160 degrees. It is positive for
            // enemies coming from the right and negative for those coming from the left, so each
            // enemy tips over toward the hole.
            targetRot = Quaternion.AngleAxis(Mathf.Clamp(curveHeight * rotateFactor, 130f, 160f), Vector3.forward);
        }
        else {
            controlPos = new Vector2((startPos.x + targetPos.x) * 0.5f + curveHeight * 0.1f, (startPos.y + targetPos.y) * 0.5f + curveHeight);
            targetRot = Quaternion.AngleAxis(-Mathf.Clamp(curveHeight * rotateFactor, 130f, 160f), Vector3.forward);
        }

        // Play Event
        while (moveTime < 1f) {
            npc.thisTransform.position = Helper.BezierCurve(startPos, controlPos, targetPos, moveTime);

            if (startRot != targetRot) {
                npc.character.thisTransform.localRotation = Quaternion.Slerp(startRot, targetRot, moveTime);
            }

            // Because curveHeight is at least 1, the second test needs moveTime above at least
            // 0.35. Shrinking therefore starts once moveTime passes 0.3.
            if (moveTime > 0.3f || moveTime > curveHeight * 0.35f) {
                npc.character.thisTransform.localScale = Vector3.Lerp(startScale, targetScale, scaleTime);

                // Taller colliders shrink faster. Lerp clamps at 1, so scaling holds at the target
                // size once scaleTime passes 1.
                scaleTime += scaleSpeed * Time.deltaTime;
            }

            if (moveTime > 0.5f || scaleTime > 0.2f) {
                if (alpha > 0f) {
                    // Alpha falls by 0.1 per frame, not per second, so an enemy is faded out
                    // roughly ten frames after fading starts.
                    alpha -= 0.1f;

                    foreach (SpriteRenderer sprite in npc.character.spriteRenderers) {
                        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
                    }
                }
            }

            moveTime += moveSpeed * Time.deltaTime;
            yield return null;
        }

        // dead procedure
        if (npc.deadProcedure != null) {
            npc.deadProcedure();
        }

        npc.Remove();
    }

    /// <summary>
    /// Sends the knights right at 5 units per second until they pass 10 units beyond the enemy
    /// base. About every 0.1 s of fixed time, enemies in range that have not been hit yet get a
    /// share of the remaining damage budget.
    /// </summary>
    IEnumerator CallOfTheKnights() {
        // Init
        float range = stats.attackData.aeRange;

        if (range <= 0f) {
            range = Settings.callOfTheKnightsAttackRange;
        }

        float moveSpeed = 5f;
        float checkTargetTime = Time.fixedTime;
        float checkTargetInterval = 0.1f;
        List<Npc> hitList = new List<Npc>();
        float maxDamage = stats.attackData.dmg;
        float dealtDamage = 0f;
        GameData.AttackData tempAttackData = stats.attackData;

        // Play Particle
        PlayParticles();

        while (thisTransform.position.x < Settings.enemyBasePos.x + 10f) {
            thisTransform.Translate(Vector2.right * (moveSpeed * Time.deltaTime));

            if (maxDamage > dealtDamage && checkTargetTime + checkTargetInterval < Time.fixedTime) {
                List<KeyValuePair<Npc, float>> targetList = GetAETargets(range);

                foreach (KeyValuePair<Npc, float> target in targetList) {
                    if (!hitList.Contains(target.Key)) {
                        int enemyCount = GetAvailableEnemiesCount(hitList);

                        if (enemyCount > 0) {
                            // The count still includes the current target, since it is not in
                            // hitList yet. For example, with 90 damage and three eligible enemies,
                            // each one gets 30: first 90/3, then 60/2, then 30/1. Clamping keeps a
                            // share within 0 to maxDamage.
                            tempAttackData.dmg = Mathf.Clamp((maxDamage - dealtDamage) / enemyCount, 0f, maxDamage);
                            target.Key.TakeDamage(tempAttackData);
                            dealtDamage += tempAttackData.dmg;
                            hitList.Add(target.Key);
                        }
                    }
                }

                checkTargetTime = Time.fixedTime;
            }

            yield return null;
        }

        Remove();
    }

    /// <summary>
    /// Counts enemies that could still get a share. An enemy counts only if it is not excluded, has
    /// a collider, is alive, is not invulnerable, and its left edge has reached enemyStartPos.x −
    /// 1.
    /// </summary>
    int GetAvailableEnemiesCount(List<Npc> excludeNpc) {
        int enemyCount = 0;

        for (int i = 0; i < GameManager.npcActive.Count; i++) {
            if (GameManager.npcActive[i] == null || excludeNpc.Contains(GameManager.npcActive[i])) {
                continue;
            }

            if (GameManager.npcActive[i].objectKind != ObjectKinds.enemy) {
                continue;
            }

            if (GameManager.npcActive[i].character == null || GameManager.npcActive[i].character.thisCollider == null) {
                continue;
            }

            if (GameManager.npcActive[i].stats.hp <= 0 || GameManager.npcActive[i].invulnerable) {
                continue;
            }

            if (GameManager.npcActive[i].character.thisCollider.bounds.min.x <= Settings.enemyStartPos.x - 1f) {
                enemyCount++;
            }
        }

        return enemyCount;
    }

    /// <summary>
    /// Unlike the black hole and the knights, every target in range takes the full attackData.
    /// </summary>
    void DoAEDamage(float range) {
        List<KeyValuePair<Npc, float>> targetList = GetAETargets(range);

        foreach (KeyValuePair<Npc, float> target in targetList) {
            target.Key.TakeDamage(stats.attackData);
        }
    }

    /// <summary>
    /// Collects living, targetable enemies within range, together with their distance, and returns
    /// them sorted nearest first. The black hole and the knights depend on that order.
    /// </summary>
    List<KeyValuePair<Npc, float>> GetAETargets(float range) {
        Dictionary<Npc, float> targets = new Dictionary<Npc, float>();

        for (int i = 0; i < GameManager.npcActive.Count; i++) {
            if (GameManager.npcActive[i].objectKind == ObjectKinds.enemy) {
                float distance = 0f;

                if (GameManager.npcActive[i].targetable && GameManager.npcActive[i].stats.hp > 0f && InAERange(GameManager.npcActive[i], range, out distance)) {
                    targets.Add(GameManager.npcActive[i], distance);
                }
            }
        }

        List<KeyValuePair<Npc, float>> result = targets.ToList();
        result.Sort(delegate (KeyValuePair<Npc, float> pair1, KeyValuePair<Npc, float> pair2) {
            return pair1.Value.CompareTo(pair2.Value);
        });

        return result;
    }

    /// <summary>
    /// Enemies whose left edge is still past enemyStartPos.x − 1 are treated as out of reach.
    /// </summary>
    bool InAERange(Npc targetController, float range, out float distance) {
        distance = 0f;

        if (targetController != null && targetController.character == null || targetController.character.thisCollider == null) {
            return false;
        }

        if (targetController.character.thisCollider.bounds.min.x > Settings.enemyStartPos.x - 1f) {
            return false;
        }

        // Only horizontal distance counts: the gap from the skill's x to the nearer collider edge.
        // For example, a skill at x 0 and a collider spanning 2 to 3 gives 2, which is in range
        // only when range is greater than 2.
        distance = Mathf.Min(Mathf.Abs(targetController.character.thisCollider.bounds.min.x - thisTransform.position.x), Mathf.Abs(targetController.character.thisCollider.bounds.max.x - thisTransform.position.x));

        return distance < range;
    }

    void PlayParticles() {
        if (thisParticles == null) {
            return;
        }

        foreach (ParticleSystem ps in thisParticles) {
            // Systems already playing are left alone, so they do not restart.
            if (!ps.isPlaying) {
                ps.Play();
            }
        }
    }

    void StopParticles() {
        if (thisParticles == null) {
            return;
        }

        foreach (ParticleSystem ps in thisParticles) {
            ps.Stop();
        }
    }

    /// <summary>
    /// Stops particles, moves the object to the hidden layer and returns it to the pool under the
    /// skill kind and its type index.
    /// </summary>
    public void Remove() {
        StopParticles();
        Helper.SetLayer(thisTransform, (int)Layers.hidden);
        ObjectPool.RemoveObject(ObjectKinds.skill, (int)objectType, thisTransform);
    }
}
