/*
 * Tracks the download of each airplane's asset bundle. A state is created on first query, Request
 * starts a WWW download from the base URL plus the airplane name, and Update, called every frame
 * by App, turns finished downloads into Ready or an error and raises EventFinishedRequest with the
 * airplane name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Status = Bundles.AirplaneBundleState.Status;

public class Bundles {
    public class AirplaneBundleState {
        public enum Status {
            /// <summary>
            /// Negative values are failures; a failed airplane can be requested again.
            /// </summary>
            ErrorDownload = -2,
            ErrorNoInternetConnection = -1,
            NotDownloaded = 0,
            Downloading,
            Ready
        }

        public Status CurrentStatus;
        public WWW Download;

        public float Progress {
            get { return Download.progress; }
        }

        public long ReadySize {
            get { return Download.bytesDownloaded; }
        }

        public long TotalSize {
            // Estimated from the fraction done: 500 bytes at progress 0.25 gives 2000; before any
            // progress it is 0.
            get { return Progress > 0 ? (long)System.Math.Round(ReadySize / Progress) : 0; }
        }
    }

    public event System.Action<string> EventFinishedRequest;

    private readonly string _url;
    private readonly Dictionary<AirplaneData, AirplaneBundleState> _states = new Dictionary<AirplaneData, AirplaneBundleState>();

    public Bundles(string url) {
        _url = url;
    }

    public AirplaneBundleState GetAirplaneState(AirplaneData airplane) {
        AirplaneBundleState state;
        if (!_states.TryGetValue(airplane, out state)) {
            state = _states[airplane] = new AirplaneBundleState();
        }
        return state;
    }

    public void Request(AirplaneData airplane) {
        var state = GetAirplaneState(airplane);
        // Airplanes that are downloading or ready are ignored; new, failed or not-downloaded ones
        // start a fresh download.
        if (state.CurrentStatus != Status.Downloading && state.CurrentStatus != Status.Ready) {
            state.CurrentStatus = Status.Downloading;
            state.Download = new WWW(_url + airplane.name);
        }
    }

    public void Update() {
        // A copy is walked because an event handler may query a new airplane, which adds to the
        // dictionary.
        foreach (var pair in _states.ToArray()) {
            var download = pair.Value.Download;
            if (pair.Value.CurrentStatus != Status.Downloading || !download.isDone) {
                continue;
            }
            if (download.error == null) {
                pair.Value.CurrentStatus = Status.Ready;
            }
            else {
                // An error starting with "Cannot" counts as no connection; any other counts as a
                // failed download.
                pair.Value.CurrentStatus = download.error.StartsWith("Cannot") ? Status.ErrorNoInternetConnection : Status.ErrorDownload;
            }
            if (EventFinishedRequest != null) {
                EventFinishedRequest(pair.Key.name);
            }
        }
    }
}
