/*
 * Binds main menu controls to stored settings. Start loads the current quality level, sensitivity
 * and saved PlayerPrefs toggles into the UI, and the public handlers write each change back to
 * PlayerPrefs, GlobalSettings or QualitySettings. A toggle with no saved key keeps its scene
 * state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// main menu settings
/// </summary>
public class Settings : MonoBehaviour
{
    [Header("Graphic")]
    public Dropdown graphic_drop_down;
    [Header("Sensitivity")]
    public Slider sensitivity_slider;
    [Header("FpsMeter")]
    public GameObject fps_meter;
    public Toggle fps_meter_toogle;
    [Header("Shadow")]
    public Toggle shadow_toogle;
    [Header("ScreenShot")]
    public GameObject screen_shot_button;
    public Toggle screen_shot_toogle;

    void Start () {
        graphic_drop_down.value = GetGraphic();
        sensitivity_slider.value = GlobalSettings.sensitivity;

        // Keys are stored as 1 or 0; these names must match the ones written by the handlers
        // below.
        if (PlayerPrefs.HasKey("FpsMetter")) {
            bool b = PlayerPrefs.GetInt("FpsMetter") == 1 ? true : false;
            fps_meter.SetActive(b);
            fps_meter_toogle.isOn = b;
        }

        if (PlayerPrefs.HasKey("Shadow")) {
            bool b = PlayerPrefs.GetInt("Shadow") == 1 ? true : false;
            shadow_toogle.isOn = b;
        }

        if (PlayerPrefs.HasKey("ScreenShot")) {
            bool b = PlayerPrefs.GetInt("ScreenShot") == 1 ? true : false;
            screen_shot_button.SetActive(b);
            screen_shot_toogle.isOn = b;
        }
    }

    /// <summary>
    /// Only the controls' values are reset here; PlayerPrefs are written only through the handlers.
    /// </summary>
    public void DefaultSettings() {
        graphic_drop_down.value = 1;
        sensitivity_slider.value = 0.9f;
        shadow_toogle.isOn = false;
        fps_meter_toogle.isOn = false;
        screen_shot_toogle.isOn = false;
    }

    public void SetSensitivity (float value) {
        GlobalSettings.SetSensetive(value);
    }

    public void ActiveFpsMeter(bool active) {
        fps_meter.SetActive(active);
        PlayerPrefs.SetInt("FpsMetter", active ? 1 : 0);
    }

    public void ActiveSceenShot(bool active) {
        screen_shot_button.SetActive(active);
        PlayerPrefs.SetInt("ScreenShot", active ? 1 : 0);
    }

    public void ActiveShadow(bool active) {
        PlayerPrefs.SetInt("Shadow", active ? 1 : 0);
        // Searches the scene for a ShadowHelper on every call.
        FindObjectOfType<ShadowHelper>().ActiveShadow(active);
    }

    /// <summary>
    /// Dropdown indices 0 to 2 map to quality levels 3 to 5 (for example, index 1 gives level 4).
    /// Any other index leaves lvl at 0.
    /// </summary>
    public void SetGraphic (int i) {
        int lvl = 0;
        switch (i)
        {
            case 0:
                lvl = 3;
                break;
            case 1:
                lvl = 4;
                break;
            case 2:
                lvl = 5;
                break;
        }
        QualitySettings.SetQualityLevel(lvl);
    }

    /// <summary>
    /// Inverse of SetGraphic; a quality level outside 3 to 5 shows as index 0.
    /// </summary>
    private int GetGraphic() {
        int lvl = QualitySettings.GetQualityLevel();
        switch (lvl)
        {
            case 3:
                return 0;
            case 4:
                return 1;
            case 5:
                return 2;
        }
        return 0;
    }
}
