/*
 * Runs one window that is the settings screen in menus and the pause screen inside a level,
 * choosing its labels by Loader.gameScene. Start sets the labels and listeners once. Each open
 * copies the saved music, sfx and language flags into the toggles, and in a level also schedules
 * the pause, while WindowToggle with false resumes play. Toggle changes update their icons at once
 * but reach DataManager.saveData only through SaveSettings, which Cancel skips.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
  public class SettingsWindow : Window {
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static SettingsWindow instance { get; private set; }

    public Toggle musicToggle;
    public Transform musicOn;
    public Transform musicOff;
    public Text musicText;
    public Text musicOnText;
    public Text musicOffText;
    public Toggle sfxToggle;
    public Transform sfxOn;
    public Transform sfxOff;
    public Text sfxText;
    public Text sfxOnText;
    public Text sfxOffText;
    public Toggle langToggle;
    public Text langText;
    public Text langEnText;
    public Text langDeText;
    public Button cancelButton;
    public Text cancelText;
    public Button saveButton;
    public Text saveText;
    public Button retryButton;
    public Text retryText;
    public Button homeButton;
    public Text homeText;
    public Button continueButton;
    public Text continueText;

    private void Awake () {
      if (instance == null) instance = this;
    }

    private void Start () {
      InitWindow ();
      SetText ();     
      SetButtonActions ();
      CloseWindow ();
      // Subscribed after the initial CloseWindow, so WindowToggle is not attached during that
      // first close.
      this.OnWindowToggle += WindowToggle;
    }

    // Set text content
    public void SetText () {
      if (musicText != null) musicText.SetText (TextTypes.settingsMusic);
      if (musicOnText != null) musicOnText.SetText (TextTypes.settingsOn);
      if (musicOffText != null) musicOffText.SetText (TextTypes.settingsOff);
      if (sfxText != null) sfxText.SetText (TextTypes.settingsSfx);
      if (sfxOnText != null) sfxOnText.SetText (TextTypes.settingsOn);
      if (sfxOffText != null) sfxOffText.SetText (TextTypes.settingsOff);
      // Only the controls of the current mode get text: the level branch labels the pause buttons,
      // the other branch labels save, cancel and language.
      if (Loader.gameScene == GameScenes.level) {
        if (title != null) title.SetText (TextTypes.pauseWindowTitle);
        if (retryText != null) retryText.SetText (TextTypes.pauseRetry);
        if (homeText != null) homeText.SetText (TextTypes.pauseHome);
        if (continueText != null) continueText.SetText (TextTypes.pauseContinue);
      } else {
        if (title != null) title.SetText (TextTypes.settingsWindowTitle);
        if (saveText != null) saveText.SetText (TextTypes.settingsSave);
        if (cancelText != null) cancelText.SetText (TextTypes.settingsCancel);
        if (langText != null) langText.SetText (TextTypes.settingsLanguage);
        if (langEnText != null) langEnText.SetText (TextTypes.settingsEnglish);
        if (langDeText != null) langDeText.SetText (TextTypes.settingsGerman);
      }
    }

    private void SetButtonActions () {
      if (this.musicToggle != null) musicToggle.onValueChanged.AddListener (ToggleMusic);
      if (this.sfxToggle != null) sfxToggle.onValueChanged.AddListener (ToggleSfx);
      if (this.langToggle != null) langToggle.onValueChanged.AddListener (ToggleLang);
      if (cancelButton != null) cancelButton.onClick.AddListener (Cancel);
      if (saveButton != null) saveButton.onClick.AddListener (SaveSettings);
      if (retryButton != null) retryButton.onClick.AddListener (Retry);
      if (homeButton != null) homeButton.onClick.AddListener (Home);
      // Continue shares SaveSettings with Save, so resuming from the pause screen also writes the
      // toggles to the save data.
      if (continueButton != null) continueButton.onClick.AddListener (SaveSettings);
    }

    public void WindowToggle (bool open) {
      if (open) {
        // Settings
        if (DataManager.saveData != null && DataManager.saveData.gameSettings != null) {
          if (this.musicToggle != null) {
            // Assigning isOn fires onValueChanged only when the value actually changes, and
            // ToggleMusic then returns early unless InputManager.clickAllowed; the explicit state
            // call keeps the icons right when no event fires.
            this.musicToggle.isOn = DataManager.saveData.gameSettings.music;
            this.ToggleMusicState (this.musicToggle.isOn);
          }
          if (this.sfxToggle != null) {
            this.sfxToggle.isOn = DataManager.saveData.gameSettings.sfx;
            this.ToggleSfxState (this.sfxToggle.isOn);
          }
          if (this.langToggle != null) {
            this.langToggle.isOn = DataManager.saveData.gameSettings.lang;
            this.ToggleLangState (this.langToggle.isOn);
          }
        }
      }

      // Runs on both open and close: true schedules the freeze, false resumes time and unmutes
      // audio.
      if (Loader.gameScene == GameScenes.level) {
        this.PauseGamePlay (open);
      }
    }

    private void ToggleMusic (bool isOn) {
      if (!InputManager.clickAllowed) return;

      this.ToggleMusicState (isOn);

      // Audio is switched live only in the main menu; in other scenes the toggle just changes its
      // icons here.
      if (Loader.gameScene == GameScenes.mainMenu) AudioManager.MusicToggle (isOn);
      // A timeScale of zero means PauseTime has frozen play and muted audio, so the click sound is
      // skipped then.
      if (Time.timeScale != 0f) AudioManager.PlayCollection ((int)AudioTypes.click, AudioKinds.general);
    }

    private void ToggleMusicState (bool isOn) {
      // Needs both icon objects; if either is unassigned nothing changes. Otherwise exactly one of
      // the pair is active afterwards.
      if (this.musicOn == null || this.musicOff == null) return;

      if (isOn) {
        this.musicOn.gameObject.SetActive (true);
        this.musicOff.gameObject.SetActive (false);
      } else {
        this.musicOn.gameObject.SetActive (false);
        this.musicOff.gameObject.SetActive (true);
      }
    }

    private void ToggleSfx (bool isOn) {
      if (!InputManager.clickAllowed) return;

      this.ToggleSfxState (isOn);

      if (Loader.gameScene == GameScenes.mainMenu) AudioManager.SfxToggle (isOn);
      if (Time.timeScale != 0f) AudioManager.PlayCollection ((int)AudioTypes.click, AudioKinds.general);
    }

    private void ToggleSfxState (bool isOn) {
      if (this.sfxOn == null || this.sfxOff == null) return;

      if (isOn) {
        this.sfxOn.gameObject.SetActive (true);
        this.sfxOff.gameObject.SetActive (false);
      } else {
        this.sfxOn.gameObject.SetActive (false);
        this.sfxOff.gameObject.SetActive (true);
      }
    }

    private void ToggleLang (bool isEn) {
      if (!InputManager.clickAllowed) return;
      
      // The language changes at once, before any save; isEn true selects English and false German,
      // matching which label is shown below.
      TextManager.ChangeLanguage (isEn);
      this.ToggleLangState (isEn);

      // Play sfx
      if (Time.timeScale != 0f) AudioManager.PlayCollection ((int)AudioTypes.click, AudioKinds.general);
    }

    private void ToggleLangState (bool isEn) {
      if (this.langEnText == null || this.langDeText == null) return;

      if (isEn) {
        this.langEnText.gameObject.SetActive (true);
        this.langDeText.gameObject.SetActive (false);
      } else {
        this.langEnText.gameObject.SetActive (false);
        this.langDeText.gameObject.SetActive (true);
      }
    }

    public void PauseGamePlay (bool pause) {
      // Freezing is delayed by 0.05 s of scaled time, which presumably lets the window's open
      // transition start. A resume within that delay cancels it.
      if (pause) this.Invoke ("PauseTime", 0.05f);
      else {
        // Time and sound are restored here even if the delayed freeze never happened.
        this.CancelInvoke ("PauseTime");
        Time.timeScale = 1f;
        AudioManager.MuteAllSound (false);
      }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the pause. Audio is muted before
    /// timeScale reaches zero.
    /// </summary>
    private void PauseTime () {
      AudioManager.MuteAllSound (true);
      Time.timeScale = 0f;
    }

    // Retry current scene
    private void Retry () {
      // Time is restored before the reload, since timeScale is global and would keep the new level
      // frozen; a normal level reloads by its number, any other type reruns endless mode for the
      // stored map type.
      if (!InputManager.clickAllowed) return;

      // Stop all sfx
      AudioManager.StopAllSfx ();
      // Change music to menu
      AudioManager.StartMusic (MusicTypes.menu);
      // Resume game play if necessary
      PauseGamePlay (false);
      
      // Load game data
      if (GameManager.playData.levelType == LevelTypes.normal) GameManager.PlayLevel (GameManager.playData.level);
      else GameManager.PlayEndlessLevel (GameManager.playData.mapType);
    }

    // Go back to home
    private void Home () {
      if (!InputManager.clickAllowed) return;
      // Stop all sfx
      AudioManager.StopAllSfx ();
      // Change music to menu
      AudioManager.StartMusic (MusicTypes.menu);
      // Resume game play if necessary
      PauseGamePlay (false);
      
      // The map menu loads only after PauseGamePlay has set timeScale back to 1.
      Loader.LoadScene (GameScenes.mapMenu);
    }

    // CANCEL: Unmute sounds and close window
    private void Cancel () {
      if (!InputManager.clickAllowed) return;

      // Nothing is written back, so the next open resets the toggles from the save data; a
      // language already changed by ToggleLang stays in effect.
      AudioManager.MuteAllSound (false);
      this.CloseWindow ();

      AudioManager.PlayCollection ((int)AudioTypes.click, AudioKinds.general);
    }

    // SAVE: Save settings to savedata
    private void SaveSettings () {
      if (!InputManager.clickAllowed) return;

      if (DataManager.saveData != null && DataManager.saveData.gameSettings != null) {
        // Settings
        if (this.musicToggle != null) DataManager.saveData.gameSettings.music = this.musicToggle.isOn;
        if (this.sfxToggle != null) DataManager.saveData.gameSettings.sfx = this.sfxToggle.isOn;
        if (this.langToggle != null) DataManager.saveData.gameSettings.lang = this.langToggle.isOn;
      }

      // Save runs even when saveData or gameSettings is null, in which case no toggle value was
      // copied.
      DataManager.Save ();

      // Unmute sfx
      AudioManager.MuteAllSound (false);

      this.CloseWindow ();
      AudioManager.PlayCollection ((int)AudioTypes.click, AudioKinds.general);
    }
  }
}
