/*
 * Drives a button that spends energy to spawn a unit or build a tower. Init reads the energy cost
 * and refresh time for this type at its level and shows the cost; enabled tower buttons also start
 * lock checks over an x range from 0.2 past the player base to 3 before the enemy base.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	public class SpawnButton : GameButton {

    public static SpawnButton instance { get; private set; }

    public Text energyCostAmount;
    public Image energyCostBG;

    private int energyCost { get; set; }
    // Energy check
    private bool enoughEnergy { get { return (EnergyButton.GetAmount () >= this.energyCost); } }
    /// <summary>
    /// Presses also need enough energy: with 4 energy and a cost of 5 the button cannot be pressed.
    /// </summary>
    protected override bool pressAllowed { get { return InputManager.clickAllowed && !this.locked && !this.isRefreshing && this.enoughEnergy; } }

    private void Awake () {
      if (instance == null) instance = this;
    }

    // Init: Type existence is already controlled by object pool
		public override void Init (ObjectKinds kind, int type, bool disabled = false) {
			InitDefault (kind, type, disabled);

			// Unit data
			GameData.NpcData npcData = GameData.GetNpcData (kind, type, DataManager.GetLevel (kind, type));
			energyCost = npcData.energyCost;
			refreshTime = npcData.refresh;

      // Energy cost
      if (this.energyCostAmount != null) this.energyCostAmount.text = energyCost.ToString ();
      if (this.energyCostBG != null) this.energyCostBG.enabled = true;

    	if (!disabled && objectKind == ObjectKinds.tower) base.StartCoroutine (CheckLock (Settings.playerBasePos.x + 0.2f, Settings.enemyBasePos.x - 3));

			// Update status
			this.UpdateStatus ();
		}

		// We clicked the button - Spawn object
		protected override void ButtonAction () {
			if (this.pressAllowed) {
				// Energy is taken before the refresh starts and the object is spawned.
				EnergyButton.UpdateAmount (-energyCost, false);
				Refresh ();

				// SPAWN!
				if (objectKind == ObjectKinds.unit) {
          ObjectPool.SpawnUnit ((UnitTypes) objectType);
          AudioManager.PlayCollection ((int)AudioTypes.buyUnit, AudioKinds.general);  //Release the Knights!
        } else {
          ObjectPool.SpawnTower ((TowerTypes) objectType);
          AudioManager.PlayCollection ((int)AudioTypes.buildTower, AudioKinds.general);  //Tower under construction
        }
			}
		}
	}
}
