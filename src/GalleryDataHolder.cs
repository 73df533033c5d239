/*
 * Exposes gallery entries loaded by XMLParser through a static Instance, which the first holder to
 * wake sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalleryDataHolder : MonoBehaviour
{
    public static GalleryDataHolder Instance;

    public List<GalleryEntry> galleryEntries;

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
        galleryEntries = XMLParser.GetGalleryEntries();
	}
}
