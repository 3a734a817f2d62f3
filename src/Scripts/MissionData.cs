/*
 * Settings for one mission: its number, allowed or required airplanes, and which special airplane
 * kinds it accepts.
 */
using UnityEngine;

public class MissionData : ScriptableObject {
    public int Number;
    public AirplaneData[] MissionAirplanes = new AirplaneData[0];
    public bool AirplanesRequired;
    public bool SupportsGlider;
    public bool SupportsSeaAirplanes;
    public bool SupportsAmphibiusAirplanes;
}
