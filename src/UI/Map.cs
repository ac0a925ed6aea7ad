/*
 * Builds the level map. From the highest level won it counts how many worlds are open, then
 * instantiates one button per level up to the end of the last open world at hard-coded positions.
 * It scrolls the content to the next level to play and places a fade at the background after the
 * open ones. Start fills in missing references from the hierarchy before these steps, which read
 * the shared static progress fields in this order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	public class Map : MonoBehaviour
	{
		public Transform thisTransform;
		public Transform scrollContent;
		public Transform levelButtons;
		public Transform fade;
		public MapLevelButton levelButtonPrefab;
		public static readonly int levelAmount = 80;
		/// <summary>
		/// Set in Start from saved progress and floored at 0; SetWorldsUnlocked and SetLevelButtons
		/// read it, so they must run after it is set.
		/// </summary>
		public static int highestVictoryLevelPlayed = 0;
		public static int worldsUnlocked;
		public static readonly List<int> midLevels = new List<int>(){5, 15, 25, 35, 45, 55, 65, 75, 85};
		public static readonly List<int> endLevels = new List<int>(){10, 20, 30, 40, 50, 60, 70, 80};
		public Transform mapBackgroundsContainer;
		RectTransform[] mapBackgrounds;
		public Dictionary<int, MapLevelButton> levelButtonsDict = new Dictionary<int, MapLevelButton>();
		/// <summary>
		/// Local button positions, one per level in order, where index 0 is level 1 and groups of
		/// ten follow the worlds. SetLevelButtons skips any level beyond the table's length.
		/// </summary>
		static readonly Vector2[] levelPos = new Vector2[]{
			new Vector2(-8.34f, 0.46f),
			new Vector2(-7.53f, -0.96f),
			new Vector2(-6.45f, -2.04f),
			new Vector2(-4.57f, -1.46f),
			new Vector2(-3.38f, -0.08f),
			new Vector2(-1.3f, 0.27f),
			new Vector2(0.57f, 0.74f),
			new Vector2(2.15f, 1.77f),
			new Vector2(3.82f, 1.55f),
			new Vector2(4.81f, 0.25f),

			new Vector2(13.77f, -1.04f),
			new Vector2(15.18f, -2.05f),
			new Vector2(17.24f, -2.29f),
			new Vector2(18.05f, -0.55f),
			new Vector2(17.57f, 1.42f),
			new Vector2(20.09f, 1.83f),
			new Vector2(21.67f, 0.95f),
			new Vector2(23.28f, 0.11f),
			new Vector2(25.17f, -0.28f),
			new Vector2(26.95f, -0.43f),

			new Vector2(32.19f, -1.1f),
			new Vector2(34.17f, -0.3f),
			new Vector2(36.45f, 0.65f),
			new Vector2(38.01f, -0.49f),
			new Vector2(40.17f, -1.29f),
			new Vector2(42.1f, -0.65f),
			new Vector2(43.03f, 1.4f),
			new Vector2(44.74f, 2.03f),
			new Vector2(46.9f, 1.34f),
			new Vector2(49.06f, 0.78f),

			new Vector2(55.38f, -0.49f),
			new Vector2(56.96f, -0.76f),
			new Vector2(58.5f, -0.06f),
			new Vector2(59.77f, 1.04f),
			new Vector2(61.38f, 1.67f),
			new Vector2(62.81f, 0.89f),
			new Vector2(64.49f, 0.41f),
			new Vector2(66.43f, 0.76f),
			new Vector2(67.6f, -0.66f),
			new Vector2(69.12f, -1.06f),

			new Vector2(74.88f, -0.8f),
			new Vector2(76.54f, -1.15f),
			new Vector2(78.2f, -0.16f),
			new Vector2(80.42f, 1.32f),
			new Vector2(82.04f, 1.65f),
			new Vector2(83.58f, 0.95f),
			new Vector2(84.72f, -0.17f),
			new Vector2(85.77f, -1.17f),
			new Vector2(87.77f, -1.41f),
			new Vector2(89.22f, -0.74f),

			new Vector2(94.57f, -1.28f),
			new Vector2(96.64f, -1.52f),
			new Vector2(98.46f, -0.22f),
			new Vector2(100.27f, 0.59f),
			new Vector2(102.29f, 0.07f),
			new Vector2(104.33f, -0.54f),
			new Vector2(106.33f, -0.22f),
			new Vector2(107.95f, -1.41f),
			new Vector2(109.89f, -1.95f),
			new Vector2(111.55f, -0.93f),

			new Vector2(115.53f, 1.25f),
			new Vector2(117.77f, 1.5f),
			new Vector2(119.88f, 2.42f),
			new Vector2(121.77f, 1.65f),
			new Vector2(124f, 1.08f),
			new Vector2(126.11f, 0.66f),
			new Vector2(125.91f, -1.6f),
			new Vector2(129.16f, -1.26f),
			new Vector2(131.24f, 0.26f),
			new Vector2(133.36f, 0.74f),

			new Vector2(138.09f, -0.65f),
			new Vector2(139.74f, 0.29f),
			new Vector2(141.63f, 0.95f),
			new Vector2(143.84f, 0.61f),
			new Vector2(145.22f, -1.4f),
			new Vector2(146.81f, -2.3f),
			new Vector2(148.77f, -2.57f),
			new Vector2(150.17f, -0.9f),
			new Vector2(151.59f, 0.15f),
			new Vector2(153.99f, 0.37f)
		};

		public static Map instance{get;private set;}

		void Awake()
		{
			if(instance == null)
			{
				instance = this;
			}
		}
	
		void Start(){
			if(thisTransform == null){
				thisTransform = transform;
			}
			if(levelButtons == null){
				levelButtons = thisTransform.parent.Find("levelButtons");
			}
			if(fade == null){
				fade = thisTransform.Find("Fade");
			}
			if(mapBackgroundsContainer == null){
				mapBackgroundsContainer = thisTransform.Find("Backgrounds");
			}
			if(mapBackgroundsContainer != null){
				// GetComponentsInChildren includes the container's own RectTransform when it has
				// one, plus nested descendants in depth-first order, and indices into
				// mapBackgrounds follow that order.
				mapBackgrounds = mapBackgroundsContainer.GetComponentsInChildren<RectTransform>();
			}
			if(scrollContent == null){
				scrollContent = thisTransform.parent;
			}
			highestVictoryLevelPlayed = Mathf.Max(DataManager.GetHighestVictoryLevelPlayed(), 0);
			SetWorldsUnlocked();
			SetLevelButtons();
			SetFadePosition();
		}

		void SetWorldsUnlocked(){
			int worldsPassed = 0;
			foreach(int level in endLevels){
				if(highestVictoryLevelPlayed >= level){
					worldsPassed++;
				}
			}
			// Counts the end levels already reached and clamps to the last index of endLevels.
			// Example: a highest win of 25 passes 10 and 20, giving 2; a highest win of 80 gives
			// 8, which is clamped to 7.
			worldsUnlocked = Mathf.Clamp(worldsPassed, 0, endLevels.Count - 1);
		}
		void SetLevelButtons(){
			if(levelButtons == null || levelButtonPrefab == null){
				return;
			}
			// The bound is the end level of the current world, so worldsUnlocked 2 creates levels
			// 1 through 30, and no wins creates levels 1 through 10.
			for(int i = 0; i < endLevels[worldsUnlocked]; i++){
				if(levelPos.Length > i){
					MapLevelButton button;
					if((button = Instantiate(levelButtonPrefab, levelPos[i], Quaternion.identity)) != null){
						button.transform.SetParent(levelButtons);
						button.transform.localScale = new Vector3(1f, 1f, 1f);
						button.transform.localPosition = levelPos[i];
						button.Init(i + 1);
						levelButtonsDict.Add(i + 1, button);
						// The loop index is zero-based while highestVictoryLevelPlayed is a level
						// number, so this matches the level after the highest won. Example: with 7
						// the highest won, level 8 is matched.
						if(i == highestVictoryLevelPlayed){
							SetMapContentPos(button.transform);
						}
					}
				}
			}
		}

		void SetFadePosition(){
			if(mapBackgrounds == null){
				return;
			}
			int worldGateIndex = worldsUnlocked + 1;
			// The left edge of the selected background is its centre x minus half its width, then
			// shifted right by 8.8. When the array has no such entry, the fade is hidden instead.
			if(mapBackgrounds.Length > worldGateIndex){
				float leftSide = (mapBackgrounds[worldGateIndex].localPosition.x - mapBackgrounds[worldGateIndex].rect.size.x * 0.5f) + 8.8f;
				fade.localPosition = new Vector3(leftSide, fade.localPosition.y, fade.localPosition.z);
			}else{
				fade.gameObject.SetActive(false);
			}
		}

		void SetMapContentPos(Transform levelButton){
			if(scrollContent == null){
				return;
			}
			Vector2 pos = UICamera.thisCamera.WorldToViewportPoint(levelButton.position);
			// Measures how far past 0.55 of the viewport width the button lies, converts the
			// negated offset back to world space and moves the content there, clamped between
			// -9400 and 0 on x. Example: a button at viewport x 1.55 gives -1.0 as the viewport
			// input.
			float val = pos.x - 0.55f;
			Vector2 worldOffset = UICamera.thisCamera.ViewportToWorldPoint(new Vector2(-val, 0));
			scrollContent.position = new Vector2(Mathf.Clamp(worldOffset.x, -9400f, 0f), scrollContent.position.y);
		}
		/// <summary>
		/// Editor-only helper that prints the local positions of the children under "Level",
		/// rounded to two decimals, in the same text form as the levelPos entries.
		/// </summary>
		void LogLevelPos(){
			if(!Settings.isEditor){
				return;
			}
			Transform levels;
			if((levels =  thisTransform.Find("Level")) != null){
				string logText = string.Empty;
				foreach(Transform level in levels){
					logText += "new Vector2(" + ((Mathf.Round(level.localPosition.x * 100f)) / 100) + "f, " + ((Mathf.Round(level.localPosition.y * 100f)) / 100) + "f),\n";
				}
				Helper.Log(logText);
			}
		}
	}
}
