/*
 * Writes player attributes from a list of influences on Start, on destroy or both, then removes
 * itself unless persistent.
 */
using UnityEngine;

public class SetAttribute : MonoBehaviour
{
    public EventOptionStatInfluence[] Influence = null;
    public bool doOnStart = true;
    public bool doOnDestroy = false;
    public bool persistent = false;

    void Start()
    {
        if (doOnStart) SetAttributes();
    }

    public void SetAttributes() {
        for (int i = 0; i < Influence.Length; i++)
        {
            // Entries whose stat_influencer starts with a comma are skipped.
            if (Influence[i].stat_influencer.StartsWith(","))
            {
                continue;
            }

            // Sets the stat straight to stat_influence; stat_behavior isn't read here.
            PlayerAttributes.Instance.SetAttribute(Influence[i].stat, Influence[i].stat_influence);
        }

        // With doOnDestroy also set, this Destroy triggers OnDestroy, which applies the list a
        // second time.
        if (!persistent) Destroy(this);
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnDestroy()
    {
        if (doOnDestroy) SetAttributes();
    }
}
