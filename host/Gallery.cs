// The gallery: the Gallery event prefab that the main menu opens, with its pages, its fullscreen
// view and the way back, as the prefab file would hold it.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public static class GalleryScreens
{
    /// <summary>
    /// Registers two builders by path: the Gallery screen and the locked still, which is built
    /// inline with an empty sprite and a "Locked" text label.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterPrefab("Gallery", BuildGallery);
        // The locked still: the lock drawn over a picture not yet seen.
        EngineHost.RegisterPrefab("Backgrounds/_Stills/Standard/Locked", () => {
            GameObject go = Scene.Make("Locked");
            go.AddComponent<SpriteRenderer>();
            Scene.Text("Label", go.transform, "Locked");
            return go;
        });
    }

    /// <summary>Gallery: GalleryManager with its page prefab, page arrows and number, the fullscreen view with its info box, and Back.</summary>
    static GameObject BuildGallery()
    {
        GameObject root = Scene.Make("Gallery");
        GalleryManager gallery = root.AddComponent<GalleryManager>();
        // Two columns by one row gives each page two entries; each entry is 3 by 2, matching the
        // entry colliders in BuildPage, so the two entries span 6, inside the 8-wide page bounds.
        gallery.useXML = true;
        gallery.numColumns = 2;
        gallery.numRows = 1;
        gallery.elementSize = new Vector2(3f, 2f);
        gallery.pagesToPreload = 1;
        gallery.paddingBetweenFullscreenAssets = 1f;
        // The page built by BuildPage, along with its entry template, is handed over as the page
        // prefab, so every page follows that one layout.
        gallery.pagePrefab = BuildPage();
        gallery.pageHolder = Scene.Make("Pages", root.transform);
        GameObject bounds = Scene.Make("PageBounds", root.transform);
        gallery.visualBounds = bounds.AddComponent<BoxCollider2D>();
        gallery.visualBounds.size = new Vector2(8f, 3f);
        // The field holds the text's GameObject, not the TextMeshPro component itself.
        gallery.pageText = Scene.Text("PageNumber", root.transform).gameObject;

        // This one local is reused by each Arrow call, so its value must be stored in the matching
        // grey field before the next call overwrites it.
        SpriteRenderer grey;
        UI_Button previous = Arrow("PreviousPage", root.transform, "< Page", new Vector3(-5f, 0f, 0f), out gallery.leftArrowSprite, out grey);
        gallery.leftArrowSpriteGrey = grey;
        // The target method is named by a string, so it must match a method on GalleryManager; the
        // compiler does not check it.
        previous.OnClick.AddPersistentCall(gallery, "PreviousPage");
        UI_Button next = Arrow("NextPage", root.transform, "Page >", new Vector3(5f, 0f, 0f), out gallery.rightArrowSprite, out grey);
        gallery.rightArrowSpriteGrey = grey;
        next.OnClick.AddPersistentCall(gallery, "NextPage");

        // A 16 by 10 collider spanning the view carries the fullscreen interaction component.
        GameObject drag = Scene.Make("DragArea", root.transform);
        drag.AddComponent<BoxCollider2D>().size = new Vector2(16f, 10f);
        gallery.fullscreenInteraction = drag.AddComponent<GalleryFullscreenInteraction>();

        // The wall starts inactive so clicks pass; the timer's countdown start raises it and its
        // timeout drops it, so clicks are blocked only while the timer runs.
        GameObject blocker = Scene.Make("ClickBlocker", root.transform);
        gallery.clickBlocker = blocker.AddComponent<DurationTimer>();
        GameObject wall = Scene.Make("Blocker", blocker.transform);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(16f, 10f);
        wall.SetActive(false);
        gallery.clickBlocker.onCountdownStart.AddPersistentCall(wall, "SetActive", true);
        gallery.clickBlocker.onTimeout.AddPersistentCall(wall, "SetActive", false);

        BuildFullscreen(gallery, root.transform);
        // Back leads to the MainMenu screen through Scene.LeadsTo.
        Scene.LeadsTo(Scene.Button("Back", root.transform, "Back", new Vector3(0f, -4f, 0f)), "MainMenu");
        return root;
    }

    /// <summary>The fullscreen view's controls: shown while the fullscreen UI is active.</summary>
    static void BuildFullscreen(GalleryManager gallery, Transform parent)
    {
        // The controls start hidden and follow the fullscreen UI element: its activate event shows
        // them and its deactivate event hides them again.
        GameObject ui = Scene.Make("FullscreenUI", parent);
        gallery.fullscreenUI = ui.AddComponent<UI_Element>();
        GameObject controls = Scene.Make("Controls", ui.transform);
        controls.SetActive(false);
        gallery.fullscreenUI.OnActivate.AddPersistentCall(controls, "SetActive", true);
        gallery.fullscreenUI.OnDeactivate.AddPersistentCall(controls, "SetActive", false);

        SpriteRenderer grey;
        // The left panel moves in x from -7 to -5 and the right from 7 to 5; each panel's arrow
        // sits at the panel's origin and moves with it.
        gallery.leftArrowPanel = Panel("LeftPanel", controls.transform, -7f, -5f);
        Arrow("PreviousEntry", gallery.leftArrowPanel.transform, "< Picture", Vector3.zero, out gallery.leftFullscreenArrowSprite, out grey).OnClick.AddPersistentCall(gallery, "PreviousEntry");
        gallery.leftFullscreenArrowSpriteGrey = grey;
        gallery.rightArrowPanel = Panel("RightPanel", controls.transform, 7f, 5f);
        Arrow("NextEntry", gallery.rightArrowPanel.transform, "Picture >", Vector3.zero, out gallery.rightFullscreenArrowSprite, out grey).OnClick.AddPersistentCall(gallery, "NextEntry");
        gallery.rightFullscreenArrowSpriteGrey = grey;

        GameObject info = Scene.Make("InfoBox", controls.transform);
        info.transform.localPosition = new Vector3(0f, -3f, 0f);
        gallery.titleText = Scene.Text("Title", info.transform).gameObject;
        // The description has a collider and is the scroll bar's list container, and the 6 by 1
        // View object is its item bounds, so longer text scrolls within that box.
        TextMeshPro description = Scene.Text("Description", info.transform);
        description.gameObject.AddComponent<BoxCollider2D>();
        gallery.descriptionText = description.gameObject;
        GameObject view = Scene.Make("View", info.transform);
        view.AddComponent<BoxCollider2D>().size = new Vector2(6f, 1f);
        GameObject bar = Scene.Make("ScrollBar", info.transform);
        bar.AddComponent<SpriteRenderer>();
        bar.AddComponent<BoxCollider2D>();
        gallery.scrollBar = bar.AddComponent<UI_MenuScroll>();
        gallery.scrollBar.listContainer = description.gameObject;
        gallery.scrollBar.itemBounds = view;
        // The bar serves as both the scroll container and the scroll bounds, and the Handle child
        // is the part that moves.
        gallery.scrollBar.scrollContainer = bar;
        gallery.scrollBar.scrollBounds = bar;
        gallery.scrollBar.scrollHandle = Scene.Make("Handle", bar.transform);
        gallery.scrollBar.scrollHandle.AddComponent<BoxCollider2D>();

        // Animate calls SwitchVersion; its three sprite lists, one renderer each, are for the
        // disabled, play and stop states.
        UI_Button animate = Scene.Button("Animate", controls.transform, "Animate", new Vector3(4f, -4f, 0f));
        animate.OnClick.AddPersistentCall(gallery, "SwitchVersion");
        gallery.animateButtonDisabled = new List<SpriteRenderer> { Scene.Make("NoAnimation", animate.transform).AddComponent<SpriteRenderer>() };
        gallery.animateButtonClosed = new List<SpriteRenderer> { Scene.Make("Play", animate.transform).AddComponent<SpriteRenderer>() };
        gallery.animateButtonOpened = new List<SpriteRenderer> { Scene.Make("Stop", animate.transform).AddComponent<SpriteRenderer>() };
        Scene.Button("CloseFullscreen", controls.transform, "Close", new Vector3(-4f, -4f, 0f)).OnClick.AddPersistentCall(gallery, "UnloadFullscreen");
    }

    /// <summary>GalleryPage: a page of entries, each a GalleryPageEntity whose button opens it fullscreen.</summary>
    static GameObject BuildPage()
    {
        GameObject page = Scene.Make("GalleryPage");
        GalleryPage gp = page.AddComponent<GalleryPage>();
        gp.entryHolder = Scene.Make("Entries", page.transform);

        // The entry template has no parent; it is stored on the page as pageElementPrefab rather
        // than placed in the Entries holder.
        GameObject element = Scene.Make("GalleryEntry");
        GalleryPageEntity entity = element.AddComponent<GalleryPageEntity>();
        entity.collider = element.AddComponent<BoxCollider2D>();
        entity.collider.size = new Vector2(3f, 2f);
        entity.transitionTime = 0.5f;
        entity.fullscreenScale = 3f;
        // The Entry child has its own 3 by 2 collider and a UI_Button, with its name label inside
        // it.
        GameObject button = Scene.Make("Entry", element.transform);
        button.AddComponent<BoxCollider2D>().size = new Vector2(3f, 2f);
        button.AddComponent<UI_Button>();
        Scene.Text("Name", button.transform);
        // Separate holders keep the still and the animated version apart, and the animated one has
        // a UI_Element to show or hide it.
        entity.stillHolder = Scene.Make("Still", element.transform);
        entity.animatedHolder = Scene.Make("Animated", element.transform);
        entity.animatedRenderer = entity.animatedHolder.AddComponent<UI_Element>();
        entity.leftPadding = Scene.Make("LeftPadding", element.transform).AddComponent<SpriteRenderer>();
        entity.rightPadding = Scene.Make("RightPadding", element.transform).AddComponent<SpriteRenderer>();
        entity.newGlow = Scene.Make("NewGlow", element.transform).AddComponent<SpriteRenderer>();
        gp.pageElementPrefab = element;
        return page;
    }

    /// <summary>An arrow button: its arrow (with the label) shows while it leads somewhere, else its grey arrow.</summary>
    static UI_Button Arrow(string name, Transform parent, string label, Vector3 position, out GameObject arrow, out SpriteRenderer grey)
    {
        GameObject go = Scene.Make(name, parent);
        go.transform.localPosition = position;
        // Unlike the other controls here, this uses a 3D BoxCollider, 1.5 by 1 with a depth of
        // 0.1.
        go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 0.1f);
        UI_Button button = go.AddComponent<UI_Button>();
        // The label is placed under the arrow object itself, so it shows and hides together with
        // that sprite.
        arrow = Scene.Make("Arrow", go.transform);
        arrow.AddComponent<SpriteRenderer>();
        Scene.Text("Label", arrow.transform, label);
        // The grey sprite is a sibling of the arrow, not a child, so hiding the arrow does not
        // hide the grey sprite.
        grey = Scene.Make("ArrowGrey", go.transform).AddComponent<SpriteRenderer>();
        return button;
    }

    /// <summary>A side panel of the fullscreen view: it slides in from off the screen while the view is open.</summary>
    static ToggleTransformation Panel(string name, Transform parent, float from, float to)
    {
        ToggleTransformation panel = Scene.Make(name, parent).AddComponent<ToggleTransformation>();
        // Only translation along x is enabled, and a toggle lerps over 0.5 s.
        panel.enableXTranslation = true;
        panel.lerpTime = 0.5f;
        // The curve runs from "from" at 0 to "to" at 1; for the left panel, halfway gives x = -6.
        panel.xTranslation = AnimationCurve.Linear(0f, from, 1f, to);
        return panel;
    }
}
