/*
 * Holds a scene's background, base transforms and player base gate animator, reachable through a
 * static instance; Start logs each reference left unassigned.
 */
using UnityEngine;

public class LevelBackground : MonoBehaviour {
    // Reference for the background script to access main transforms
    public Transform thisTransform;
    public Transform playerBase;
    public Transform enemyBase;

    public Animator playerBaseGate;

    public static LevelBackground instance {
        get;
        private set;
    }

    /// <summary>
    /// Only the first instance is kept; later copies stay alive but are not reachable through
    /// instance.
    /// </summary>
    void Awake () {
        if (instance == null) {
            instance = this;
        }
    }

    void Start () {
        if (thisTransform == null) {
            Helper.Log ("Missing background Prefab");
        }

        if (playerBase == null) {
            Helper.Log ("Missing playerBase Prefab");
        }
        if (enemyBase == null) {
            Helper.Log ("Missing enemyBase Prefab");
        } 
        if (playerBaseGate == null) {
            Helper.Log ("Missing playerBaseGate Animator");
        }
    }
}
