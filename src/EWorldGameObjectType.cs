/*
 * Categories of world objects: cell, interactive, noninteractive and monument.
 */
using UnityEngine;

public enum EWorldGameObjectType {
    cell,interactive,noninteractive,monument
}
