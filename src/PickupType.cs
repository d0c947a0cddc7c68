/*
 * Pickup kinds as fixed integers: credits 0, nitro 1, special 2.
 */
using UnityEngine;

public enum PickupType
{
    Credits = 0,
    Nitro = 1,
    Special = 2
}
