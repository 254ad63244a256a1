/*
 * Attaches a store product ID to a GameObject that must also carry a UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class IAPPriceText : MonoBehaviour
{
    public string productId;
}
