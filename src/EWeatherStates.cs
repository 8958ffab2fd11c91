/*
 * Weather states: normal, which is the default zero value, or rain.
 */
using UnityEngine;

public enum EWeatherStates {
    normal, rain
}
