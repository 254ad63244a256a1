using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hands the battle canvas's panels and texts to the objects that look them up.
/// </summary>
public class CanvasProvider : MonoBehaviour {
    public StartEndPanel startEndPanel;
    public MessagePanel messagePanel;
    public LoadingImage loadingImage;
    public ZoomScopeOverlay zoomScopeOverlay;
    public Text bossCountText;

    public StartEndPanel GetStartEndPanel() {
        return startEndPanel;
    }

    public MessagePanel GetMessagePanel() {
        return messagePanel;
    }

    public LoadingImage GetLoadingImage() {
        return loadingImage;
    }

    public ZoomScopeOverlay GetZoomScopeOverlay() {
        return zoomScopeOverlay;
    }

    public Text GetBossCountText() {
        return bossCountText;
    }
}
