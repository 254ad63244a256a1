using UnityEngine;

/// <summary>
/// A muzzle flash of the controls guide, shown while the auto-shoot stage is held.
/// </summary>
public class AutoShootImage : MonoBehaviour {

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public bool isHidden() {
        return !gameObject.activeSelf;
    }
}
