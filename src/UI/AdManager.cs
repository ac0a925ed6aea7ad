/*
 * Keeps a single ads object alive across scenes and sets up Unity Ads with the Android game ID.
 * Test mode is on only in editor debug runs. ShowAd plays an ad only when the placement is ready
 * and freezes game time while the ad shows. A finished ad grants the shop reward through
 * AdCallbackHandler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace UI {
    public class AdManager : MonoBehaviour {
        internal static AdManager instance;
        
        private bool isDebugMode = false;
        private string gameID = Settings.gameIDAndroid;

        /// <summary>
        /// The first instance is kept across scene loads, and any later copy destroys its own
        /// GameObject.
        /// </summary>
        public void Awake() {
            if (instance == null) {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else {
                Destroy(gameObject);
            }
        }

        // Initialize the Ads listener and service:
        public void Start() {
            isDebugMode = Settings.isEditor && Settings.debug;
            Advertisement.Initialize(gameID, isDebugMode);
            Helper.Log(string.Format("Initializing Unity Ads for game ID {0} with test mode {1}...", gameID, isDebugMode ? "enabled" : "disabled"));
        }

        /// <summary>
        /// Does nothing when there is no instance or the placement is not ready. An empty zone is
        /// turned into null before the ready check.
        /// </summary>
        public static void ShowAd(string zone = "") {
            if (instance == null) {
                return;
            }

            if (string.Equals(zone, string.Empty)) {
                zone = null;
            }

            ShowOptions options = new ShowOptions {
                resultCallback = instance.AdCallbackHandler
            };

            if (Advertisement.IsReady(zone)) {
                Advertisement.Show(zone, options);
                instance.StartCoroutine(instance.WaitForAd());
            }
        }

        public static bool IsAdReady(string zone = "") {
            if (string.Equals(zone, string.Empty)) {
                zone = null;
            }

            if (Advertisement.IsReady(zone)) {
                return true;
            }

            return false;
        }

        // Implement a function for acting on ad outcomes.
        void AdCallbackHandler(ShowResult result) {
            switch (result) {
                case ShowResult.Finished:
                    ShopWindow.GiveAdReward();
                    Helper.Log("Ad Finished. Rewarding player...");
                    break;
                case ShowResult.Skipped:
                    Helper.Log("Ad Skipped.");
                    break;
                case ShowResult.Failed:
                    Helper.Log("Showing Ad Failed.");
                    break;
            }
        }

        /// <summary>
        /// Saves the current time scale and sets it to 0 while the ad plays. After one frame it
        /// polls isShowing each frame, then restores the saved value, not a fixed 1.
        /// </summary>
        IEnumerator WaitForAd() {
            float currentTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            yield return null;

            while (Advertisement.isShowing) {
                yield return null;
            }

            Time.timeScale = currentTimeScale;
        }
    }
}
