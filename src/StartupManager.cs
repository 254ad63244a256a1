/*
 * Starts loading text, waits at least 1.5 seconds and until localization reports ready, then opens
 * the main menu.
 */
using System.Collections;
using UnityEngine;

public class StartupManager : MonoBehaviour {
    IEnumerator Start() {
        LocalizationManager.instance.LoadLanguageText();
        yield return new WaitForSeconds(1.5f);
        while (!LocalizationManager.instance.GetIsReady()) {
            yield return null;
        }
        LevelUtil.instance.LoadScene("A1_MainMenu");
    }
}
