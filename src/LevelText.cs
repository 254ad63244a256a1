using UnityEngine;
using UnityEngine.UI;

public class LevelText : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Text text = GetComponent<Text>();

        GameController gameController = FindObjectOfType<GameController>();
        // Shows the level number from the GameController found at start.
        text.text = gameController.level.ToString();

    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
