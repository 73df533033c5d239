// The game's one scene and the prefabs that the code loads by path, built in code as the scene and
// prefab files would hold them: only the objects, components and inspector fields that src/ reads.
using UnityEngine;

public static class Scene
{
    public static void RegisterPrefabs()
    {
    }

    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }
}
