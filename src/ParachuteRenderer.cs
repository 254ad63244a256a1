/*
 * Toggles the canopy's own MeshRenderer; Parachute reaches it through GetComponentInChildren.
 */
using UnityEngine;

public class ParachuteRenderer : MonoBehaviour
{
    public void Hide()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    public void Show()
    {
        GetComponent<MeshRenderer>().enabled = true;
    }
}
