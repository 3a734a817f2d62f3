/// <summary>
/// Popup that hides itself and raises EventCancelled when cancelled.
/// </summary>
public class CoinsPopUp : UIScreen {
    public System.Action EventCancelled;

    public void CancelPressed() {
        Hide();
        if (EventCancelled != null) {
            EventCancelled();
        }
    }
}
