/*
 * A general popup whose title, message and button text are set by Setup. Either button hides it
 * first and then raises its event, so listeners find it already hidden.
 */
using UnityEngine;

public class InfoPopupScreen : UIScreen {
    /// <summary>
    /// Shared button text for acknowledgement popups.
    /// </summary>
    public const string PopupButtonGotIt = "Got it!";

    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _message;
    [SerializeField]
    private UILabel _buttonLabel;

    public System.Action EventButtonPressed;
    public System.Action EventCancelPressed;

    public void Setup(string title, string message, string buttonText) {
        _title.text = title;
        _message.text = message;
        _buttonLabel.text = buttonText;
    }

    public void ButtonPressed() {
        Hide();
        if (EventButtonPressed != null) {
            EventButtonPressed();
        }
    }

    public void CancelPressed() {
        Hide();
        if (EventCancelPressed != null) {
            EventCancelPressed();
        }
    }
}
