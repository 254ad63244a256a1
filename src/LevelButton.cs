/*
 * One entry in the level-select grid, with fields filled by LevelSelectManager. A click plays the
 * click sound when one is set and records levelNum as the focused level through LevelUtil.
 * SetSelected swaps the background between the normal and selected sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
	public Text levelText;
	public Image bossImage;
	public int levelNum;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public GameObject lockedOverlay;
	public GameObject lockedImage;
	public AudioSource clickSound;
	public Image backgroundImage;
	public Sprite normalSprite;
	public Sprite selectedSprite;

	public void OnClick()
	{
		float clipLength = 0f;
		if( clickSound != null )
		{
			clipLength = clickSound.clip.length;
			clickSound.PlayOneShot( clickSound.clip );
		}
		// Only records the choice; the level is loaded later from the focused level.
		LevelUtil.SetFocusLevel( levelNum );
	}

	public void SetSelected(bool selected)
	{
		if( selected )
		{
			backgroundImage.sprite = selectedSprite;
		}
		else
		{
			backgroundImage.sprite = normalSprite;
		}
	}
}
