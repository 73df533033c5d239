/*
 * Lays out one gallery page as a grid of entry objects built from a list of PageEntry values.
 * Initialize first clears the previous elements. Then, for each entry, it places a prefab at
 * column i % columns and row i / columns, wires its button to the entry's action, loads the still
 * and animated resources, and sets the name and the new-glow. The manager reuses page objects for
 * different pages, so pageNum records which page this one holds, or -1 once cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalleryPage : MonoBehaviour
{
    // Element prefab on page
    public GameObject[] pageElements;
    public GameObject pageElementPrefab;
    public GameObject entryHolder;

    /// <summary>
    /// Data the manager passes for each slot; id is the entry's index in fullList.
    /// </summary>
    public struct PageEntry
    {
        public int id;
        public string name;
        public string path;
        public string animationPath;
        public UnityEngine.Events.UnityAction onClick;
        public bool isNew;
        public PageEntry(int fullListID, string name, string path, string animationPath, UnityEngine.Events.UnityAction a, bool isNew)
        {
            this.id = fullListID;
            this.name = name;
            this.path = path;
            this.animationPath = animationPath;
            this.onClick = a;
            this.isNew = isNew;
        }
    }

    // Page num
    public int pageNum = -1;

    public void Initialize(int pageNum, List<PageEntry> pageEntries, float[] xPos, float[] yPos, Vector2 size)
    {
        // destroy old stuff
        ClearPage();

        // Index entries are on the page
        this.pageNum = pageNum;

        // crate our array of UI elements
        pageElements = new GameObject[pageEntries.Count];
        for (int i = 0; i < pageEntries.Count; i++)
        {
            
            // With six entries on 3 columns, entry 4 goes to column 1, row 1.
            int xindex = i % xPos.Length;
            int yindex = Mathf.FloorToInt((float)i / xPos.Length);
            pageElements[i] = Instantiate(pageElementPrefab, Vector3.zero, Quaternion.identity);
            pageElements[i].transform.parent = entryHolder.transform;
            pageElements[i].transform.localPosition = new Vector3(xPos[xindex], yPos[yindex], 0.0f);
            GalleryPageEntity gpe = pageElements[i].GetComponent<GalleryPageEntity>();
            
            // Copied per iteration so that each listener invokes its own entry's action; clicks
            // are dropped while the fullscreen view reports a drag.
            PageEntry entry = pageEntries[i];
            pageElements[i].GetComponentInChildren<UI_Button>().OnClick.AddListener(() =>
            {
                if (GalleryFullscreenInteraction.Instance.isDragging)
                {
                    return;
                }
                entry.onClick.Invoke();
            });
            pageElements[i].GetComponentInChildren<TMPro.TextMeshPro>().text = pageEntries[i].name;
            GameObject still = (Instantiate(Resources.Load(pageEntries[i].path), Vector3.zero, Quaternion.identity)) as GameObject;

            // The still is instantiated here, while the animated resource is passed on as loaded.
            gpe.SetImage(still, (Resources.Load(pageEntries[i].animationPath)) as GameObject);
            gpe.SetSize(size.x);
            gpe.newGlow.enabled = pageEntries[i].isNew;
        }
    }

    public void ClearPage()
    {
        // Resets pageNum so the manager no longer matches this object to its old page.
        pageNum = -1;
        for (int i = 0; i < pageElements.Length; i++)
        {
            Destroy(pageElements[i]);
        }
    }
}
