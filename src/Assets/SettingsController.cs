/*
 * Binds the settings screen's sliders and toggles to gameState.UserSettings. Start looks up each
 * control by its scene name, attaches change listeners and adapts the mouse and touch prompt
 * labels to the device. It then calls UpdateDisplay to load the stored values into the controls.
 * Sliders run from 0 to 1 while the stored settings are integers from 0 to 100, so each listener
 * multiplies by 100 and rounds, and UpdateDisplay divides by 100. Setting a Unity Slider.value or
 * Toggle.isOn raises onValueChanged when the value changes, so any code that sets a control also
 * writes the setting back through these listeners.
 */
using UnityEngine;
using Fensania.Models;
using System.Xml.Serialization;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
    private GameState gameState;

    /// <summary>
    /// Each slider is paired with a Text that shows its value as a whole number.
    /// </summary>
    private Slider mouseTouchDragSensitivitySlider;
    private Text mouseTouchDragSensitivityText;
    private Slider doubleClickTouchSensitivitySlider;
    private Text doubleClickTouchSensitivityText;
    private Slider rotationScreenThresholdSlider;
    private Text rotationScreenThresholdText;

    private Toggle musicToggle;
    private Toggle soundsToggle;

    private Text applicationVersionText;

    /// <summary>
    /// Only the controls are set here; their onValueChanged listeners copy the defaults into
    /// UserSettings and refresh the labels, so 0.64 is stored as 64.
    /// </summary>
    public void OnResetSettings()
    {
        mouseTouchDragSensitivitySlider.value = 0.64f;
        doubleClickTouchSensitivitySlider.value = 0.07f;
        rotationScreenThresholdSlider.value = 0.32f;

        musicToggle.isOn = true;
        soundsToggle.isOn = true;
    }

    // Use this for initialization
    void Start()
    {
        gameState = GameObject.Find("Game").GetComponent<GameState>();

        mouseTouchDragSensitivitySlider = GameObject.Find("MouseTouchDragSensitivitySlider").GetComponent<Slider>();
        // Listeners are attached before UpdateDisplay runs at the end of Start, so loading the
        // stored values also passes them back through these handlers.
        mouseTouchDragSensitivitySlider.onValueChanged.AddListener(delegate (float value) { OnMouseTouchDragSensitivityValueChanged(value); });
        mouseTouchDragSensitivityText = GameObject.Find("MouseTouchDragSensitivityText").GetComponent<Text>();

        doubleClickTouchSensitivitySlider = GameObject.Find("DoubleClickTouchSensitivitySlider").GetComponent<Slider>();
        doubleClickTouchSensitivitySlider.onValueChanged.AddListener(delegate (float value) { OnDoubleClickTouchSensitivityValueChanged(value); });
        doubleClickTouchSensitivityText = GameObject.Find("DoubleClickTouchSensitivityText").GetComponent<Text>();

        rotationScreenThresholdSlider = GameObject.Find("RotationScreenThresholdSlider").GetComponent<Slider>();
        rotationScreenThresholdSlider.onValueChanged.AddListener(delegate (float value) { OnRotationScreenThresholdValueChanged(value); });
        rotationScreenThresholdText = GameObject.Find("RotationScreenThresholdText").GetComponent<Text>();

        musicToggle = GameObject.Find("MusicToggle").GetComponent<Toggle>();
        musicToggle.onValueChanged.AddListener(delegate (bool value) { OnMusicEnabledValueChanged(value); });
        soundsToggle = GameObject.Find("SoundsToggle").GetComponent<Toggle>();
        soundsToggle.onValueChanged.AddListener(delegate (bool value) { OnSoundsEnabledValueChanged(value); });

        GameObject gameObject = GameObject.Find("MouseTouchDragSensitivityPromptText");
        Text text = gameObject.GetComponent<Text>();
        // With both mouse and touch the label names both; with neither, the text stays as authored
        // in the scene.
        if (gameState.SystemProp.hasMouse && gameState.SystemProp.touchSupported)
        {
            text.text = "Mouse/Touch Drag Sensitivity";
        }
        else if (gameState.SystemProp.hasMouse)
        {
            text.text = "Mouse Drag Sensitivity";
        }
        else if (gameState.SystemProp.touchSupported)
        {
            text.text = "Touch Drag Sensitivity";
        }

        gameObject = GameObject.Find("DoubleClickTouchSensitivityPromptText");
        text = gameObject.GetComponent<Text>();
        if (gameState.SystemProp.hasMouse && gameState.SystemProp.touchSupported)
        {
            text.text = "Double Click/Touch Sensitivity";
        }
        else if (gameState.SystemProp.hasMouse)
        {
            text.text = "Double Click Sensitivity";
        }
        else if (gameState.SystemProp.touchSupported)
        {
            text.text = "Double Touch Sensitivity";
        }

        applicationVersionText = GameObject.Find("ApplicationVersionText").GetComponent<Text>();

        UpdateDisplay();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void UpdateDisplay()
    {
        // Stored integers are divided by 100 to fit the slider's 0 to 1 range; 32 becomes 0.32.
        mouseTouchDragSensitivitySlider.value = gameState.UserSettings.MouseTouchDragSensitivity / 100f;
        doubleClickTouchSensitivitySlider.value = gameState.UserSettings.DoubleClickTouchSensitivity / 100f;
        rotationScreenThresholdSlider.value = gameState.UserSettings.RotationScreenThreshold / 100f;

        // Labels are set from the stored integers directly rather than from the slider values.
        mouseTouchDragSensitivityText.text = gameState.UserSettings.MouseTouchDragSensitivity.ToString();
        doubleClickTouchSensitivityText.text = gameState.UserSettings.DoubleClickTouchSensitivity.ToString();
        rotationScreenThresholdText.text = gameState.UserSettings.RotationScreenThreshold.ToString();

        musicToggle.isOn = gameState.UserSettings.MusicEnabled;
        soundsToggle.isOn = gameState.UserSettings.SoundsEnabled;

        applicationVersionText.text = "Version " + Application.version;
    }

    private void OnMouseTouchDragSensitivityValueChanged(float value)
    {
        // value is between 0.0f and 1.0f
        // scale it to 0 to 100
        float f = value * 100f;
        // RoundToInt rather than a cast, so a product that float error leaves just under 7 is
        // stored as 7, not 6.
        int i = Mathf.RoundToInt(f);
        gameState.UserSettings.MouseTouchDragSensitivity = i;
        mouseTouchDragSensitivityText.text = i.ToString();
    }

    private void OnDoubleClickTouchSensitivityValueChanged(float value)
    {
        // Same mapping from 0 to 1 onto 0 to 100 as the drag sensitivity handler.
        float f = value * 100f;
        int i = Mathf.RoundToInt(f);
        gameState.UserSettings.DoubleClickTouchSensitivity = i;
        doubleClickTouchSensitivityText.text = i.ToString();
    }

    private void OnRotationScreenThresholdValueChanged(float value)
    {
        float f = value * 100f;
        int i = Mathf.RoundToInt(f);
        // Stores the rounded integer and shows the same number in the label, so the two always
        // agree.
        gameState.UserSettings.RotationScreenThreshold = i;
        rotationScreenThresholdText.text = i.ToString();
    }

    private void OnMusicEnabledValueChanged(bool value)
    {
        gameState.UserSettings.MusicEnabled = value;
    }

    /// <summary>
    /// Toggles store their state unchanged; SoundsController reads SoundsEnabled each time a sound
    /// would play.
    /// </summary>
    private void OnSoundsEnabledValueChanged(bool value)
    {
        gameState.UserSettings.SoundsEnabled = value;
    }
}
