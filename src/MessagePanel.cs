/*
 * Shows a modal message with one, two or three buttons and runs the chosen button's callback after
 * closing. Callers get a Builder from GetBuilder, set a message and buttons, and call Show. Show
 * picks the layout, wires each button's onClick to the matching *Clicked method, and activates the
 * panel. A click plays the sound and, once the clip has had time to play, hides the panel, tells
 * the listener, and then runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePanel : MonoBehaviour 
{
    public delegate void    ButtonFunc();

    public GameObject   leftButton;
    public GameObject   rightButton;
    public GameObject   centerButton;

    public GameObject   firstButton;
    public GameObject   secondButton;
    public GameObject   thirdButton;

    public AudioSource  clickSound;

    private string      message;

    private ButtonFunc   leftButtonFunc;
    private ButtonFunc   rightButtonFunc;
    private ButtonFunc   centerButtonFunc;

    private ButtonFunc   firstButtonFunc;
    private ButtonFunc   secondButtonFunc;
    private ButtonFunc   thirdButtonFunc;

    /// <summary>
    /// Notified on every Hide, before the button callback runs.
    /// </summary>
    private  MessagePanelListener messagePanelListener;

    /// <summary>
    /// Collects titles and callbacks; nothing touches the panel until Show.
    /// </summary>
    public class Builder 
    {
        private string      positiveButtonTitle;
        private ButtonFunc  positiveButtonFunc;
        private string      negativeButtonTitle;
        private ButtonFunc  negativeButtonFunc;

        private string      firstButtonTitle;
        private ButtonFunc  firstButtonFunc;
        private string      secondButtonTitle;
        private ButtonFunc  secondButtonFunc;
        private string      thirdButtonTitle;
        private ButtonFunc  thirdButtonFunc;

        private string      message;
        private MessagePanel   messagePanel;

        /// <summary>
        /// A builder made with this constructor has no panel, so Show needs one made by GetBuilder
        /// or the panel constructor.
        /// </summary>
        public Builder() { }
        public Builder(MessagePanel panel)
        {
            messagePanel = panel;
        }

        public Builder SetPositiveButton(string title, ButtonFunc func)
        {
            positiveButtonTitle = title;
            positiveButtonFunc  = func;

            return this;
        }

        public Builder SetNegativeButton(string title, ButtonFunc func)
        {
            negativeButtonTitle = title;
            negativeButtonFunc  = func;

            return this;
        }

        public Builder SetMessage(string msg)
        {
            message = msg;

            return this;
        }

        public Builder SetFirstButton(string title, ButtonFunc func)
        {
            firstButtonTitle = title;
            firstButtonFunc  = func;

            return this;
        }

        public Builder SetSecondButton(string title, ButtonFunc func)
        {
            secondButtonTitle   = title;
            secondButtonFunc    = func;

            return this;
        }

        public Builder SetThirdButton(string title, ButtonFunc func)
        {
            thirdButtonTitle    = title;
            thirdButtonFunc     = func;

            return this;
        }

        public void Show()
        {
            messagePanel.SetMessage(message);

            // Layout is chosen in order. Positive and negative together give left and right
            // buttons. Positive alone gives the center button. Otherwise all three numbered titles
            // give the three-button row. If none of these matches, the buttons keep their previous
            // setup.
            if( !string.IsNullOrEmpty(positiveButtonTitle) && !string.IsNullOrEmpty(negativeButtonTitle) ) {
                messagePanel.SetLeftButton(positiveButtonTitle, positiveButtonFunc);
                messagePanel.SetRightButton(negativeButtonTitle, negativeButtonFunc);
            }
            else if( !string.IsNullOrEmpty(positiveButtonTitle) && string.IsNullOrEmpty(negativeButtonTitle) ) {
                messagePanel.SetCenterButton(positiveButtonTitle, positiveButtonFunc);
            }

            else if( !string.IsNullOrEmpty(firstButtonTitle) && !string.IsNullOrEmpty(secondButtonTitle) &&
                      !string.IsNullOrEmpty(thirdButtonTitle)) {
                messagePanel.SetThreeButton(firstButtonTitle, firstButtonFunc, secondButtonTitle, 
                                            secondButtonFunc, thirdButtonTitle, thirdButtonFunc);
            }

            messagePanel.Show();
        }
    }

    public void    SetMessagePanelListener(MessagePanelListener listener)
    {
        messagePanelListener    = listener;
    }

    public void SetMessage(string msg)
    {
        message = msg;
    }
    
    private void    Show()
    {
        gameObject.SetActive(true);
        // The message goes to the first Text found under the panel, so the message label must come
        // before the button labels in the hierarchy.
        GetComponentInChildren<Text>().text = message;
    }

    private void    Hide()
    {
        gameObject.SetActive(false);

        if( messagePanelListener != null ) {
            messagePanelListener.OnMessagePanelClosed();
        }
    }

    public void LeftButtonClicked()
    {
        clickSound.PlayOneShot(clickSound.clip);
        // MonoBehaviour.Invoke runs on scaled time and would not fire while the game is paused, so
        // the handler runs at once then. Otherwise it is delayed by the clip length so the click
        // is heard first.
        if( Time.timeScale <= 0 ) {
            OnLeftButtonClicked();
        }
        else {
            Invoke("OnLeftButtonClicked", ClickSound.CLIP_LENGTH);
        }
    }

    private void OnLeftButtonClicked()
    {
        // Hiding first lets the callback open a new message on this same panel without it being
        // closed straight after.
        Hide();
        if( leftButtonFunc != null ) {
            leftButtonFunc();
        }
    }

    public void RightButtonClicked()
    {
        clickSound.PlayOneShot(clickSound.clip);
        if( Time.timeScale <= 0 ) {
            OnRightButtonClicked();
        }
        else {
            Invoke("OnRightButtonClicked", ClickSound.CLIP_LENGTH);
        }
    }

    private void OnRightButtonClicked()
    {
        Hide();
        if( rightButtonFunc != null ) {
            rightButtonFunc();
        }
    }

    public void CenterButtonClicked()
    {
        clickSound.PlayOneShot(clickSound.clip);
        if( Time.timeScale <= 0 ) {
            OnCenterButtonClicked();
        }
        else {
            Invoke("OnCenterButtonClicked", ClickSound.CLIP_LENGTH);
        }
    }

    private void OnCenterButtonClicked()
    {
        Hide();
        if( centerButtonFunc != null ){
            centerButtonFunc();
        }
    }

    private void    SetLeftButton(string title, ButtonFunc func)
    {
        // Hides the center and numbered buttons but not the right one. Show follows this with
        // SetRightButton for the two-button layout.
        firstButton.SetActive(false);
        secondButton.SetActive(false);
        thirdButton.SetActive(false);

        leftButton.SetActive(true);
        centerButton.SetActive(false);
        leftButtonFunc            = func;
        leftButton.GetComponentInChildren<Text>().text  = title;
        // Runtime listeners are cleared first so reusing the panel does not add another click
        // handler each time.
        leftButton.GetComponent<Button>().onClick.RemoveAllListeners();
        leftButton.GetComponent<Button>().onClick.AddListener(() => { LeftButtonClicked(); });
    }

    private void    SetRightButton(string title, ButtonFunc func)
    {
        firstButton.SetActive(false);
        secondButton.SetActive(false);
        thirdButton.SetActive(false);

        rightButton.SetActive(true);
        centerButton.SetActive(false);
        rightButtonFunc = func;
        rightButton.GetComponentInChildren<Text>().text = title;
        rightButton.GetComponent<Button>().onClick.RemoveAllListeners();
        rightButton.GetComponent<Button>().onClick.AddListener(() => { RightButtonClicked(); });
    }

    private void    SetCenterButton(string title, ButtonFunc func)
    {
        firstButton.SetActive(false);
        secondButton.SetActive(false);
        thirdButton.SetActive(false);

        leftButton.SetActive(false);
        rightButton.SetActive(false);
        centerButton.SetActive(true);
        centerButtonFunc    = func;
        centerButton.GetComponentInChildren<Text>().text    = title;
        centerButton.GetComponent<Button>().onClick.RemoveAllListeners();
        centerButton.GetComponent<Button>().onClick.AddListener(() => { CenterButtonClicked(); });
    }

    public void FirstButtonClicked()
    {
        clickSound.PlayOneShot(clickSound.clip);
        if( Time.timeScale <= 0 ) {
            OnFirstButtonClicked();
        }
        else {
            Invoke("OnFirstButtonClicked", ClickSound.CLIP_LENGTH);
        }
    }

    private void OnFirstButtonClicked()
    {
        Hide();
        if( firstButtonFunc != null ) {
            firstButtonFunc();
        }
    }

    public void SecondButtonClicked()
    {
        clickSound.PlayOneShot(clickSound.clip);
        if( Time.timeScale <= 0 ) {
            OnSecondButtonClicked();
        }
        else {
            Invoke("OnSecondButtonClicked", ClickSound.CLIP_LENGTH);
        }
    }

    private void OnSecondButtonClicked()
    {
        Hide();
        if( secondButtonFunc != null ) {
            secondButtonFunc();
        }
    }

    public void ThirdButtonClicked()
    {
        clickSound.PlayOneShot(clickSound.clip);
        if( Time.timeScale <= 0 ) {
            OnThirdButtonClicked();
        }
        else {
            Invoke("OnThirdButtonClicked", ClickSound.CLIP_LENGTH);
        }
    }

    private void OnThirdButtonClicked()
    {
        Hide();
        if( thirdButtonFunc != null ) {
            thirdButtonFunc();
        }
    }

    /// <summary>
    /// The left, right and center callbacks stay stored, but their buttons are hidden, so they
    /// cannot fire.
    /// </summary>
    private void    SetThreeButton(string firstTitle, ButtonFunc firstFunc, 
                                   string secondTitle, ButtonFunc secondFunc, 
                                   string thirdTitle, ButtonFunc thirdFunc)
    {
        leftButton.SetActive(false);
        centerButton.SetActive(false);
        rightButton.SetActive(false);

        firstButton.SetActive(true);
        secondButton.SetActive(true);
        thirdButton.SetActive(true);

        firstButtonFunc = firstFunc;
        firstButton.GetComponentInChildren<Text>().text = firstTitle;
        firstButton.GetComponent<Button>().onClick.RemoveAllListeners();
        firstButton.GetComponent<Button>().onClick.AddListener(() => { FirstButtonClicked(); });

        secondButtonFunc    = secondFunc;
        secondButton.GetComponentInChildren<Text>().text    = secondTitle;
        secondButton.GetComponent<Button>().onClick.RemoveAllListeners();
        secondButton.GetComponent<Button>().onClick.AddListener(() => { SecondButtonClicked(); });

        thirdButtonFunc = thirdFunc;
        thirdButton.GetComponentInChildren<Text>().text = thirdTitle;
        thirdButton.GetComponent<Button>().onClick.RemoveAllListeners();
        thirdButton.GetComponent<Button>().onClick.AddListener(() => { ThirdButtonClicked(); });
    }

    public Builder  GetBuilder()
    {
        return new Builder(this);
    }
}
