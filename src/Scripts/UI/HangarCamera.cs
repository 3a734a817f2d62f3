/*
 * Distance range of the hangar camera, which the console prints.
 */
using UnityEngine;

public class HangarCamera : MonoBehaviour {
    public float DistanceMin;
    public float DistanceMax;
}
