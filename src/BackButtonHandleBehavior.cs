using UnityEngine;

/// <summary>
/// Base of the scene's back key handler. BackButtonInterceptor asks it first; when it returns
/// false the quit dialog is shown, and a cancel of that dialog calls OnBackButtonCancelled.
/// </summary>
public class BackButtonHandleBehavior : MonoBehaviour {

    /// <summary>
    /// True when the back press was handled here.
    /// </summary>
    public virtual bool HandleBackButton() {
        return false;
    }

    public virtual void OnBackButtonCancelled() {
    }
}
