/*
 * Per-airplane hangar model settings: camera distance range and flight stats.
 */
using UnityEngine;

public class HangarAirplane : MonoBehaviour {
    public float CameraDistanceMin;
    public float CameraDistanceMax;
    public float MaxSpeed;
    public float Handling;
    public float Weight;
}
