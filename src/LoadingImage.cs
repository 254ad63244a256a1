/*
 * Unity component that holds one Image reference and has no behavior.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingImage : MonoBehaviour {

    /// <summary>
    /// Public, so Unity serializes it and it can be set in the Inspector.
    /// </summary>
    public Image loadingProgress;
}
