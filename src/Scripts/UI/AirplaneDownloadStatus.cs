/*
 * Shows download progress or an error for one airplane whose asset bundle is not ready, and hides
 * itself when there is nothing to show. Setting SelectedAirplane redraws at once, and from then on
 * Update polls App.Bundles every frame. When the airplane becomes ready, OnDownloadFinishEvent
 * fires, the panel hides and the airplane is cleared. Later frames then do nothing until a new
 * airplane is assigned.
 */
using System;
using UnityEngine;

public class AirplaneDownloadStatus : MonoBehaviour
{
    public event System.Action OnDownloadFinishEvent;

    public AirplaneData SelectedAirplane
    {
        get
        {
            return _selectedAirplane;
        }

        set
        {
            // Redraws only when the value changes; Update keeps polling either way.
            if (_selectedAirplane != value)
            {
                _selectedAirplane = value;
                UpdateUI();
            }
        }
    }

    [SerializeField]
    private GameObject _root;

    [SerializeField]
    private GameObject _progressRoot;

    [SerializeField]
    private UIProgressBar _progressBar;

    [SerializeField]
    private UILabel _progressLabel;

    [SerializeField]
    private GameObject _errorRoot;

    [SerializeField]
    private UILabel _errorNoConnectionLabel;

    [SerializeField]
    private UILabel _errorDownloadLabel;

    private AirplaneData _selectedAirplane;

    void Update()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (_selectedAirplane == null)
        {
            _root.gameObject.SetActive(false);
            return;
        }

        if (_selectedAirplane.IsReady)
        {
            // Clearing the airplane right after raising the event is what stops it firing again on
            // the next frame.
            if (OnDownloadFinishEvent != null)
            {
                OnDownloadFinishEvent();
            }
            _root.gameObject.SetActive(false);
            _selectedAirplane = null;
            return;
        }

        var state = App.Bundles.GetAirplaneState(_selectedAirplane);
        // Non-negative status values mean the download is in progress. Negative values are errors,
        // split into no internet connection and any other download failure.
        if (state.CurrentStatus >= 0)
        {
            _progressBar.value = state.Progress;
            _progressLabel.text = FormatBytes(state.ReadySize, state.TotalSize);
            _progressRoot.gameObject.SetActive(true);
            _errorRoot.gameObject.SetActive(false);
        }

        else
        {
            _progressRoot.gameObject.SetActive(false);
            _errorRoot.gameObject.SetActive(true);
            if (state.CurrentStatus == Bundles.AirplaneBundleState.Status.ErrorNoInternetConnection)
            {
                _errorNoConnectionLabel.gameObject.SetActive(true);
                _errorDownloadLabel.gameObject.SetActive(false);
            }
            else
            {
                _errorNoConnectionLabel.gameObject.SetActive(false);
                _errorDownloadLabel.gameObject.SetActive(true);
            }
        }

        _root.gameObject.SetActive(true);
    }

    private string FormatBytes(long readySize, long totalSize)
    {
        // Negative sizes give an empty label.
        if (readySize < 0 || totalSize < 0)
        {
            return string.Empty;
        }

        // The unit is chosen from the total: under 512 bytes stays in bytes and under 512 KiB
        // shows KB. Otherwise both sizes are integer-divided by 1024 before the next check,
        // dropping fractions. For example, 1,000,000 of 2,000,000 bytes become 976 of 1953 KiB and
        // print as 0.95 / 1.9 MB.
        if (totalSize < 512)
        {
            return string.Format("{0} / {1} B", readySize, totalSize);
        }
        if (totalSize < 1024 * 512)
        {
            return string.Format("{0:0.00} / {1:0.0} KB", readySize / 1024d, totalSize / 1024d);
        }
        readySize /= 1024;
        totalSize /= 1024;
        if (totalSize < 1024 * 512)
        {
            return string.Format("{0:0.00} / {1:0.0} MB", readySize / 1024d, totalSize / 1024d);
        }
        readySize /= 1024;
        totalSize /= 1024;
        return string.Format("{0:0.00} / {1:0.00} GB", readySize / 1024d, totalSize / 1024d);
    }
}
