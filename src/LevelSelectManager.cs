/*
 * Builds the level-select grid in Start. Level 1 is unlocked first, then 30 Level records take
 * their unlock state from PrefUtil, then a button is instantiated for each and parented into
 * gridPanels five per panel. The button for the saved current level is preselected and focused. A
 * click moves the selection and focuses that level. The Go button waits for the click sound, then
 * opens the guide menu scene the first time or asks LevelUtil to start the battle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectManager : MonoBehaviour
{
	public GameObject buttonPrefab;
	public Transform[] gridPanels;
    public GameObject loading;
    public Image loadingProgressImage;

    private LevelButton selectedButton;

	List<Level> levelList = new List<Level>();
	private int TOTAL_LEVEL_COUNT = 30;
	private int LEVEL_PER_PAGE_COUNT = 5;

	[Serializable]
	public class Level
	{
		public int levelNum;
		public string levelText;
		public int unLocked = 0;
		public bool isInteracterable;
		public Button.ButtonClickedEvent onClickEvent;
	}

	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Makes sure level 1 is playable on a first run.
		PrefUtil.GetInstance().SetLevelUnlocked( 1 );
		CreateLevels();
		CreateButtons();
	}

	private void CreateLevels()
	{
		for( int i = 0; i < TOTAL_LEVEL_COUNT; i++ )
		{
			Level level = new Level();
			level.levelText = ( i + 1 ).ToString();
			level.levelNum = i + 1;
			if( PrefUtil.GetInstance().IsUnlockedLevel( i + 1 ) )
			{
				level.unLocked = 1;
				level.isInteracterable = true;
			}
			levelList.Add( level );
		}
	}

	void CreateButtons()
	{
	    int currentLevel = LevelUtil.GetCurrentLevel();
        for ( int buttonCount = 0; buttonCount < levelList.Count; buttonCount++ )
		{
			Level level = levelList[buttonCount];
			GameObject bttn = Instantiate( buttonPrefab );
			LevelButton button = bttn.GetComponent<LevelButton>();
			button.levelText.text = level.levelText;
			button.levelNum = level.levelNum;
			button.lockedOverlay.SetActive( level.unLocked == 1 ? false : true );
            button.lockedImage.SetActive(level.unLocked == 1 ? false : true);
			// Levels 5, 10, through 30 show the boss image instead of their number.
			if( level.levelNum % 5 == 0 )
			{
                button.levelText.gameObject.SetActive(false);
                button.bossImage.gameObject.SetActive(true);
			}

		    if (level.levelNum == currentLevel)
		    {
		        SetSelectedButton(button);
                LevelUtil.SetFocusLevel(level.levelNum);
		    }
			Button bttnComponent = button.GetComponent<Button>();
			// Locked levels are not interactable, so they cannot be focused by clicking.
			bttnComponent.interactable = level.isInteracterable;
			// The lambda captures this iteration's button local, so each listener acts on its own
			// button.
			bttnComponent.onClick.AddListener( () =>
			{
				SetSelectedButton( button );
				button.OnClick();
			} );
			// Example: index 7 goes to panel 7/5 = 1; 30 levels need at least six panels.
			Transform gridSpacesPanel = gridPanels[ buttonCount / LEVEL_PER_PAGE_COUNT ];
			// Passing false keeps the prefab's local layout instead of its world position.
			bttnComponent.transform.SetParent( gridSpacesPanel, false );
		}
	}

	private void SetSelectedButton( LevelButton lbutton )
	{
		// Keeps at most one button in the selected state.
		if( selectedButton != null )
		{
			selectedButton.SetSelected( false );
		}
		selectedButton = lbutton;
		lbutton.SetSelected( true );
	}

    public void OnGoButtonClicked()
    {
        if (!PrefUtil.GetInstance().IsGameControlGuideShown())
        {
            // The delay lets the click sound finish before loading; the targets are named by
            // string.
            Invoke("runGuideMenu", ClickSound.CLIP_LENGTH);
        }
        else
        {
            Invoke("runStartBattleLevel", ClickSound.CLIP_LENGTH);
        }
    }

    void runStartBattleLevel()
    {
        LevelUtil.instance.CheckAndStartBattleLevel( loading, loadingProgressImage);
    }

    void runGuideMenu()
    {
        LevelUtil.instance.LoadScene( "A2_GuideMenu", loadingProgressImage );
    }
}
