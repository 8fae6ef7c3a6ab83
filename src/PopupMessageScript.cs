/*
 * Drives a reusable popup canvas. Start finds the child Text, Image and Button components by
 * object name and hides the canvas. ShowPopup lays out the panel size, the visible buttons, the
 * dragon image and the localized labels for the chosen Type, then shows the canvas, plays the show
 * animation and attaches click handlers. HidePopup detaches those handlers and plays the hide
 * animation, and OnHideAnimationFinished hides the canvas. Results reach other code only through
 * EventManagerScript events, which a listener can pair with `type` to know which popup answered.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMessageScript : MonoBehaviour {

    private Text mMessageText;
    private Animator mAnimator;

    private Button mButton1;
    private Button mButton2;
    private Button mButton3;

    private Button mCloseButton;
        
    private Image mDragonImage;

    private Text mButton1Text;
    private Text mButton2Text;
    private Text mButton3Text;

    RectTransform mMessagePanelRectTransform;
    Vector2 mOkPanelSize;

    /// <summary>
    /// Set by each ShowPopup and kept after hiding, so `type` still reports the last popup when its
    /// button events arrive.
    /// </summary>
    private Type mType;

    private Canvas mPopupMessageCanvas;

    void Start()
    {
        // Each lookup keeps the last match with the given name. Without arguments
        // GetComponentsInChildren skips inactive objects, so a child inactive at Start is not
        // found and its field stays null until ShowPopup touches it and throws.
        Text[] textComponents = gameObject.GetComponentsInChildren<Text>();

        for (int i = 0; i < textComponents.Length; i++)
        {
            if (textComponents[i].name == "MessageText")
            {
                mMessageText = textComponents[i];
            }
        }

        Image[] imageComponents = gameObject.GetComponentsInChildren<Image>();

        for (int i = 0; i < imageComponents.Length; i++)
        {
            if (imageComponents[i].name == "DragonImage")
            {
                mDragonImage = imageComponents[i];
                // The dragon image starts hidden. Only the RateUs layout turns it on.
                mDragonImage.enabled = false;
            }
        }

        Button[] buttons = gameObject.GetComponentsInChildren<Button>();

        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].name == "Button1")
            {
                mButton1 = buttons[i];
                mButton1Text = mButton1.GetComponentInChildren<Text>();
            }
            else if (buttons[i].name == "Button2")
            {
                mButton2 = buttons[i];
                mButton2Text = mButton2.GetComponentInChildren<Text>();
            }
            else if (buttons[i].name == "Button3")
            {
                mButton3 = buttons[i];
                mButton3Text = mButton3.GetComponentInChildren<Text>();
            }
            else if (buttons[i].name == "CloseButton")
            {
                mCloseButton = buttons[i];
            }
        }

        mAnimator = GetComponent<Animator>();
        mPopupMessageCanvas = GetComponent<Canvas>();
        // The canvas stays off from Start until ShowPopup, so the popup is invisible in the scene
        // until first used.
        mPopupMessageCanvas.enabled = false;

        // Only direct children are searched for MessagePanel, unlike the component lookups above,
        // which search the whole hierarchy.
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            if (gameObject.transform.GetChild(i).name == "MessagePanel")
            {
                mMessagePanelRectTransform = gameObject.transform.GetChild(i) as RectTransform;
                // The panel's scene size is kept once so the Ok layout can restore it after other
                // types have resized the panel.
                mOkPanelSize = mMessagePanelRectTransform.sizeDelta;
            }
        }
    }

    public Type type
    {
        get { return mType; }
    }

    /// <summary>
    /// Only forwards the moment as an event. Nothing in this class waits for it.
    /// </summary>
    public void OnShowAnimationFinished()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__POPUP_MESSAGE_SHOW_ANIMATION_FINISHED);
    }

    public void OnHideAnimationFinished()
    {
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__POPUP_MESSAGE_HIDE_ANIMATION_FINISHED);
        // The canvas is disabled only after the hide animation ends, so the popup stays visible
        // while that animation plays.
        mPopupMessageCanvas.enabled = false;
    }
		
    /// <summary>
    /// All five Type values have a branch. Each branch sets the active state of every button and
    /// the dragon image, so nothing carries over from the previous popup. The message text is set
    /// before the layout, and the price text comes from MyIAPManager at the moment of showing.
    /// </summary>
    public void ShowPopup(string message, Type type)
    {
        Singleton<AudioManager>.Instance.playPopupSound();

        mMessageText.text = message;
        mType = type;

        // Ok is the only layout that uses Button3, alone, as its confirm button.
        if (mType == Type.Ok)
        {
            mMessagePanelRectTransform.sizeDelta = mOkPanelSize;
            mButton1.gameObject.SetActive(false);
            mButton2.gameObject.SetActive(false);
            mButton3.gameObject.SetActive(true);
            mCloseButton.gameObject.SetActive(false);
            mDragonImage.enabled = false;

            mButton3Text.text = LangScript.getString("GENERAL__OK");
        }
        else if (mType == Type.RateUs)
        {
            // Panel size is set per type; Ok takes the panel's size in the scene.
            mMessagePanelRectTransform.sizeDelta = new Vector2(800, 600);
            mButton1.gameObject.SetActive(true);
            mButton2.gameObject.SetActive(true);
            mButton3.gameObject.SetActive(false);
            mCloseButton.gameObject.SetActive(false);
            mDragonImage.enabled = true;

            mButton1Text.text = LangScript.getString("GENERAL__YES");
            mButton2Text.text = LangScript.getString("GENERAL__NO");
        }
        else if (mType == Type.QuitYesNo)
        {
            mMessagePanelRectTransform.sizeDelta = new Vector2(700, 500);
            mButton1.gameObject.SetActive(true);
            mButton2.gameObject.SetActive(true);
            mButton3.gameObject.SetActive(false);
            mCloseButton.gameObject.SetActive(false);
            mDragonImage.enabled = false;

            mButton1Text.text = LangScript.getString("GENERAL__YES");
            mButton2Text.text = LangScript.getString("GENERAL__NO");
        }
        else if (mType == Type.PlusFull)
        {
            mMessagePanelRectTransform.sizeDelta = new Vector2(950, 700);
            mButton1.gameObject.SetActive(true);
            mButton2.gameObject.SetActive(true);
            mButton3.gameObject.SetActive(false);
            mCloseButton.gameObject.SetActive(false);
            mDragonImage.enabled = false;

            mButton1Text.text = LangScript.getString("LEVELS_SCREEN__NO_THANKS");
            // Button1 declines and Button2 accepts, with the price appended in parentheses, e.g.
            // "Yes (price)".
            mButton2Text.text = LangScript.getString("GENERAL__YES") + " (" + Singleton<MyIAPManager>.Instance.GetProductPrice() + ")";
        }
        else if (mType == Type.PlusNotFull)
        {
            mMessagePanelRectTransform.sizeDelta = new Vector2(950, 700);
            mButton1.gameObject.SetActive(true);
            mButton2.gameObject.SetActive(true);
            mButton3.gameObject.SetActive(false);
            // PlusNotFull is the only layout that shows the close button, next to a watch choice
            // and a paid choice.
            mCloseButton.gameObject.SetActive(true);
            mDragonImage.enabled = false;

            mButton1Text.text = LangScript.getString("LEVELS_SCREEN__WATCH");
            mButton2Text.text = LangScript.getString("LEVELS_SCREEN__PRO") + " (" + Singleton<MyIAPManager>.Instance.GetProductPrice() + ")";
        }

        mPopupMessageCanvas.enabled = true;
        mAnimator.Play("ShowPopupMessageAnimation");

        // The handlers are attached on every show and detached by HidePopup, so each ShowPopup is
        // meant to be followed by HidePopup.
        mButton1.onClick.AddListener(OnButton1Clicked);
        mButton2.onClick.AddListener(OnButton2Clicked);
        mButton3.onClick.AddListener(OnButton3Clicked);
        mCloseButton.onClick.AddListener(OnCloseButtonClicked);
    }

    public void HidePopup()
    {
        // Detaching first means clicks made during the hide animation send no events.
        mButton1.onClick.RemoveListener(OnButton1Clicked);
        mButton2.onClick.RemoveListener(OnButton2Clicked);
        mButton3.onClick.RemoveListener(OnButton3Clicked);
        mCloseButton.onClick.RemoveListener(OnCloseButtonClicked);

        // The canvas is not disabled here. OnHideAnimationFinished does that once the animation
        // ends.
        mAnimator.Play("HidePopupMessageAnimation");
    }

    /// <summary>
    /// Button handlers only play the click sound and broadcast. They do not hide the popup, so the
    /// listener decides when to call HidePopup.
    /// </summary>
    void OnButton1Clicked()
    {
        Singleton<AudioManager>.Instance.playClickSound();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON1_CLICK);
    }

    void OnButton2Clicked()
    {
        Singleton<AudioManager>.Instance.playClickSound();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON2_CLICK);
    }

    void OnButton3Clicked()
    {
        Singleton<AudioManager>.Instance.playClickSound();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__POPUP_MESSAGE_BUTTON3_CLICK);
    }

    void OnCloseButtonClicked()
    {
        Singleton<AudioManager>.Instance.playClickSound();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__POPUP_MESSAGE_CLOSE_BUTTON_CLICK);
    }

    /// <summary>
    /// Selects the layout branch in ShowPopup and is reported back through `type`.
    /// </summary>
    public enum Type
    {
        QuitYesNo,
        Ok,
        PlusNotFull,
        PlusFull,
        RateUs,
    }
}
