using UnityEngine;

public class CursorSprite : MonoBehaviour
{
    public Texture2D cursor;

    // Start is called before the first frame update
    void Start()
    {
        // The hotspot is the texture's top-left corner.
        Cursor.SetCursor(cursor, new Vector2(0, 0), CursorMode.Auto);
    }
}
