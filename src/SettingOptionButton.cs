/*
 * Shows a button as selected or not by recoloring its background and label. Selected uses the
 * reddish tint with white text; unselected uses white with dark gray text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingOptionButton : MonoBehaviour {
    private bool        isSelected;

    private Color       selectedColor       = new Color(1, 0.5f, 0.46f);
    private Color       normalColor         = new Color(1, 1, 1);
    private Color       selectedTextColor   = new Color(1, 1, 1);
    private Color       normalTextColor     = new Color(0.2f, 0.2f, 0.2f);
	// Use this for initialization
	void Start () 
    {
        UpdateUI();
	}

    public void SetSelected(bool val)
    {
        isSelected  = val;

        // Applies immediately, so this works whether it is called before or after Start.
        UpdateUI();    
    }

    private void UpdateUI()
    {
        Button              button  = GetComponent<Button>();
        ColorBlock          block   = button.colors;

        // Normal, highlighted and pressed all get the same color, so hover and press do not change
        // the look.
        block.normalColor       = isSelected? selectedColor : normalColor;
        block.highlightedColor  = isSelected? selectedColor : normalColor;
        block.pressedColor      = isSelected? selectedColor : normalColor;

        button.colors           = block;

        // Uses the first Text found under the button as its label.
        Text                text    = GetComponentInChildren<Text>();

        text.color              = isSelected ? selectedTextColor : normalTextColor;
    }
}
