/*
 * Polls touch, mouse and keyboard once per frame in one coroutine and turns them into player
 * steering while the game is running. Static flags shared with other code gate it: clickAllowed
 * turns all polling on or off, playerRightAllowed and playerLeftAllowed permit each direction, and
 * newTouch is raised on any fresh press. Pointer input steers toward the side of the screen the
 * press is on relative to the player, and keys steer directly. Each steer stores the time in
 * touchIdle, and a player left idle long enough is turned to face right. When Settings.allowCheats
 * is set, number and sign keys also trigger CheatManager actions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class InputManager : MonoBehaviour
    {
        public static InputManager instance { get; private set; }

        private Camera touchCamera { get; set; }
        private EventSystem currentEventSystem { get; set; }

        public static bool playerRightAllowed = false;
        public static bool playerLeftAllowed = false;
        public static bool clickAllowed = false;
        public static bool newTouch = false;

        private float touchIdle { get; set; }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void Start()
        {
            this.touchCamera = UICamera.thisCamera;
            StartCoroutine(DetectInput());
        }

        /// <summary>
        /// Caches the EventSystem once, waits 0.1 seconds, then loops once per frame with no exit,
        /// so it runs until the coroutine is stopped or the object is destroyed.
        /// </summary>
        public System.Collections.IEnumerator DetectInput()
        {
            currentEventSystem = EventSystem.current;

            yield return new WaitForSeconds(0.1f);

            // listen for clicks or key presses
            while (true)
            {
                // Speed is set to 0 at the start of every running frame, before this frame's input
                // can call MoveRight or MoveLeft.
                if (GameManager.gameState == GameStates.running)
                {
                    Player.SetSpeed(0);
                }

                if (clickAllowed == true)
                {
                    // check touches
                    if (Input.touchCount > 0)
                    {
                        DetectTouch();
                    }

                    // check mouse and keys
                    DetectMouse();
                    DetectKeyboard();

                    // check if player is idle
                    CheckPlayerIdle();
                }

                yield return null;
            }
        }

        /// <summary>
        /// Only the first touch that has not ended or been cancelled steers, so a second finger
        /// cannot push the other way in the same frame; its fingerId lets the UI check test that
        /// exact touch.
        /// </summary>
        private void DetectTouch()
        {
            bool pressAllowed = false;

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                if (touch.phase == TouchPhase.Began)
                {
                    newTouch = true;
                }

                if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        newTouch = true;
                    }

                    if (!pressAllowed)
                    {
                        MovePlayerControl(touch.position.x, touch.fingerId);
                        pressAllowed = true;
                    }
                }
            }
        }

        private void DetectMouse()
        {
            // mouse clicks
            if (Input.GetMouseButtonDown(0))
            {
                newTouch = true;
            }

            // Holding the left button steers every frame; the default pointer id of -1 makes the
            // UI check test the mouse.
            if (Input.GetMouseButton(0))
            {
                MovePlayerControl(Input.mousePosition.x);
            }
        }

        private void DetectKeyboard()
        {
            if (Input.anyKey)
            {
                if (Input.anyKeyDown)
                {
                    newTouch = true;
                }

                bool movedRight = false;

                // Right wins when both directions are held, because left is tried only if no right
                // move happened this frame.
                if (playerRightAllowed == true)
                {
                    if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
                    {
                        Player.MoveRight();
                        touchIdle = Time.time;
                        movedRight = true;
                    }
                }

                if (!movedRight && playerLeftAllowed == true)
                {
                    if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
                    {
                        Player.MoveLeft();
                        touchIdle = Time.time;
                    }
                }
                
                // The else-if chain runs at most one cheat per frame, and GetKeyDown fires once
                // per press, so holding a key does not repeat it.
                if (Settings.allowCheats)
                {
                    if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.Equals))
                    {
                        CheatManager.UnlockWorld();
                    }
                    else if (Input.GetKeyDown(KeyCode.Minus))
                    {
                        CheatManager.ResetWorld();
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        CheatManager.FullVictory();
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        CheatManager.GiveDiamonds();
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha4))
                    {
                        CheatManager.RemoveDiamonds();
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha5))
                    {
                        CheatManager.GiveStar();
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha6))
                    {
                        CheatManager.UnlockFullVersion();
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha7))
                    {
                        CheatManager.ResetGame();
                    }
                }
            }
        }

        /// <summary>
        /// Uses a 10 pixel dead zone around the player's screen x. With the player at 495, input at
        /// 500 moves nothing, input at 520 moves right (510 &gt; 495) and input at 480 moves left
        /// (490 &lt; 495). touchIdle is refreshed whenever the outer checks pass, even inside the
        /// dead zone, so a press held near the player still counts as activity.
        /// </summary>
        private void MovePlayerControl(float inputPosX, int pointerId = -1)
        {
            if (GameManager.gameState == GameStates.running && !currentEventSystem.IsPointerOverGameObject(pointerId) && Player.PlayerIsMovable())
            {
                touchIdle = Time.time;

                Vector3 playerPos = MainCamera.thisCamera.WorldToScreenPoint(Player.GetPos());

                if (inputPosX - 10f > playerPos.x)
                {
                    if (playerRightAllowed == true)
                    {
                        Player.MoveRight();
                    }
                }
                else if (inputPosX + 10f < playerPos.x)
                {
                    if (playerLeftAllowed == true)
                    {
                        Player.MoveLeft();
                    }
                }
            }
        }

        /// <summary>
        /// Turns the player to face right once more than Settings.playerIdleTurnTime seconds have
        /// passed since the last steer; touchIdle starts at 0, so this can fire early in play
        /// before any input.
        /// </summary>
        private void CheckPlayerIdle()
        {
            if (GameManager.gameState == GameStates.running && Player.PlayerIsMovable() && Player.GetDirection() != Vector2.right && playerRightAllowed == true && Time.time - touchIdle > Settings.playerIdleTurnTime)
            {
                Player.ChangeDirection(Vector2.right);
            }
        }
    }
}
