/*
 * A group of missions with a title, a hidden flag and the mission chosen in it.
 */
using UnityEngine;

public class Region : ScriptableObject {
    public string Title;
    public bool Hidden;
    public MissionData[] Missions;
    public MissionData SelectedLevel;

    public MissionData this[int index] {
        get { return Missions[index]; }
    }
}
