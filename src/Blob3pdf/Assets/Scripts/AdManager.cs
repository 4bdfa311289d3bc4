/*
 * Keeps the last started instance in a static field and shows Unity Ads placements by name.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour {
    public static AdManager instance;
    void Start () {
        instance = this;
    }

    public void ShowAd (string placement) {
        Advertisement.Show(placement);
    }
}
