/*
 * Runs one shared message popup. It shows either a single OK button or a yes/no pair, both using
 * the same description text, and keeps the callbacks for the current showing. On any button press
 * it plays a click sound, asks the current scene's screen manager to remove the message screen,
 * then runs the matching callback once and clears it. The static instance is set on enable and
 * cleared on disable, so it is null whenever the popup is inactive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessageScript : MonoBehaviour
{
    public static MessageScript instance;
    public Text descText, yesButtonText, noButtonText, okButtonText;
    public GameObject singleButtonPopUp;
    public GameObject dualbuttonPopUp;
    /// <summary>
    /// Each stored callback stays until a button press runs it and sets it to null, so one
    /// assignment runs at most once.
    /// </summary>
    private Action okButtonCallBackMethod, yesButtonCallbackMethod, noButtonCallBackMethod;
    /// <summary>
    /// When true, the close button dismisses the popup without running any stored callback.
    /// </summary>
    bool iswithdraw;
    void OnEnable()
    {
        instance = this;
    }
    void OnDisable()
    {
        instance = null;
    }
    public void ShowSingleButtonPopUp(string message, Action callBackMethod,string okButtonMessageText)
    {
        singleButtonPopUp.SetActive(true);
        dualbuttonPopUp.SetActive(false);
        descText.text = message;
        okButtonText.text = okButtonMessageText;
        okButtonCallBackMethod = callBackMethod;
    }

    /// <summary>
    /// yesText and noText must be non-null because their Length is read. An empty string keeps the
    /// label the button already has, for example the text left from an earlier prompt.
    /// </summary>
    public void ShowDualButtonPopUp(string message, Action clickYes, Action clickNo, String yesText, String noText,bool iswithdraw=false)
    {
        this.iswithdraw = iswithdraw;
        singleButtonPopUp.SetActive(false);
        dualbuttonPopUp.SetActive(true);

        descText.text = message;
        yesButtonCallbackMethod = clickYes;
        noButtonCallBackMethod = clickNo;

        if (yesText.Length > 0)
        {
            yesButtonText.text = yesText;
        }

        if (noText.Length > 0)
        {
            noButtonText.text = noText;
        }
    }

    public void OnClickOnYes()
    {
        SoundManager.instance.PlayClickSound();

        // The screen is torn down before the callback runs, and the callback is cleared only after
        // it returns.
        DestroyScreen();
        if (yesButtonCallbackMethod != null)
        {
            yesButtonCallbackMethod();
            yesButtonCallbackMethod = null;
        }
    }

    public void OnClickOnNo()
    {
        SoundManager.instance.PlayClickSound();

        DestroyScreen();
        if (noButtonCallBackMethod != null)
        {
            noButtonCallBackMethod();
            noButtonCallBackMethod = null;
        }
    }

    public void OnClickOnOk()
    {
        SoundManager.instance.PlayClickSound();

        DestroyScreen();
        if (okButtonCallBackMethod != null)
        {
            okButtonCallBackMethod();
            okButtonCallBackMethod = null;
        }
    }

    public void OnClickOnClosePopUp()
    {
        SoundManager.instance.PlayClickSound();

        DestroyScreen();
        // For a normal prompt, closing counts as No when a No callback is stored and as OK
        // otherwise. Only one of the two runs.
        if (!iswithdraw)
        {
            if (noButtonCallBackMethod != null)
            {
                noButtonCallBackMethod();
                noButtonCallBackMethod = null;
            }
            else if (okButtonCallBackMethod != null)
            {
                okButtonCallBackMethod();
                okButtonCallBackMethod = null;
            }
        }
    }

    /// <summary>
    /// Picks the screen manager by the current scene. In any scene other than main menu or gameplay
    /// nothing is removed. A missing manager only logs an error and leaves the screen in place.
    /// </summary>
    void DestroyScreen()
    {
        if (GlobalGameManager.instance.GetSceneName() == GameScenes.MainMenu)
        {
            if (MainMenuController.instance == null)
            {
                Debug.LogError("Null reference exception found mainmenu controller instance is null.. ");
                return;
            }
            MainMenuController.instance.DestroyOldScreens(ScreenType.MESSAGE, true);
        }
        else if (GlobalGameManager.instance.GetSceneName() == GameScenes.GamePlay)
        {
            if (InGameUiManager.instance != null)
            {
                InGameUiManager.instance.DestroyOldScreen(InGameScreens.MessageScreen);
            }
            else
            {
                Debug.LogError("Null reference exception found InGameUiManager instance is null.. ");
            }
        }
    }
}
