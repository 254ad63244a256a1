/*
 * Starts the focused battle level: it shows the loading overlay and passes the progress image to
 * LevelUtil so the load can report into it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadAmmunitionSceneManager : MonoBehaviour 
{
    public  GameObject   weaponGuidePanel;
    public  MessagePanel messagePanel;
    public  GameObject  loading;
    public  Image       loadingProgressImage;

	// Use this for initialization
	void Start () 
    {
    }

    public void StartBattleLevel()
    {
        string  levelName   = LevelUtil.GetFocusedLevelName();
        // With no focused level name, nothing is shown and no scene is loaded.
        if( !string.IsNullOrEmpty(levelName) ) {
            loading.SetActive(true);
            LevelUtil.instance.LoadScene(levelName, loadingProgressImage);
        }
    }

    public void ReturnToLoadAmmunition()
    {
    }
}
