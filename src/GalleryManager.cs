/*
 * Runs a paged picture gallery and a fullscreen viewer over a filtered subset of gallery entries.
 * Start builds currentSearch, a list of positions into fullList, and precomputes grid coordinates.
 * It then fills a sliding window of 1 + 2 * pagesToPreload page objects centred on currentPage;
 * NextPage and PreviousPage rotate that window, and GetPage rebuilds it when asked for a page
 * outside it. Entry numbers used by the fullscreen code are positions in currentSearch, and
 * GetEntity maps them to a page and a slot. In fullscreen, three entities (previous, current,
 * next) sit side by side one screen width apart, and Update eases the page holder and animates
 * slides, each of which ends in AdvanceToFullscreenImage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class GalleryManager : MonoBehaviour
{
    // Gallery has two "fulllists": For storing all the galley entries, and for storing all entries based on a search.
    public List<GalleryEntry> fullList;
    /// <summary>
    /// Positions into fullList, in display order; currentEntry and every page slot index into this
    /// list, not into fullList directly.
    /// </summary>
    public List<int> currentSearch;

    // track current entry, so we can pls and minus that
    public int currentEntry;

    // track current page so we can do stuff
    public int currentPage;

    [Header("Gallery Pages")]
    public GalleryPage[] pages;
    public AnimationCurve pictureSlideCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f); // for moving images
    public float pictureSlideDuration = 0.5f; // for moving images
    public GameObject pagePrefab;
    public GameObject pageHolder;
    public float betweenPagePadding = 3f; // for moving pages 
    /// <summary>
    /// Pages kept loaded on each side of currentPage; the window holds 1 + 2 * pagesToPreload page
    /// objects, so a value of 1 gives three: previous, current and next.
    /// </summary>
    public int pagesToPreload;

    [Header("Gallery Page Setup")]
    // for calculating page asset locations
    public BoxCollider2D visualBounds;
    /// <summary>
    /// Start spreads the spare width over numColumns - 1 gaps (and the spare height over numRows -
    /// 1), so a single column or row leaves no gap to divide by.
    /// </summary>
    public int numColumns;
    public int numRows;
    public Vector2 elementSize;
    /// <summary>
    /// Local centre coordinates of each column and row, filled once in Start and passed to every
    /// page when it is initialised.
    /// </summary>
    float[] xPositions;
    float[] yPositions;
    /// <summary>
    /// Equals numColumns * numRows; entry n lives on page n / entriesPerPage at slot n %
    /// entriesPerPage.
    /// </summary>
    int entriesPerPage;

    [Header("Gallery Setup")]
    public GameObject galleryTitleText;
    public GameObject pageText;
    public ToggleTransformation leftArrowPanel;
    public ToggleTransformation rightArrowPanel;
    public GameObject leftArrowSprite;
    public GameObject rightArrowSprite;
    public SpriteRenderer leftArrowSpriteGrey;
    public SpriteRenderer rightArrowSpriteGrey;
    public UI_Element fullscreenUI;
    public GalleryFullscreenInteraction fullscreenInteraction;
    public DurationTimer clickBlocker;

    [Header("Fullscreen Animation Setup")]
    public GameObject titleText;
    public GameObject descriptionText;
    public UI_MenuScroll scrollBar;
    public float paddingBetweenFullscreenAssets;

    /// <summary>
    /// Neighbours of the shown picture in fullscreen; null when there is no unlocked neighbour or
    /// when it falls outside the loaded pages.
    /// </summary>
    private GalleryPageEntity previousEntity;
    private GalleryPageEntity nextEntity;

    private bool isFullscreen; // is our fullscreen ui open
    public float pictureSlidePercent; // curve val percent for picture sliding. set by UI_SlideAsset, and if we trigger via press
    /// <summary>
    /// 0 when idle; 1 or -1 starts a timed slide toward the next or previous entry, which Update
    /// finishes and then resets to 0.
    /// </summary>
    public int fullscreenAutoMoveTo = 0;

    public GameObject versionGameObject;
    public GameObject leftFullscreenArrowSprite;
    public GameObject rightFullscreenArrowSprite;
    public SpriteRenderer leftFullscreenArrowSpriteGrey;
    public SpriteRenderer rightFullscreenArrowSpriteGrey;
    public List<SpriteRenderer> animateButtonDisabled;
    public List<SpriteRenderer> animateButtonOpened;
    public List<SpriteRenderer> animateButtonClosed;

    [HideInInspector]
    public bool showFullscreenPaddingImages;

    /// <summary>
    /// When set, Start replaces fullList with the entries held by GalleryDataHolder; otherwise the
    /// list set on the component is used.
    /// </summary>
    public bool useXML;

    public static GalleryManager Instance;

    /// <summary>
    /// Eased horizontal position of the page holder; Update moves it a tenth of the way toward
    /// -targetPosition each frame.
    /// </summary>
    public float currentPosition;
    private float targetPosition;
    /// <summary>
    /// Extra horizontal shift added on top of currentPosition, set through
    /// SetPageHorizontalOffsets.
    /// </summary>
    public float pagePositionOffset;

    void Awake()
    {
        // A second manager only logs; Instance keeps pointing at the first one.
        if(Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.Log("Oh noodles, we can't have two Gallery Managers!");
        }
    }

    void Start()
    {
        // initialize search. outside fullscreen context (so false), we don't have search terms
        if (useXML)
        {
            fullList = GalleryDataHolder.Instance.galleryEntries;
        }
        // An empty term list in the default all-terms mode keeps every index, so the gallery
        // starts unfiltered.
        currentSearch = SearchForTags(new List<string>());
        entriesPerPage = numColumns * numRows;

        // get all our hard numbers sorted
        xPositions = new float[numColumns];
        yPositions = new float[numRows];
        // Spare width shared among the gaps between columns. Example: bounds 10 wide, elements 2
        // wide and 3 columns give (10 - 6) / 2 = 2.
        float paddingX = (visualBounds.size.x - (elementSize.x * numColumns)) / (numColumns - 1);
        float paddingY = (visualBounds.size.y - (elementSize.y * numRows)) / (numRows - 1);

        // Leftmost column centre is the left edge of the bounds plus half an element. Continuing
        // the example with zero offset: -5 + 1 = -4, then stepping by 2 + 2 gives -4, 0 and 4.
        float xpos = (-visualBounds.size.x / 2.0f) + visualBounds.offset.x + (elementSize.x / 2.0f);
        for (int i = 0; i < numColumns; i++)
        {
            xPositions[i] = xpos;
            xpos += paddingX + elementSize.x;
        }

        // Rows run top-down, starting half an element below the top edge and stepping downward.
        float ypos = (visualBounds.size.y / 2.0f) + visualBounds.offset.y - (elementSize.y / 2.0f);
        for (int i = 0; i < numRows; i++)
        {
            yPositions[i] = ypos;
            ypos -= paddingY + elementSize.y;
        }

        // Must be sized before InitializePages, which fills every slot; slot pagesToPreload holds
        // currentPage.
        pages = new GalleryPage[1 + pagesToPreload * 2];

        // initialize first page
        InitializePages();

        UpdatePageNumber();
    }

    /// <summary>
    /// Always instantiates a full new set of pages; GetPage destroys the old set before calling it.
    /// </summary>
    void InitializePages()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            // The page starts at pageNum -1, so when InitPage skips an out-of-range page number
            // the slot stays marked empty.
            pages[i] = Instantiate(pagePrefab, Vector3.zero, Quaternion.identity).GetComponent<GalleryPage>();
            pages[i].transform.parent = pageHolder.transform;
            pages[i].pageNum = -1;
            // Slot i shows page currentPage + i - pagesToPreload; with pagesToPreload 1 and
            // currentPage 0, the slots get pages -1, 0 and 1, and page -1 is skipped.
            InitPage((currentPage + i - pagesToPreload), i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // move our pages  
        targetPosition = currentPage * (betweenPagePadding + visualBounds.size.x);
        // Exponential ease: the fixed point of x = 0.9x - 0.1t is x = -t, so the holder settles at
        // minus the current page's offset. That centres the page, which InitPage placed at +page *
        // width.
        currentPosition = currentPosition * 0.9f - targetPosition * 0.1f;
        pageHolder.transform.localPosition = new Vector3(currentPosition + pagePositionOffset, pageHolder.transform.localPosition.y, pageHolder.transform.localPosition.z);

        if (fullscreenAutoMoveTo != 0)
        {
            // move image based on curve, increasing using timedelta
            pictureSlidePercent += Time.deltaTime / pictureSlideDuration;
            // Clamped so that the exact comparison below can detect the end of the slide.
            if (pictureSlidePercent >= 1.0f)
            {
                pictureSlidePercent = 1.0f;
            }

            // move gallery based on curve
            float diff = pictureSlideCurve.Evaluate(pictureSlidePercent) * (-fullscreenAutoMoveTo * ((Camera.main.orthographicSize * Camera.main.aspect * 2.0f) + paddingBetweenFullscreenAssets));
            SetHorizontalOffsets(diff);

            // if we are over, do our transition
            if (pictureSlidePercent == 1.0f)
            {
                // sets new state
                AdvanceToFullscreenImage(fullscreenAutoMoveTo);
                // Cleared after the advance; AdvanceToFullscreenImage itself resets
                // pictureSlidePercent and the offsets to 0.
                fullscreenAutoMoveTo = 0;
            }
        }
    }

    public bool HasNextPage()
    {
        // The last page index is ceil(count / per page) - 1; 13 entries at 6 per page give
        // ceil(2.17) - 1 = 2.
        return currentPage < Mathf.Ceil((float)currentSearch.Count / (float)entriesPerPage) - 1;
    }

    public bool HasPreviousPage()
    {
        return currentPage > 0;
    }

    public bool HasPreviousEntry()
    {
        // True when any unlocked entry exists before the current one in currentSearch; locked ones
        // are skipped.
        return GetPreviousUnlockedEntity(currentEntry) != -1;
    }

    public bool HasNextEntry()
    {
        return GetNextUnlockedEntity(currentEntry) != -1;
    }

    public bool AdvanceToPreviousFullscreenImage()
    {
        return AdvanceToFullscreenImage(-1);
    }

    public bool AdvanceToNextFullscreenImage()
    {
        return AdvanceToFullscreenImage(1);
    }

    // to save some annoying code. -1 means go left, 1 means go right
    private bool AdvanceToFullscreenImage(int direction)
    {
        // Moving right shifts the three-entity window: the old previous is released, the current
        // becomes previous with its animation removed, and the entity two unlocked steps ahead
        // becomes the new next. Moving left mirrors this. Returns false with no changes when no
        // unlocked entry exists in that direction.
        if (direction == 1)
        {
            // logic for next
            if (!HasNextEntry())
                return false;
            // clear the thing two over, if it exists
            if (previousEntity != null)
            {
                previousEntity.isFullscreen = false;
                previousEntity.fullscreenPercent = 0.0f;
            }
            previousEntity = GetEntity(currentEntry);
            SetAnimated(false);
            // get our new next entry
            nextEntity = GetEntity(GetNextUnlockedEntity(GetNextUnlockedEntity(currentEntry)));
            if (nextEntity != null)
            {
                nextEntity.isFullscreen = true;
                nextEntity.fullscreenPercent = 1.0f;
            }
            // set our new current entry
            currentEntry = GetNextUnlockedEntity(currentEntry);
            GetEntity(currentEntry).newGlow.enabled = false;
            GlobalAttributes.Instance.SetAttribute(fullList[currentSearch[currentEntry]].appearanceFlag, 2.0f); // if we got to here, and we've seen the previous thing, we can wipe the glow and be done with it.
        }
        else if (direction == -1)
        {
            // logic for previous
            if (!HasPreviousEntry())
                return false;
            // clear the thing two over, if it exists
            if (nextEntity != null)
            {
                nextEntity.isFullscreen = false;
                nextEntity.fullscreenPercent = 0.0f;
            }
            nextEntity = GetEntity(currentEntry);
            SetAnimated(false);
            // get our new previous entry
            previousEntity = GetEntity(GetPreviousUnlockedEntity(GetPreviousUnlockedEntity(currentEntry)));
            if (previousEntity != null)
            {
                previousEntity.isFullscreen = true;
                previousEntity.fullscreenPercent = 1.0f;
            }
            // set our new current entry
            currentEntry = GetPreviousUnlockedEntity(currentEntry);
            GetEntity(currentEntry).newGlow.enabled = false;
            GlobalAttributes.Instance.SetAttribute(fullList[currentSearch[currentEntry]].appearanceFlag, 2.0f); // if we got to here, and we've seen the previous thing, we can wipe the glow and be done with it.
        }
        else
        {
            Debug.LogWarning("Oh no, direction must be 1 or -1");
        }

        // figure out our page
        int newPage = Mathf.FloorToInt((currentEntry / entriesPerPage));
        if (newPage < currentPage)
        {
            PreviousPage();
        }
        else if (newPage > currentPage)
        {
            NextPage();
        }

        // AdvanceToFullscreenImage could also be called in UI_SlideAsset, so let's reset the number
        pictureSlidePercent = 0.0f;
        UpdateInfoBox(); // update our info
        SetFullscreenArrowsGrey();
        SetHorizontalOffsets(0.0f);
        return true;
    }

    /// <summary>
    /// Builds the entry list for page pageNum and hands it to the page object in slot pageIndex.
    /// Page numbers outside 0 to the last page return early and leave that slot as it was.
    /// </summary>
    public void InitPage(int pageNum, int pageIndex)
    {
        if(pageNum < 0 || pageNum > Mathf.Ceil((float)currentSearch.Count / (float)entriesPerPage) - 1)
        {
            return;
        }

        List<GalleryPage.PageEntry> pageEntries = new List<GalleryPage.PageEntry>();
        // Covers entries startingElement onward; the last page stops early at the end of
        // currentSearch.
        int startingElement = (pageNum * entriesPerPage);
        for (int i = startingElement; i < startingElement + entriesPerPage; i++)
        {
            if (i >= currentSearch.Count)
            {
                break;
            }
            // A per-iteration copy, because a C# for-loop variable is shared by every closure
            // created in the loop; capturing i directly would give every button the value i held
            // when the loop ended.
            int fullscreenIndex = i;

            // check if it's unlocked yet, otherwise, set it to locked
            bool visible = true;
            float currentAttrVal = 2.0f; // NotNew is default
            // An entry with an empty flag keeps the default value and is shown unless a
            // requirement fails; a flag value of 1 turns on the new-glow below.
            if(fullList[currentSearch[i]].appearanceFlag != string.Empty)
            {
                currentAttrVal = GlobalAttributes.Instance.GetAttribute(fullList[currentSearch[i]].appearanceFlag);
            }
            if(currentAttrVal == 0.0f) // Unseen
            {
                visible = false;
            }

            if(visible)
            {
                // Every requirement must pass; the first failing one hides the entry.
                foreach (EventOptionStatDependence eosd in fullList[currentSearch[i]].requirementsToAppear)
                {
                    if (!eosd.CalculateOutcome())
                    {
                        visible = false;
                        break;
                    }
                }
            }

            // Locked entries keep their name and click action but show the locked still for both
            // images; LoadFullscreen refuses them through its IsEntryUnlocked check.
            pageEntries.Add(new GalleryPage.PageEntry(currentSearch[i], fullList[currentSearch[i]].entryName,
                (visible ? fullList[currentSearch[i]].stillBackgroundPath : "Backgrounds/_Stills/Standard/Locked"),
                (visible ? fullList[currentSearch[i]].animatedBackgroundPath : "Backgrounds/_Stills/Standard/Locked"),
                () => LoadFullscreen(fullscreenIndex),
                currentAttrVal == 1.0f));
        }
        pages[pageIndex].Initialize(pageNum, pageEntries, xPositions, yPositions, elementSize);
        pages[pageIndex].gameObject.name = "Page " + pageNum;
        // Page k sits at k * (padding + bounds width) inside the holder, matching the target used
        // in Update.
        pages[pageIndex].transform.localPosition = new Vector3((betweenPagePadding + visualBounds.size.x) * pageNum, 0f, 0f);
    }

    public void SetPageHorizontalOffsets(float offset)
    {
        pagePositionOffset = offset;
    }

    public void SetHorizontalOffsets(float offset)
    {
        // The current entity moves by offset; neighbours stay one screen width plus padding to
        // either side, so all three slide together.
        GetEntity(currentEntry).horizontalOffset = offset;
        if (previousEntity != null)
        {
            previousEntity.horizontalOffset = offset - ((Camera.main.orthographicSize * Camera.main.aspect * 2.0f) + paddingBetweenFullscreenAssets);
        }
        if (nextEntity != null)
        {
            nextEntity.horizontalOffset = offset + ((Camera.main.orthographicSize * Camera.main.aspect * 2.0f) + paddingBetweenFullscreenAssets);
        }
    }

    public GalleryEntry GetGalleryEntry(int index)
    {
        // Returns null for -1, the value FindIndex gives when nothing matches, and for an index
        // past the end.
        return (fullList.Count > index && index != -1) ? fullList[index] : null;
    }

    public GalleryEntry GetGalleryEntry(string entryId)
    {
        int index = fullList.FindIndex(o => o.id == entryId);
        return GetGalleryEntry(index);
    }

    public GalleryPage GetPage(int pageNum)
    {
        // Pages outside the search range fall back to slot 0 instead of triggering a rebuild.
        if (pageNum < 0 || pageNum >= Mathf.Ceil((float)currentSearch.Count / (float)entriesPerPage))
        {
            return pages[0];
        }
        for(int i = 0; i < pages.Length; i++)
        {
            if(pages[i].pageNum == pageNum)
            {
                return pages[i];
            }
        }
        // if we're here, we need to load new pages
        for (int i = 0; i < pages.Length; i++)
        {
            Destroy(pages[i].gameObject);
        }
        currentPage = pageNum;
        InitializePages();
        if (isFullscreen)
        {
            // The shown picture's page was rebuilt, so its new instance takes over the fullscreen view.
            GalleryPageEntity current = GetEntity(currentEntry);
            current.isFullscreen = true;
            current.fullscreenPercent = 1.0f;
        }
        // The rebuilt window now holds pageNum in its centre slot, so this second call returns
        // from the search loop.
        return GetPage(pageNum);
    }

    public GalleryPageEntity GetEntity(int entryNum)
    {
        // Entry 14 at 6 per page maps to page 2, slot 2. For -1, both the page and the slot are
        // -1, so the result is null.
        int page = Mathf.FloorToInt((float)entryNum / (float)entriesPerPage);
        int entry = entryNum % entriesPerPage;
        // Only the shown picture loads pages; a neighbour outside them would move the window off it.
        if (entryNum != currentEntry && !pages.Any(p => p.pageNum == page))
        {
            return null;
        }
        // May rebuild the page window when the current entry's page is not loaded.
        GalleryPage pageGO = GetPage(page);

        if (pageGO == null || entry < 0 || entry >= pageGO.pageElements.Length) // Can technically return pages[0], which isn't the right entry, so check pageNum
        {
            return null;
        }
        return pageGO.pageElements[entry].GetComponent<GalleryPageEntity>();
    }

    public void UpdateInfoBox()
    {
        // set variables
        GalleryEntry currentEntry = fullList[currentSearch[this.currentEntry]];
        titleText.GetComponent<TextMeshPro>().text = currentEntry.entryName;
        // Builds rich text with TextMeshPro <br> breaks: commentary, then artist, then author,
        // adding a separator before a section only when earlier text exists.
        string desc = string.Empty;
        if (currentEntry.desc != string.Empty)
        {
            desc += "Commentary:<br>" + currentEntry.desc + "<br>";
        }
        if (currentEntry.artistCredit.Length > 0)
        {
            if(desc.Length > 0)
            {
                desc += "<br>";
            }
            desc += "Artist: " + currentEntry.artistCredit;
        }
        if (currentEntry.writingCredit.Length > 0)
        {
            if (desc.Length > 0)
            {
                desc += "<br>";
            }
            desc += "Author: " + currentEntry.writingCredit;
        }

        TextMeshPro descText = descriptionText.GetComponent<TextMeshPro>();
        descText.text = desc;
        // The mesh is rebuilt first so that preferredHeight reflects the new text before the rect
        // and the collider are resized to it.
        descText.ForceMeshUpdate();
        descText.rectTransform.sizeDelta = new Vector2(descText.rectTransform.sizeDelta.x, descText.preferredHeight); // for some reason preferred height isn't changing rect transform, so do that manually
        BoxCollider2D bc2d = descriptionText.GetComponent<BoxCollider2D>();
        bc2d.size = new Vector2(bc2d.size.x, descText.preferredHeight); // set text height to fit to text
        descText.ForceMeshUpdate();

        // Runs after the collider has taken the new text height.
        scrollBar.SetValues();
        UpdateAnimationButton();
    }

    public void UpdateAnimationButton()
    {
        // Leaves exactly one of the three sprite groups enabled: disabled when the entry has no
        // animated version, otherwise opened or closed according to the entity's isAnimated.
        if (fullList[currentSearch[currentEntry]].animatedBackgroundPath == string.Empty)
        {
            foreach (SpriteRenderer i in animateButtonDisabled)
            {
                i.enabled = true;
            }
            foreach (SpriteRenderer i in animateButtonClosed)
            {
                i.enabled = false;
            }
            foreach (SpriteRenderer i in animateButtonOpened)
            {
                i.enabled = false;
            }
        }
        else
        {
            foreach (SpriteRenderer i in animateButtonDisabled)
            {
                i.enabled = false;
            }
            if (GetEntity(currentEntry).isAnimated)
            {
                foreach (SpriteRenderer i in animateButtonClosed)
                {
                    i.enabled = false;
                }
                foreach (SpriteRenderer i in animateButtonOpened)
                {
                    i.enabled = true;
                }
            }
            else
            {
                foreach (SpriteRenderer i in animateButtonClosed)
                {
                    i.enabled = true;
                }
                foreach (SpriteRenderer i in animateButtonOpened)
                {
                    i.enabled = false;
                }
            }
        }
    }

    public void LoadFullscreen(int entryNum)
    {
        // Ignored while already fullscreen or when the entry is locked.
        if (isFullscreen)
        {
            return;
        }

        if (!IsEntryUnlocked(entryNum))
        {
            return;
        }

        // set arrow panel 
        leftArrowPanel.isEnabled = true;
        rightArrowPanel.isEnabled = true;

        // set current entry
        GetEntity(entryNum).isFullscreen = true;
        GetEntity(entryNum).horizontalOffset = 0.0f;
        currentEntry = entryNum;
        previousEntity = GetEntity(GetPreviousUnlockedEntity(currentEntry));
        nextEntity = GetEntity(GetNextUnlockedEntity(currentEntry));
        isFullscreen = true; // not tweaking to show the fullscreen UI yet, so prevent it from being clicked
        // Invoke calls by method name, so renaming OpenFullscreenUI breaks this call without a
        // compile error; the 1-second delay matches the click blocker below.
        Invoke("OpenFullscreenUI", 1.0f);
        clickBlocker.SetTimeMax(1.0f);

        // update info on canvas
        UpdateInfoBox();

        SetFullscreenArrowsGrey();
    }

    // Opens the fullscreen UI
    private void OpenFullscreenUI()
    {
        fullscreenUI.isActive = true;
        showFullscreenPaddingImages = true;
        GetEntity(currentEntry).newGlow.enabled = false;
        GlobalAttributes.Instance.SetAttribute(fullList[currentSearch[this.currentEntry]].appearanceFlag, 2.0f); // new -> notNew

        // enable previous/next entries
        previousEntity = GetEntity(GetPreviousUnlockedEntity(currentEntry));
        if (previousEntity)
        {
            previousEntity.isFullscreen = true;
            previousEntity.fullscreenPercent = 1.0f;
            previousEntity.horizontalOffset = -((Camera.main.orthographicSize * Camera.main.aspect * 2.0f) + paddingBetweenFullscreenAssets);
        }
        nextEntity = GetEntity(GetNextUnlockedEntity(currentEntry));
        if (nextEntity)
        {
            nextEntity.isFullscreen = true;
            nextEntity.fullscreenPercent = 1.0f;
            nextEntity.horizontalOffset = ((Camera.main.orthographicSize * Camera.main.aspect * 2.0f) + paddingBetweenFullscreenAssets);
        }


        fullscreenInteraction.SetOn(true);
    }

    public void ToggleFullscreenUI()
    {
        if (isFullscreen)
        {
            // Hides or shows the fullscreen overlay without leaving fullscreen; does nothing
            // outside fullscreen.
            fullscreenUI.isActive = !fullscreenUI.isActive;
        }
    }

    // return -1 if no unlocked one exists
    public int GetPreviousUnlockedEntity(int currentEntityNum)
    {
        // Recursive backward scan. For example, with entries 1 and 2 locked and the current entry
        // at 3, it tries 2, then 1, and returns 0 if that one is unlocked.
        currentEntityNum--;
        if (currentEntityNum < 0)
        {
            return -1;
        }
        if (IsEntryUnlocked(currentEntityNum))
        {
            return currentEntityNum;
        }
        return GetPreviousUnlockedEntity(currentEntityNum);
    }

    public int GetNextUnlockedEntity(int currentEntityNum)
    {
        // Recursive forward scan that returns -1 once it passes the last position in
        // currentSearch.
        currentEntityNum++;
        if (currentEntityNum >= currentSearch.Count)
        {
            return -1;
        }
        if (IsEntryUnlocked(currentEntityNum))
        {
            return currentEntityNum;
        }
        return GetNextUnlockedEntity(currentEntityNum);
    }

    /// <summary>
    /// entryNum is a position in currentSearch. Uses the same visibility test as InitPage: an
    /// attribute value of 0 or any failed requirement locks the entry.
    /// </summary>
    public bool IsEntryUnlocked(int entryNum)
    {
        bool visible = true;
        float currentAttrVal = 1.0f;
        if (fullList[currentSearch[entryNum]].appearanceFlag != string.Empty)
        {
            currentAttrVal = GlobalAttributes.Instance.GetAttribute(fullList[currentSearch[entryNum]].appearanceFlag);
        }
        if (currentAttrVal == 0.0f) // Unseen
        {
            visible = false;
        }

        if (visible)
        {
            foreach (EventOptionStatDependence eosd in fullList[currentSearch[entryNum]].requirementsToAppear)
            {
                if (!eosd.CalculateOutcome())
                {
                    visible = false;
                    break;
                }
            }
        }

        return visible;
    }

    public void SwitchVersion()
    {
        // Toggles only entries that have an animated version; the button sprites are refreshed
        // either way.
        if (fullList[currentSearch[currentEntry]].animatedBackgroundPath != string.Empty)
        {
            GalleryPageEntity gpe = GetEntity(currentEntry);
            SetAnimated(!gpe.isAnimated);
            clickBlocker.SetTimeMax(0.5f);
        }
        UpdateAnimationButton();
    }

    // call via event handler from UI
    public void SetAnimated(bool setAnimated)
    {
        // Acts on the shown entity; AdvanceToFullscreenImage calls this with false before moving,
        // so the picture leaving the centre stops animating.
        GalleryPageEntity gpe = GetEntity(currentEntry);
        if (setAnimated)
        {
            gpe.AddAnimation();
        }
        else
        {
            gpe.RemoveAnimation();
        }
    }

    public void UnloadFullscreen()
    {
        if (!isFullscreen)
        {
            return;
        }
        // Reverses LoadFullscreen and OpenFullscreenUI: hides the arrows and the overlay and
        // returns all three entities to their page slots with zero offsets.
        showFullscreenPaddingImages = false;
        leftArrowPanel.isEnabled = false;
        rightArrowPanel.isEnabled = false;
        GetEntity(currentEntry).isFullscreen = false;
        fullscreenUI.isActive = false;
        isFullscreen = false;

        // clear last and next, pls see ya
        if (previousEntity)
        {
            previousEntity.isFullscreen = false;
            previousEntity.fullscreenPercent = 0.0f;
            previousEntity.horizontalOffset = 0.0f;
        }
        if (nextEntity)
        {
            nextEntity.isFullscreen = false;
            nextEntity.fullscreenPercent = 0.0f;
            nextEntity.horizontalOffset = 0.0f;
        }

        clickBlocker.SetTimeMax(1.0f);
        fullscreenInteraction.SetOn(false);
    }

    // an event for a next button on the screen
    public void NextEntry()
    {
        if (GetNextUnlockedEntity(currentEntry) == -1)
        {
            return;
        }
        // Only starts the slide; Update advances pictureSlidePercent and calls
        // AdvanceToFullscreenImage when it reaches 1.
        fullscreenAutoMoveTo = 1;
        // Clicks stay blocked for the length of the slide.
        clickBlocker.SetTimeMax(pictureSlideDuration);
    }

    // an event for a prev button on the screen
    public void PreviousEntry()
    {
        if (GetPreviousUnlockedEntity(currentEntry) == -1)
        {
            return;
        }
        fullscreenAutoMoveTo = -1;
        clickBlocker.SetTimeMax(pictureSlideDuration);
    }

    public void SetArrowsGrey()
    {
        // left arrow sprite
        if (currentPage <= 0)
        {
            leftArrowSprite.SetActive(false);
            leftArrowSpriteGrey.enabled = true;
        }
        else
        {
            leftArrowSprite.SetActive(true);
            leftArrowSpriteGrey.enabled = false;
        }

        // right arrow sprite
        if (currentPage >= Mathf.Ceil((float)currentSearch.Count() / entriesPerPage) - 1)
        {
            rightArrowSprite.SetActive(false);
            rightArrowSpriteGrey.enabled = true;
        }
        else
        {
            rightArrowSprite.SetActive(true);
            rightArrowSpriteGrey.enabled = false;
        }
    }

    public void SetFullscreenArrowsGrey()
    {

        // left arrow sprite
        if (GetPreviousUnlockedEntity(currentEntry) == -1)
        {
            leftFullscreenArrowSprite.SetActive(false);
            leftFullscreenArrowSpriteGrey.enabled = true;
        }
        else
        {
            leftFullscreenArrowSprite.SetActive(true);
            leftFullscreenArrowSpriteGrey.enabled = false;
        }

        // right arrow sprite
        if (GetNextUnlockedEntity(currentEntry) == -1)
        {
            rightFullscreenArrowSprite.SetActive(false);
            rightFullscreenArrowSpriteGrey.enabled = true;
        }
        else
        {
            rightFullscreenArrowSprite.SetActive(true);
            rightFullscreenArrowSpriteGrey.enabled = false;
        }

    }

    public void UpdatePageNumber()
    {
        // For example, currentPage 0 with 13 entries at 6 per page shows "Page 1 of 3".
        pageText.GetComponent<TextMeshPro>().text = "Page " + (currentPage + 1) + " of " + Mathf.Ceil((float)currentSearch.Count / (float)entriesPerPage);
        SetArrowsGrey();
    }

    public void NextPage()
    {
        if (currentPage >= Mathf.Ceil((float)currentSearch.Count / (float)entriesPerPage) - 1)
        {
            return;
        }
        clickBlocker.SetTimeMax(0.5f);
        // Rotates the window left: the leftmost page object is reused as the new rightmost and
        // refilled with page currentPage + pagesToPreload after the increment. With pagesToPreload
        // 1 and pages 0, 1 and 2 loaded, moving to page 2 refills the old page-0 object with page
        // 3.
        GalleryPage newLeftPage = pages[0];
        for(int i = 0; i < pages.Length - 1; i++)
        {
            pages[i] = pages[i + 1];
        }
        pages[pages.Length - 1] = newLeftPage;

        currentPage++;
        InitPage(currentPage + pagesToPreload, pages.Length-1);
        UpdatePageNumber();
    }

    public void PreviousPage()
    {
        if (currentPage <= 0)
        {
            return;
        }

        clickBlocker.SetTimeMax(0.5f);
        // Mirror of NextPage: the rightmost page object becomes the leftmost and is refilled with
        // page currentPage - pagesToPreload.
        GalleryPage newRightPage = pages[pages.Length - 1];
        for (int i = pages.Length - 1; i >= 1; i--)
        {
            pages[i] = pages[i - 1];
        }
        pages[0] = newRightPage;

        currentPage--;
        InitPage(currentPage - pagesToPreload, 0);
        UpdatePageNumber();
    }

    // Given a list of tags, return the ID of gallery entries that correspond to those tags
    public List<int> SearchForTags(List<string> searchTerms, bool containsAny = false)
    {
        // With containsAny false, the result starts as every index and is intersected with each
        // term's matches, so all terms are required. With true, it starts empty and takes the
        // union, so any term is enough. An empty term list therefore gives all entries or none.
        List<int> currentList = new List<int>();

        // Prep our lists per search term
        List<List<int>> searchResults = new List<List<int>>();
        foreach (string term in searchTerms)
        {
            searchResults.Add(SearchForTag(term));
        }

        // if we don't want everything, add everything to a list
        if (!containsAny)
        {
            currentList = new List<int>(fullList.Count);
            for (int i = 0; i < fullList.Count; i++)
            {
                currentList.Add(i);
            }
        }

        // go over everything, compare it to what's in the list.
        for (int i = 0; i < searchTerms.Count; i++)
        {
            if (containsAny)
            {
                // LINQ Union keeps the order of the existing list and appends new indices, so the
                // results group by term: [3, 5] followed by [1] gives 3, 5, 1.
                currentList = currentList.Union(searchResults[i]).ToList();
            }
            else
            {
                currentList = currentList.Intersect(searchResults[i]).ToList();
            }
        }
        return currentList;
    }

    // returns a list of ints corresponding to entries in fulllist
    public List<int> SearchForTag(string term)
    {
        // Indices come out ascending because fullList is scanned in order.
        List<int> newList = new List<int>();
        for(int i = 0; i < fullList.Count; i++)
        {
            if(fullList[i].tags.Contains(term))
            {
                newList.Add(i);
            }
        }
        return newList;
    }
}
