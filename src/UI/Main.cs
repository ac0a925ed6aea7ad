/*
 * Scales the canvas on start and wires the optional settings button so a click opens the settings
 * window when one exists.
 */
using Prime31;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UI {
	public class Main : MonoBehaviour
	{
		public Canvas canvas;
		public CanvasScaler canvasScaler;
		public Button settingsButton;
		public static Main instance{get;private set;}

		void Awake()
		{
			// Only the first instance to wake becomes the static instance, and later copies leave
			// it unchanged.
			if(instance == null)
			{
				instance = this;
			}
		}
	
		void Start(){
			Helper.ScaleCanvas(canvas, canvasScaler);
			if(settingsButton != null){
				settingsButton.onClick.AddListener(SettingsWindowOpen);
			}
		}
		void SettingsWindowOpen(){
			if(SettingsWindow.instance != null){
				SettingsWindow.instance.OpenWindow();
			}
		}
	}
}
