/*
 * Spawns particle effects from Resources prefabs through a static instance. The building effects
 * are parented to the given building at scale one and a fixed local offset, so they move with it.
 */
using UnityEngine;

public class EffectManager : MonoBehaviour {

    public static EffectManager _sharedInstance;

    // Use this for initialization
    void Awake () {
        _sharedInstance = GetComponent<EffectManager>();
    }

    public void PlayFireWork()
    {
        // Instantiated with no parent and no position change.
        Object.Instantiate(Resources.Load("Prefabs/Effects/Fireworks"));
    }
    public void PlayBlackhole(BuildingController building)
    {
        GameObject effect = (GameObject) Instantiate(Resources.Load("Prefabs/Effects/SpaceAge_Tear_InGame"));
        effect.name = "Blackhole";
        effect.transform.SetParent(building.transform);
        effect.transform.localScale = Vector3.one;
        effect.transform.localPosition = new Vector3(0f, 0.638f, 0f);
        effect.GetComponent<ParticleSystem>().Play();
    }

    public void PlayPyramid(BuildingController building)
    {
        GameObject effect = (GameObject) Instantiate(Resources.Load("Prefabs/Effects/EgyptAge_Tear_16"));
        effect.name = "Pyramid";
        effect.transform.SetParent(building.transform);
        effect.transform.localScale = Vector3.one;
        effect.transform.localPosition = new Vector3(0f, -0.3f, 0f);
        // Plays the first two particle systems found under the effect. The prefab must hold at
        // least two, or the indexing throws.
        for (int i = 0; i < 2; i++)
            effect.GetComponentsInChildren<ParticleSystem>()[i].Play();
    }

    void OnDestroy()
    {
        _sharedInstance = null;
    }

}
