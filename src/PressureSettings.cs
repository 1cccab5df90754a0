/*
 * Settings panel for pressure-sensitive touch. On enable it copies the stored sensitivity and
 * on/off flag into the PressureTouchTest and the UI controls. On disable it writes the current
 * values back to GameUtilities and PlayerPrefs. Slider and toggle changes reach the tester
 * immediately, so it reacts before anything is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class PressureSettings : MonoBehaviour {


    public GameObject[] main3DTouchObjects;
    public PressureTouchTest pressureTest;
    public Slider sensitivitySlider;
    public Toggle sensitivityToggle;
    // Use this for initialization
    public void OnEnable () {
        pressureTest.sensitivity = GameUtilities.pressureSensitivity;
        sensitivityToggle.isOn = GameUtilities.pressureTouchEnabled;
        UpdateSlider();

        // Hides the 3D touch controls on devices that report no pressure support.
        bool show3D = Input.touchPressureSupported;

        foreach (GameObject g in main3DTouchObjects)
        {
            g.SetActive(show3D);
        }
    }

    public void OnDisable()
    {
        GameUtilities.pressureSensitivity = pressureTest.sensitivity;
        GameUtilities.pressureTouchEnabled = sensitivityToggle.isOn;
        
        PlayerPrefs.SetFloat("pressureSensitivity", pressureTest.sensitivity);
        PlayerPrefs.SetInt("pressureEnabled", sensitivityToggle.isOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void UpdateSlider () {
        sensitivitySlider.value = pressureTest.sensitivity;
    }

    public void SliderChange()
    {
        pressureTest.sensitivity = sensitivitySlider.value;
    }

    public void ToggleChange()
    {
        pressureTest.forceEnabled = sensitivityToggle.isOn;
    }
}
