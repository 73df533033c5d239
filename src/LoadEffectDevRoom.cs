/*
 * Destroys any effect already spawned, then instantiates the given prefab at this object's
 * position and rotation.
 */
using UnityEngine;

public class LoadEffectDevRoom : MonoBehaviour
{
    public GameObject currentLoadedFX;

    public void LoadEffect(GameObject prefabFXToLoad)
    {
        if (currentLoadedFX != null)
        {
            Destroy(currentLoadedFX);
        }

        currentLoadedFX = Instantiate(prefabFXToLoad, transform.position, transform.rotation);
    }
}
