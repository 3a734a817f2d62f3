/*
 * The user's regions, plus the one currently selected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Regions : List<Region> {
    public Region Selected;

    public Regions(IEnumerable<Region> regions) : base(regions) {
    }

    public MissionData SelectedLevel {
        get { return Selected.SelectedLevel; }
    }

    public MissionData Top {
        get {
            // Finds the mission whose Number equals the stored TopMission (0 by default); if none
            // matches, First throws.
            var top = PlayerPrefs.GetInt("TopMission", 0);
            return this.SelectMany(x => x.Missions).First(x => x.Number == top);
        }
    }
}
