/*
 * A single persistent camera controller that sizes a horizontal play area from the screen aspect
 * and slides the camera along x. Start caches the transform, camera and audio listener into
 * statics, then SetAspect derives widthOffset, leftBorder and screenWidth from them. FollowTarget
 * runs a per-frame coroutine that refreshes the right border and then eases the camera toward the
 * target, clamped between the borders. MoveTo and MoveToSmooth are coroutines that share xVelocity
 * with the follow code. The static helpers return positions and screen edges, falling back to zero
 * when nothing is cached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainCamera : MonoBehaviour
{
    /// <summary>
    /// Set by the first camera to wake; every later copy destroys its own GameObject, so the
    /// statics always describe this one object.
    /// </summary>
    public static MainCamera instance { get; private set; }
    public static Transform thisTransform { get; private set; }  //カメラのTransform
    public static Camera thisCamera { get; private set; }  //カメラ本体
    public static LayerMask defaultCulling { get; private set; }
    public static AudioListener audioListener { get; private set; }

    /// <summary>
    /// The SmoothDamp velocity shared by the follow and move code. Each move coroutine resets it to
    /// 0, while following carries it from frame to frame.
    /// </summary>
    private float xVelocity = 0;

    private float smoothTime { get; set; }
    private float widthOffset { get; set; }
    private float followPosX { get; set; }
    private float screenWidth { get; set; }
    private float rightBorderTemp { get; set; }
    private float cameraRightBorder { get; set; }
    private float fovPoslimit { get; set; }
    public bool moveFinished { get; private set; }


    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            QualitySettings.realtimeReflectionProbes = false;
            Application.targetFrameRate = 60;  //ターゲットフレームレートを60fpsに

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            //既にインスタンスがあるときは削除
            Destroy(this.gameObject);
        }
    }
    
    void Start()
    {
        smoothTime = 0.08f;

        if (thisTransform == null)
        {
            thisTransform = this.transform;
        }

        if (thisCamera == null)
        {
            thisCamera = thisTransform.GetComponent<Camera>();
        }
        if (audioListener == null)
        {
            audioListener = thisTransform.GetComponentInChildren<AudioListener>();
        }

        // Stores the culling mask the camera starts with.
        defaultCulling = thisCamera.cullingMask;
        thisCamera.transparencySortMode = TransparencySortMode.Orthographic;

        // SetAspect reads thisCamera and thisTransform, so it must run after they are cached.
        SetAspect();
    }

    //アスペクト比の変更があった場合のみ呼ぶ
    void SetAspect()
    {
        // When the screen is narrower than the default aspect, the field of view is widened by the
        // aspect ratio times 0.97, capped at 1.07.
        if (thisCamera.aspect < Settings.defaultAspectRatio)
        {
            thisCamera.fieldOfView = Mathf.Min(thisCamera.fieldOfView * Settings.defaultAspectRatio / thisCamera.aspect * 0.97f, 1.07f);
        }

        // The aspect is floored at 1.42. If the default were 1.78 and the aspect 1.5, this gives
        // (1.78 - 1.5) * 5 = 1.4, moving leftBorder 1.4 units left. Wider screens make it
        // negative.
        widthOffset = (Settings.defaultAspectRatio - Mathf.Max(thisCamera.aspect, 1.42f)) * 5;  //5 * (max - aspect)
        leftBorder = Settings.defaultCameraPos.x - widthOffset;
        // This also discards any earlier x, so calling it mid-game snaps the camera back to x 0.
        thisTransform.position = new Vector3(0, Settings.defaultCameraPos.y, Settings.defaultCameraPos.z);
                
        // x of the top-right corner at depth 570. The camera is at x 0 at this point, so this x is
        // half the visible width, and twice it is the width.
        screenWidth = thisCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 570f)).x * 2f;
    }

    //スタート位置に移動
    public static void MoveToStartPos()
    {
        if (thisTransform == null)
        {
            return;
        }

        // Depends on leftBorder, which is 0 until SetAspect has run.
        thisTransform.position = new Vector3(leftBorder, Settings.defaultCameraPos.y, Settings.defaultCameraPos.z);
    }

    public static Vector3 GetPos()
    {
        if (thisTransform != null)
        {
            return thisTransform.position;
        }

        return new Vector3();
    }

    public static Vector3 GetAudioPos()
    {
        if (audioListener != null)
        {
            // z is dropped so that audio positions lie in the x-y plane.
            return new Vector3(audioListener.transform.position.x, audioListener.transform.position.y, 0);
        }

        return new Vector3();
    }

    IEnumerator MoveToSmooth(float targetPosX)
    {
        // Example: a distance of 100 gives time 7. The goal then overshoots the target by 7 * 1.7
        // = 11.9, so SmoothDamp, which slows near its goal, still crosses targetPosX and the loop
        // ends a little past it.
        float time = Mathf.Clamp(Mathf.Abs((targetPosX - thisTransform.position.x) * 0.07f), 1, 20);
        xVelocity = 0;

        if (thisTransform.position.x < targetPosX)
        {
            while (thisTransform.position.x < targetPosX)
            {
                thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x,
                                                     targetPosX + (time * 1.7f), ref xVelocity, time), thisTransform.position.y,
                                                     thisTransform.position.z);
              
                yield return null;
            }
        }
        else
        {
            while (thisTransform.position.x > targetPosX)
            {
                thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x,
                                                     targetPosX - (time * 1.7f), ref xVelocity, time), thisTransform.position.y,
                                                     thisTransform.position.z);
            
                yield return null;
            }
        }
    }

    public static void MoveToInstant(float targetPosX)
    {
        if (thisTransform == null)
        {
            return;
        }
        
        thisTransform.position = new Vector3(targetPosX, thisTransform.position.y, thisTransform.position.z);
    }

    /// <summary>
    /// While true, the follow loop keeps refreshing borders but leaves the camera where it is.
    /// </summary>
    private bool cameraMove { get; set; } = false;

    IEnumerator MoveTo(float targetPosX)
    {
        float xDistance = Mathf.Abs(targetPosX - thisTransform.position.x);

        // Example: a distance of 50 gives time 2 and an aim 3.5 past the target, with speed capped
        // at 20. The loop only moves right, so a target at or left of the camera sets moveFinished
        // straight away.
        float time = Mathf.Clamp(xDistance * 0.04f, 1, 4);
        float aimPosX = targetPosX + (xDistance * 0.07f);
        moveFinished = false;
        xVelocity = 0;
        
        // moveFinished is checked every frame, so setting it to true stops the slide early.
        while (moveFinished == false && thisTransform.position.x < targetPosX)
        {
            thisTransform.position = new Vector3(Mathf.SmoothDamp(thisTransform.position.x,
                                                 aimPosX, ref xVelocity, time, 20), thisTransform.position.y,
                                                 thisTransform.position.z);
            
            yield return null;
        }

        moveFinished = true;
    }

    //-----Follow-----

    public static Transform target { get; private set; }

    public static void FollowTarget(Transform trans)
    {
        if (instance == null)
        {
            return;
        }

        target = trans;
        // Earlier follow coroutines are not stopped here, so repeated calls run several loops that
        // share xVelocity.
        instance.StartCoroutine(instance.FollowTarget());
    }

    IEnumerator FollowTarget()
    {
        // A null transform falls back to the player.
        if (target == null && Player.instance != null && Player.instance.thisTransform != null)
        {
            target = Player.instance.thisTransform;
        }

        while (GameManager.gameState != GameStates.finished &&          //ゲーム終了時以外
               target != null)                          //プレイヤーが生存している間
        {
            // The border is refreshed before the position so that this frame's clamp uses it.
            SetRightBorder();

            if (cameraMove == false)
            {
                UpdateFollowPosX();

                thisTransform.position = new Vector3(followPosX, thisTransform.position.y, thisTransform.position.z);
            }

            yield return null;  //1フレーム停止
        }
    }

    float UpdateFollowPosX()
    {
        // Aims 3 units right of the target, less half of widthOffset. If both bounds are broken,
        // the left check wins.
        followPosX = Mathf.SmoothDamp(thisTransform.position.x, target.position.x + 3 - (widthOffset * 0.5f), ref xVelocity, smoothTime);

        if (followPosX < leftBorder + (fovPoslimit)) //左の端
        {
            followPosX = leftBorder + (fovPoslimit);
        }
        else if (followPosX > cameraRightBorder - (fovPoslimit)) //右の端
        {
            followPosX = cameraRightBorder - (fovPoslimit);
        }

        return followPosX;
    }

    void SetRightBorder()
    {
        // Example: enemy base x 100 with widthOffset 1.4 gives 95.9. Once the camera is already
        // past that, the border is pinned to its current x, so it can hold its place but go no
        // further right.
        rightBorderTemp = Settings.enemyBasePos.x - 5.5f + widthOffset;

        if (thisTransform.position.x > rightBorderTemp)
        {
            cameraRightBorder = thisTransform.position.x;
            // rightBorder is the world x of the visible right edge, which is the camera border
            // plus half the screen width.
            rightBorder = thisTransform.position.x + (screenWidth * 0.5f);
        }
        else
        {
            cameraRightBorder = rightBorderTemp;
            rightBorder = rightBorderTemp + (screenWidth * 0.5f);
        }
    }

    //-----Border-----

    public static float rightBorder { get; private set; }
    /// <summary>
    /// Written only by SetAspect. rightBorder is written only while following.
    /// </summary>
    public static float leftBorder { get; private set; }

    public static float LeftSidePos()
    {
        if (instance == null || thisTransform == null)
        {
            return 0;
        }

        // Visible left edge at the depth-570 plane used to measure screenWidth.
        return (thisTransform.position.x - (instance.screenWidth * 0.5f));
    }

    public static float RightSidePos()
    {
        if (instance == null || thisTransform == null)
        {
            return 0;
        }

        return (thisTransform.position.x + (instance.screenWidth * 0.5f));
    }
}
