/*
 * Enumerates four states, Stop, Walk, Damage and Wait, with Stop fixed at zero.
 */
using UnityEngine;

public enum AniType
{
    Stop = 0,
    Walk,
    Damage,
	Wait,
}
