/*
 * Drives a skill button during a level. Init takes the refresh time from the skill data for this
 * type at its level and, unless disabled, starts CheckLock, which re-evaluates the lock every 0.1
 * seconds until the game finishes. A press, allowed only with input enabled, the button unlocked
 * and not refreshing, triggers the matching Player skill and then starts the refresh.
 */
using System.Collections;
using UnityEngine;

namespace UI {
  public class SkillButton : GameButton {
    public static SkillButton instance { get; private set; }
    protected override bool pressAllowed { get { return InputManager.clickAllowed && !this.locked && !this.isRefreshing; } }

    // Init: Type existence is already controlled by object pool
		public override void Init (ObjectKinds kind, int type, bool disabled = false) {
			InitDefault (kind, type, disabled);

			// Unit data
			GameData.SkillData skillData = GameData.GetSkillData (type, DataManager.GetLevel (kind, type));
			refreshTime = skillData.refresh;

			// Unit specifically
      if (!disabled) StartCoroutine (CheckLock ());
    }

    // Check if skill can be used right now
    public IEnumerator CheckLock () {
      while (GameManager.gameState != GameStates.finished) {
        // Lock?
        switch (this.objectType) {
          // Black hole
          case (int) SkillTypes.blackHole:
            // Black hole is locked while PlayerPosLock reports true for the configured limits or
            // while the player is executing a skill.
            this.Lock (this.PlayerPosLock (Settings.blackHolePosLimit.x, Settings.blackHolePosLimit.y) || Player.ExecutingSkill ());
          break;
          // Force of Wrath/Spread fire
          case (int) SkillTypes.forceOfWrath:
          case (int) SkillTypes.spreadFire:
            this.Lock (Player.ExecutingSkill ());
          break;
          default:
            // Any other skill type is unlocked on every pass.
            this.Lock (false);
          break;
        }
        yield return new WaitForSeconds (0.1f);
      }
    }

    protected override void ButtonAction () {
      // Player.instance is checked since a press can arrive with no player present.
      if (this.pressAllowed && Player.instance != null) {
        switch (this.objectType) {
          case (int) SkillTypes.spreadFire:
            Player.instance.SpreadFire ();
          break;
          case (int) SkillTypes.forceOfWrath:
            Player.instance.ForceOfWrath ();
          break;
          case (int) SkillTypes.meteorStrike:
            Player.instance.MeteorStrike ();
          break;
          case (int) SkillTypes.feelThePower:
            Player.instance.FeelThePower (1.25f);
          break;
          case (int) SkillTypes.blackHole:
            Player.instance.BlackHole ();
          break;
          case (int) SkillTypes.callOfTheKnights:
            Player.instance.CallOfTheKnights ();
          break;
          case (int) SkillTypes.invulnerable:
            Player.instance.Invulnerable ();
          break;
        }
        this.Refresh ();
      }
    }
  }
}
