/*
 * Shows altitude as whole feet padded to five digits, so 1234 ft prints as 01234ft, and fills a
 * bar with altitude as a fraction of _maxAltitude.
 */
using UnityEngine;

public class AltitudeUIController : MonoBehaviour {

    [SerializeField]
    private UIProgressBar _altitudeBar;
    [SerializeField]
    private UILabel _altitudeLabel;
    [SerializeField]
    private float _maxAltitude;

    public void SetInfo(float altitude) {
        _altitudeLabel.text = string.Format("{0:00000}ft", Mathf.FloorToInt(altitude * Conversions.MetersToFeet));
        _altitudeBar.value = altitude / _maxAltitude;
    }
}
