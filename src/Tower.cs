/*
 * Sets up a stationary Npc that acts as a tower. Init fills in the tower's identity, runs NpcInit,
 * tags its collider as building and prepares a child effect for invulnerability. The person on the
 * tower faces a target by flipping the sign of its x scale, and personDirection tracks which way
 * it currently faces. Invulnerable turns on the flag and the effect, then schedules
 * InvulnerableEnd by name to turn both off.
 */
using UnityEngine;

public class Tower : Npc {
    public enum Direction {
        left,
        right
    }

    public AfflictionEffect invulAffliction;
    public Direction defaultDirection = Direction.right;
    public Direction personDirection = Direction.right;

    /// <summary>
    /// The init guard keeps a pooled tower from being set up twice.
    /// </summary>
    public void Init(int type) {
        if (init) return;

        towerController = this;
        objectKind = ObjectKinds.tower;
        objectType = type;
        NpcInit();

        // Set tag
        if (character != null && character.thisCollider)
            character.thisCollider.tag = "building";

        // Invulnerable
        InvulnerablePrepare();

        InitComplete();
    }

    public void AddStart() {
        movable = false;
        NewActionState(ActionStates.idle);
    }

    /// <summary>
    /// The person turns left only when the target is more than 0.5 left of the collider centre. For
    /// example, with the centre at 10, a target at 9.6 keeps facing right and one at 9.4 turns
    /// left.
    /// </summary>
    public void CheckDirection(float targetPosX) {
        Direction dir = Direction.right;

        // change tower direction
        if (character.thisCollider.bounds.center.x - 0.5f > targetPosX) {
            dir = Direction.left;
        }
        
        if (dir != personDirection) {
            ChangeDirection(dir);
        }
    }

    void ChangeDirection(Direction dir) {
        switch (dir) {
            case Direction.left:
                // Taking Mathf.Abs first keeps the scale's size and only sets its sign, so
                // repeated calls never flip it back.
                character.towerPerson.localScale = new Vector3(-Mathf.Abs(character.towerPerson.localScale.x), character.towerPerson.localScale.y, character.towerPerson.localScale.z);
                break;
            case Direction.right:
                character.towerPerson.localScale = new Vector3(Mathf.Abs(character.towerPerson.localScale.x), character.towerPerson.localScale.y, character.towerPerson.localScale.z);
                break;
        }

        personDirection = dir;
    }

    public void DefaultDirection() {
        // Turns back to the default direction only when idle, not attacking and without a target.
        if (personDirection != defaultDirection && !attacking && targetNpc == null && actionState == ActionStates.idle) {
            ChangeDirection(defaultDirection);
        }
    }

    void InvulnerablePrepare() {
        // The effect is parented to the tower and placed at the bottom centre of its collider,
        // then driven by an AfflictionEffect added in code. If the resource cannot be created,
        // invulAffliction stays null and the later calls skip the effect.
        GameObject invulEffect = (GameObject)Helper.InstantiateFromResource(thisTransform.position, "AfflictionEffect/Invulnerable/Tower");

        if (invulEffect != null) {
            invulEffect.transform.SetParent(thisTransform);
            invulEffect.transform.position = new Vector2(character.thisCollider.bounds.center.x, character.thisCollider.bounds.min.y);
            invulAffliction = invulEffect.AddComponent<AfflictionEffect>();

            if (invulAffliction != null) {
                invulAffliction.Init((int)EffectTypes.invulnerable, false);
            }
        }
    }

    public void Invulnerable(float duration) {
        invulnerable = true;

        if (invulAffliction != null) {
            // Drawn one order above the character's highest sprite so it shows in front of the
            // tower.
            invulAffliction.Show(character.highestSpriteOrder + 1);
        }

        // Invoke finds InvulnerableEnd by its name string, so renaming that method would stop
        // invulnerability from ending.
        Invoke("InvulnerableEnd", duration);
    }

    void InvulnerableEnd() {
        invulnerable = false;

        if (invulAffliction != null) {
            invulAffliction.Stop();
        }
    }
}
