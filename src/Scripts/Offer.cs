/*
 * A discount on one airplane's coin price, given as a fraction.
 */
using UnityEngine;

public class Offer : ScriptableObject {
    public AirplaneData Item;
    public float SoftCurrencyDiscount;
}
