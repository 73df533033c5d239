/*
 * Static registry of parallax layers. Each layer adds itself in Start and removes itself in
 * OnDestroy, and ScreenShake starts the shake curve on every registered layer. Each Awake replaces
 * Instance and starts an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundParallaxObjectList : MonoBehaviour
{
    public static BackgroundParallaxObjectList Instance;

    public List<BackgroundLayerParallax> backgroundParallaxList;

    private void Awake()
    {
        Instance = this;
        backgroundParallaxList = new List<BackgroundLayerParallax>();
    }

    public void ScreenShake()
    {
        for (int i = 0; i < backgroundParallaxList.Count; i++)
        {
            backgroundParallaxList[i].TriggerScreenshakeCurve();
        }
    }

    public void ClearNulls()
    {
        // Unity's == null is true for destroyed objects, so this drops layers that were destroyed
        // but are still listed.
        backgroundParallaxList.RemoveAll(item => item == null);
    }

    public void ClearList()
    {
        backgroundParallaxList = new List<BackgroundLayerParallax>();
    }
}
