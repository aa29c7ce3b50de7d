/*
 * Fills the options screen from the current settings and applies changes made with its sliders and
 * toggles. InicializarOpciones has to run before the handlers. It caches the camera's tilt-shift
 * and antialiasing components, and it resets the quality and resolution flags. After that reset,
 * the first call to each setter fills its slider and later calls apply the slider value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class OptionsMenu : MonoBehaviour
{
    private TiltShift tilt_effect;
    private Antialiasing antialiasing_effect;

    /// <summary>
    /// Cached on the first SetResolution call; the resolution slider value is used as an index into
    /// it.
    /// </summary>
    Resolution[] resolutions;

    public Toggle fullscreenToggle, tiltToggle, antialiasingToggle;
    public Slider volumeSlider, resolutionSlider, qualitySlider;

    public Text resolution_text, quality_text, volume_text;

    bool resolucion_inicializada, quality_inicializada = false;

    public void InicializarOpciones()
    {
        volumeSlider.value = ValoresGlobales.instance.configuracion_actual.nuevo_volumen;
        // Shows the 0 to 1 slider value as a percentage, so 0.75 gives 75%.
        volume_text.text = "Volume | " + Mathf.RoundToInt(Mathf.Lerp(0.0f, 100.0f, volumeSlider.value / 1.0f)) + "%";
        SetVolume(volumeSlider.value);

        tilt_effect = Camera.main.GetComponent<TiltShift>();
        tiltToggle.isOn = tilt_effect.enabled;

        antialiasing_effect = Camera.main.GetComponent<Antialiasing>();
        antialiasingToggle.isOn = antialiasing_effect.enabled;

        fullscreenToggle.isOn = Screen.fullScreen;

        quality_inicializada = false;
        SetQuality();
        resolucion_inicializada = false;
        SetResolution();

    }

    public void SetVolume(float volume)
    {
        // Converts the linear 0 to 1 value to decibels as 20 times log10(v): 1 gives 0 dB, 0.5
        // gives about -6 dB and 0 gives negative infinity. The label reads volumeSlider.value, not
        // the parameter.
        AudioController.instance.master_mixer.audioMixer.SetFloat("param_volume", Mathf.Log10(volume) * 20);
        volume_text.text = "Volume | " + Mathf.RoundToInt(Mathf.Lerp(0.0f, 100.0f, volumeSlider.value / 1.0f)) + "%";
    }

    public void SetResolution()
    {
        int res_id = 0;

        // The first call after initialisation only fills the slider. Later calls apply the chosen
        // resolution and keep the current fullscreen mode.
        if (resolucion_inicializada)
        {
            res_id = (int)resolutionSlider.value;

            Resolution resolution = resolutions[res_id];
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
            resolution_text.text = "Resolution | " + resolutions[res_id].width + "x" + resolutions[res_id].height;
        }
        else
        {
            resolucion_inicializada = true;
            resolutions = Screen.resolutions;

            for (int i = 0; i < resolutions.Length; i++)
            {
                // Picks the entry that matches the current screen size; if none matches, index 0
                // is used.
                if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
                {
                    res_id = i;
                    break;
                }
            }

            resolutionSlider.minValue = 0;
            resolutionSlider.maxValue = resolutions.Length - 1;
            resolutionSlider.value = res_id;
            resolution_text.text = "Resolution | " + resolutions[res_id].width + "x" + resolutions[res_id].height;
        }
    }
    public void SetQuality()
    {
        // Later calls apply the slider's quality level and show its name; the first call only
        // copies the active level onto the slider.
        if (quality_inicializada)
        {
            int calidad = (int)qualitySlider.value;

            QualitySettings.SetQualityLevel(calidad);
            quality_text.text = "Quality | " + QualitySettings.names[calidad];
        }
        else
        {
            quality_inicializada = true;
            qualitySlider.value = QualitySettings.GetQualityLevel();
            quality_text.text = "Quality | " + QualitySettings.names[QualitySettings.GetQualityLevel()];
        }
    }
    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }
    public void SetTiltShift(bool withTiltShift)
    {
        // tilt_effect is set only in InicializarOpciones, so this handler and SetAntialiasing
        // depend on that call having run.
        tilt_effect.enabled = withTiltShift;
    }
    public void SetAntialiasing(bool withAntialiasing)
    {
        antialiasing_effect.enabled = withAntialiasing;
    }
}
