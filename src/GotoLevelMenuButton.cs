/*
 * On Start, registers a click listener on this object's Button that finds the scene's
 * GameController and calls GotoMenuClicked.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class GotoLevelMenuButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
        button.onClick.AddListener(() =>
        {
            GameController gameController = FindObjectOfType<GameController>();
            gameController.GotoMenuClicked();
            
        });
    }
	
	Button button
    {
        get { return GetComponent<Button>(); }
    }
}
