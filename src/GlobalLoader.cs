using UnityEngine;

public class GlobalLoader : MonoBehaviour
{
    public GameObject newGameButton;
    public GameObject loadGameButton;
    public GameObject galleryButton;

    public Color lockedSelectionColor;

    public bool hideGallery;

    public bool hasSave;



    private void Start()
    {
        FillOutMainMenuOptions();
    }

    private void Update()
    {
        // Re-applies the locked colour every frame while no save exists.
        if (!hasSave)
        {
            loadGameButton.GetComponentInChildren<SpriteRenderer>().color = lockedSelectionColor;
        }
    }


    public void FillOutMainMenuOptions()
    {
        SaveAndLoad.GlobalDataLoad();
        // Loading has to happen before HasSaveState can report the CURRENT_STATE slot.
        SaveAndLoad.LoadGame("/savedGame.gt", false, "CURRENT_STATE");

        //Locked features! We need to check the GlobalLoader to see if you have a save state. If not, hide it and put it darker grey
        hasSave = SaveAndLoad.HasSaveState("CURRENT_STATE");

        if (!hasSave)
        {
            // Without a save, New Game skips confirmation, and Load Game loses its collider so it
            // cannot be clicked.
            Destroy(newGameButton.GetComponent<RequiresConfirmation>());
            Destroy(loadGameButton.GetComponent<BoxCollider>());
            loadGameButton.GetComponentInChildren<SpriteRenderer>().color = lockedSelectionColor;
        }

        if (hideGallery)
        {
            // Gallery is locked the same way as Load Game.
            Destroy(galleryButton.GetComponent<BoxCollider>());
            galleryButton.GetComponentInChildren<SpriteRenderer>().color = lockedSelectionColor;
        }
    }
}
