/*
 * Copies live game values into plain public fields every frame so other code can read them from
 * one persistent object. Awake keeps only the first instance across scene loads and destroys any
 * later copy. Update always copies the camera borders, but copies the game state and player values
 * only while their instances exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameInfo : MonoBehaviour {

    //Instance
    public static GameInfo instance { get; private set; }
    public GameStates gameState;
    public float cameraLeftBorder;
    public float cameraRightBorder;
    public float playerDirection;
    public float playerXSpeed;
    public Vector2 playerPosition = new Vector2();

    public List<string> errorObjects = new List<string>();






    void Awake(){
        //Make Instance
        if(instance == null){
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else{
            Destroy(gameObject);
        }
    }

    void Update(){
        if (GameManager.instance != null){
            gameState = GameManager.gameState;
        }
        cameraLeftBorder = MainCamera.leftBorder;
        cameraRightBorder = MainCamera.rightBorder;
        if (Player.instance != null){ 
            playerXSpeed = Player.instance.xSpeed;
            playerPosition = Player.instance.thisTransform.position;
            playerDirection = Player.instance.moveDirection.x;
        }
        
    }
}
