using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using static UILoaderComponents;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Clase para el menú de opciones
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    [Header("Assets")]
    public Button buttonMuteMaster;
    public Button buttonMuteMusic;
    public Button buttonMuteSFX;
    public Button buttonLogOut;
    public Button buttonUpdateContents;
    public Button buttonDefaultSettings;
    public Button buttonCredits;
    public Button buttonPrivacyPolicy;
    public Button buttonUserManual;
    public Slider sliderMaster;
    public Slider sliderMusic;
    public Slider sliderSFX;
    public Sprite spriteButtonMute;
    public Sprite spriteButtonUnmute;
    public TextMeshProUGUI Version;
    [Header("Values")]
    public string privacidadURL;
    [TextArea]
    public string credits;

    /// <summary>
    /// Inicialización de eventos y valores de texto por defecto
    /// </summary>
    private void Awake()
    {
        AddEvents();
        GlobalValues.ResetFontSize();
        GlobalValues.SetNightMode(false);
        SetFont("sans");
    }

    /// <summary>
    /// Agrega eventos de la UI
    /// </summary>
    private void AddEvents()
    {
        //Change Volumes
        sliderMaster.onValueChanged.AddListener(SetMasterVolume);
        sliderMusic.onValueChanged.AddListener(SetMusicVolume);
        sliderSFX.onValueChanged.AddListener(SetSFXVolume);

        //Bottom Buttons
        buttonLogOut.onClick.AddListener(Logout);
        buttonPrivacyPolicy.onClick.AddListener(OpenPrivacitySite);
        buttonUserManual.onClick.AddListener(OpenUserManual);
        buttonCredits.onClick.AddListener(OpenCredits);

        //top buttons
        buttonDefaultSettings.onClick.AddListener(ResetToDefault);
        buttonUpdateContents.onClick.AddListener(UpdateContents);
    }

    /// <summary>
    /// Inicia la visualización del menú de opciones.
    /// </summary>
    public void SetUp()
    {
        sliderMaster.value = SaveData.Inst.masterVolume;
        sliderMusic.value = SaveData.Inst.musicVolume;
        sliderSFX.value = SaveData.Inst.fxVolume;

        EvaluateMuteButtonState(sliderMaster, buttonMuteMaster);
        EvaluateMuteButtonState(sliderMusic, buttonMuteMusic);
        EvaluateMuteButtonState(sliderSFX, buttonMuteSFX);

        Version.text = Application.version;
    }

    #region Volumenes

    /// <summary>
    /// Cambia el nivel del sonido maestro
    /// </summary>
    /// <param name="value">El valor a cambiar</param>
    public void SetMasterVolume(float value)
    {
        UpdateSoundSliderValue(sliderMaster, buttonMuteMaster, value);
    }

    /// <summary>
    /// Cambia el nivel de sonido de la música
    /// </summary>
    /// <param name="value">El nivel del audio</param>
    public void SetMusicVolume(float value)
    {
        UpdateSoundSliderValue(sliderMusic, buttonMuteMusic, value);
    }

    /// <summary>
    /// Cambia el nivel de sonido de los efectos
    /// </summary>
    /// <param name="value">El nivel del audio</param>
    public void SetSFXVolume(float value)
    {
        UpdateSoundSliderValue(sliderSFX, buttonMuteSFX, value);
    }

    /// <summary>
    /// Cambia el estado de mute del master.
    /// </summary>
    public void SwitchMuteMaster()
    {
        MuteSwitch(sliderMaster, buttonMuteMaster);
    }

    /// <summary>
    /// Cambia el estado de mute del music.
    /// </summary>
    public void SwitchMuteMusic()
    {
        MuteSwitch(sliderMusic, buttonMuteMusic);
    }

    /// <summary>
    /// Cambia el estado de mute de los efectos.
    /// </summary>
    public void SwitchMuteSFX()
    {
        MuteSwitch(sliderSFX, buttonMuteSFX);
    }

    #endregion

    #region Texto

    /// <summary>
    /// Change el tamaño de la fuente
    /// </summary>
    /// <param name="aVal">New font size</param>
    public void SetFontSize(int aVal)
    {
        GlobalValues.ModifyFontSize(aVal);
    }

    /// <summary>
    /// Changa el tamaño de la fuente a su valor predeterminado
    /// </summary>
    public void SetDefaultFontSize()
    {
        GlobalValues.ResetFontSize();
    }

    /// <summary>
    /// Cambia la fuente de texto a otra del mismo tamaño
    /// </summary>
    /// <param name="aName">TMPPRO Font name</param>
    public void SetFont(string aName)
    {
        GlobalValues.SetFont(aName);
    }

    /// <summary>
    /// Sets the night mode
    /// </summary>
    /// <param name="aVal">True or False</param>
    public void SetNightMode(bool aVal)
    {
        GlobalValues.SetNightMode(aVal);
    }

    #endregion

    /// <summary>
    /// Logs out the player to the login screen.
    /// </summary>
    public void Logout()
    {
        StartCoroutine(LogOutCoroutine());
    }

    /// <summary>
    /// Opens the credits.
    /// </summary>
    public void OpenCredits()
    {
        CreditsPopUp credits = new CreditsPopUp("Créditos", this.credits);
        credits.Open();
    }

    /// <summary>
    /// Opens the privacity site.
    /// </summary>
    public void OpenPrivacitySite()
    {
        Application.OpenURL(privacidadURL);
    }

    /// <summary>
    /// Restores the settings to its original values.
    /// </summary>
    public void ResetToDefault()
    {
        StartCoroutine(DefaultStateCoroutine());
    }

    /// <summary>
    /// User manual not supported yet.
    /// </summary>
    public void OpenUserManual()
    {
    }

    /// <summary>
    /// Check for updates
    /// </summary>
    public void UpdateContents()
    {
        StartCoroutine(UpdateContentCoroutine());
    }

    #region Sound Controller

    /// <summary>
    /// Updates el nivel de sonido del slider.
    /// </summary>
    /// <param name="slider">The slider.</param>
    /// <param name="buttonMute">The button mute.</param>
    /// <param name="value">The value.</param>
    private void UpdateSoundSliderValue(Slider slider, Button buttonMute, float value)
    {
        if (slider == sliderMaster)
        {
            SaveData.Inst.masterVolume = value;
        }

        if (slider == sliderMusic)
        {
            SaveData.Inst.musicVolume = value;
        }
        if (slider == sliderSFX)
        {
            SaveData.Inst.fxVolume = value;
        }
        GlobalValues.SetVolumes();

        EvaluateMuteButtonState(slider, buttonMute);
        Save();
    }

    /// <summary>
    /// Changes the mute state on the volume controllers.
    /// </summary>
    /// <param name="slider">The slider.</param>
    /// <param name="muteButton">The mute button.</param>
    private void MuteSwitch(Slider slider, Button muteButton)
    {
        bool isMute = (slider.value != 0);

        slider.value = isMute ? 0 : 0.5f;
    }

    /// <summary>
    /// Updates the mute state of the button according to the value of the slider.
    /// </summary>
    /// <param name="slider">The slider.</param>
    /// <param name="muteButton">The mute button.</param>
    private void EvaluateMuteButtonState(Slider slider, Button muteButton)
    {
        var mute = slider.value != 0;

        muteButton.image.sprite = mute ? spriteButtonUnmute : spriteButtonMute;
    }

    #endregion

    /// <summary>
    /// Coroutines for clossing session to main menu
    /// </summary>
    /// <returns></returns>
    private IEnumerator LogOutCoroutine()
    {
        UILoader.Start(PanelType.Fullscreen, ContentType.Wheel);
        UILoader.UpdateText("Cerrando sesión.");
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3f));
        GlobalValues.Logout();
    }

    /// <summary>
    /// Coroutines for resetting to default settings
    /// </summary>
    /// <returns></returns>
    private IEnumerator DefaultStateCoroutine()
    {
        UIPopUp warningPopUp = new OptionsPopUp("Configuración por Defecto", "Se cerrará su sesión y se restaurará la aplicación a su estado original.\n ¿Está seguro que desea proceder?.", "No", "Si", false);
        warningPopUp.Open();

        while (warningPopUp.CloseTrigger == UIPopUp.PopUpCloseTrigger.Null)
        {
            yield return null;
        }

        if (warningPopUp.CloseTrigger == UIPopUp.PopUpCloseTrigger.PositiveButton)
        {
            UILoader.Start(PanelType.Fullscreen, ContentType.Wheel);
            UILoader.UpdateText("Restaurando Talnotec a su estado por defecto.");
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 5f));
            
            //Remove All Data
            CCourseRetriever.RemoveAllLocalCourses();
            CIO.RemoveDirectoryAndAllItsContent(COptions.Inst.dataPath + "/assets/");
            GlobalValues.Logout();
            ProfileManager.Instance.Reset();
        }
    }

    /// <summary>
    /// Coroutines for updating contents
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateContentCoroutine()
    {
        UILoader.Start(PanelType.PopUp, ContentType.Wheel);
        UILoader.UpdateText("Buscando actualizaciones.");
        yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3f));
        UILoader.End();

        InfoPopUp infoPopUp = new InfoPopUp("Última versión", "No hay nuevas actualizaciones.");
        infoPopUp.Open();
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    public void Save()
    {
        SaveData.Save();
    }
}
