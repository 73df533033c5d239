using System;
using UnityEngine;

/// <summary>
/// One look of the sun dial. SunDialBase takes the first state whose requirements all pass and
/// shades the dial by currentDayAttribute out of maxDays.
/// </summary>
[Serializable]
public class SunDialState
{
    public string currentDayAttribute;
    public float maxDays;
    public EventOptionStatDependence[] requirements;
    public Sprite dialPlateTexture;
    public Sprite dialBackgroundTexture;
}
