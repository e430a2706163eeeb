/*
 * Adds no members, so it behaves exactly like WeaponHuman.
 */
using UnityEngine;

public class WeaponHumanPerfect : WeaponHuman
{
}
