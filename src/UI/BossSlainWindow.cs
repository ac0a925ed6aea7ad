/*
 * Shows the victory window after a boss is defeated. It turns on the banner and glow and reports
 * which world was unlocked, or that a new update is coming once no worlds are left. It also puts
 * in the sprite for the slain boss type, opens the window and plays the unlock sound half a second
 * later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class BossSlainWindow : Window {
        [Serializable]
        public class BossGraphic {
            public EnemyTypes type;
            public Sprite sprite;
        }

        public static BossSlainWindow instance {
            get; private set;
        }

        public Image glow;
        public Image victoryBanner;
        public Text worldUnlockedText;
        public Image bossDisplay;
        public CanvasGroup canvas;
        public List<BossGraphic> bossSprites = new List<BossGraphic>();

        /// <summary>
        /// Only the first instance is stored. A later copy stays alive but is not reachable through
        /// instance.
        /// </summary>
        void Awake() {
            if (instance == null) {
                instance = this;
            }
        }

        void Start() {
            InitWindow();
            
            // The banner starts hidden and is turned on only by Show.
            if (victoryBanner != null) victoryBanner.enabled = false;
        }

        public void Show(int lv, EnemyTypes bossType) {
            if (victoryBanner != null) victoryBanner.enabled = true;
            if (glow != null) glow.enabled = true;            

            // The text names the world after the map level of lv. For example, if GetMapLevel
            // returns 1, world 2 is reported. Past Settings.worldsAmount, the "new update" text is
            // shown instead.
            int currentWorld = Helper.GetMapLevel(lv) + 1;

            if (worldUnlockedText != null) {
                if (currentWorld > Settings.worldsAmount) {
                    worldUnlockedText.text = TextManager.GetText(TextTypes.newUpdateComes);
                }
                else {
                    worldUnlockedText.text = TextManager.GetText(TextTypes.world) + " " + currentWorld + " " + TextManager.GetText(TextTypes.unlocked) + "!";
                }
            }

            if (bossDisplay != null) {
                Sprite sprite = null;

                // The loop does not stop at a match, so the last entry for a boss type wins. With
                // no match, the image keeps its previous sprite.
                foreach (BossGraphic bossGraphic in bossSprites) {
                    if (bossGraphic.type == bossType) {
                        sprite = bossGraphic.sprite;
                    }
                }

                if (sprite != null) {
                    bossDisplay.sprite = sprite;
                }
            }

            OpenWindow();
            AudioManager.PlayCollectionDelayed((int)AudioTypes.generalUnlock, 0.5f);
        }
    }
}
