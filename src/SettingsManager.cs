/*
 * Hides a settings canvas at start, toggles it through ShowMenu and HideMenu, pushes slider volume
 * into the "BG_Music" mixer parameter, and leaves through the "MainMenu" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    [SerializeField] public Slider _volumeSlider;
    [SerializeField] AudioMixer _audioMixer;
    [SerializeField] Canvas _canvas;


    public void ShowMenu()
    {
        _canvas.enabled = true;
    }

    public void HideMenu()
    {
        _canvas.enabled = false;
    }

    public void ChangeVolume()
    {
        // The slider value is passed unconverted, so the slider's range is the parameter's range.
        _audioMixer.SetFloat("BG_Music", _volumeSlider.value);
    }

    public void Quit()
    {
        SceneManager.LoadScene("MainMenu");
    }
    private void Start()
    {
        _canvas.enabled = false;
    }

    private void Update()
    {

    }
}
