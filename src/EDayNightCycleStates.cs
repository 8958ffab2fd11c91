/*
 * The two cycle states, day and night, for use inside this assembly only.
 */
using UnityEngine;

internal enum EDayNightCycleStates
{
    day,
    night
}
