/*
 * Drives an enemy's attack timer image. After an idle delay the image fills over the weapon
 * loading time while its green channel fades. It then flashes several times, hides itself and
 * invokes the callback given to StartProgress. Timing values come from the EnemyBehavior on the
 * same object and are re-read on every StartProgress. HideProgress cancels a running timer and
 * drops the callback so it is not called.
 */
using UnityEngine;
using UnityEngine.UI;


public class EnemyProgress : MonoBehaviour {
    public Image attackTimeProgressImage;

    EnemyBehavior enemyBehavior;
    private float idleTime;
    private float weaponLoadingTime;

    private float accTime;

    private bool timeProgressFlashOn;
    /// <summary>
    /// Each flash toggles the colour, so six flashes give white, red, white, red, white, red, 0.05
    /// s apart.
    /// </summary>
    private int timeProgressFlashCount = 6;
    private int timeProgressFlashRemainCount;
    private float timeProgressFlashInterval = 0.05f;
    private float timeProgressFlashRemainTime;

    private bool progressStarted;

    private byte redVal;
    private byte blueVal;

	private System.Action onProgressEndCallback; 

	Color32 tempColor;

    void Awake() {
        enemyBehavior = GetComponent<EnemyBehavior>();
    }

    void Start() {
        attackTimeProgressImage.fillAmount = 0;
    }

    void Update() {
        UpdateTimeProgress();
    }

    void UpdateTimeProgress() {
        if (!progressStarted) {
            return;
        }

        // A hidden image pauses the timer without resetting the accumulated time.
        if (!attackTimeProgressImage.enabled) {
            return;
        }

        accTime += Time.deltaTime;
        if (accTime <= idleTime) {
            return;
        }

        // Example: idle 1 s and loading 1 s; at accTime 1.5 the fill is 0.5 and green is 127.
        float gap = accTime - idleTime;
		float val = gap / weaponLoadingTime;
        if (val < 1.0f) {
            attackTimeProgressImage.fillAmount = val;
            // Green drops from 255 to 0 as the fill grows, so the colour moves from yellow or cyan
            // toward pure red or blue.
            byte gVal = (byte) (255.0f * (1.0f - val));

			tempColor.r = redVal;
			tempColor.g = gVal; 
			tempColor.b = blueVal;
			tempColor.a = 255;
            attackTimeProgressImage.color = tempColor;
        } else {
            attackTimeProgressImage.fillAmount = 1.0f;
            if (timeProgressFlashRemainCount > 0) {
                timeProgressFlashRemainTime -= Time.deltaTime;
                // The first flash fires one interval after the bar is full.
                if (timeProgressFlashRemainTime <= 0) {
                    timeProgressFlashRemainCount--;
                    timeProgressFlashRemainTime = timeProgressFlashInterval;
                    FlashTimeProgress();
                }
            } else {
                progressStarted = false;
                attackTimeProgressImage.enabled = false;
			
				if (onProgressEndCallback != null) {
					onProgressEndCallback();
				}
			}
        }
    }

	public void StartProgress(WeaponType weaponType, System.Action callBack) {
    	// Explosive weapons get a blue-based bar, all others a red-based one.
    	if (weaponType == WeaponType.RPG || weaponType == WeaponType.Grenade) {
			redVal = 0;
			blueVal = 255;
		} else {
			redVal = 255;
			blueVal = 0;
		}				

		onProgressEndCallback = callBack;
        // ResetValues clears progressStarted, so the flag must be set after this call.
        ResetValues();
        progressStarted = true;
    }

    private void StartFlashTimeProgress() {
        InvokeRepeating("FlashTimeProgress", 0, 3);
    }

    private void FlashTimeProgress() {
        timeProgressFlashOn = !timeProgressFlashOn;
        if (timeProgressFlashOn) {
            attackTimeProgressImage.color = Color.white;
        } else {
            attackTimeProgressImage.color = Color.red;
        }
    }

    public void ResetValues() {
        idleTime = enemyBehavior.GetIdleTime();
        weaponLoadingTime = enemyBehavior.GetWeaponLoadingTime();
        ResetProgress();
    }

    void ResetProgress() {
        accTime = 0;
		attackTimeProgressImage.enabled = true;
        progressStarted = false;
		attackTimeProgressImage.fillAmount = 0;

        timeProgressFlashRemainTime = timeProgressFlashInterval;
        timeProgressFlashRemainCount = timeProgressFlashCount;
    }

    public void HideProgress() {
        onProgressEndCallback = null;
        progressStarted = false;
        accTime = 0;
        attackTimeProgressImage.fillAmount = 0;
        attackTimeProgressImage.enabled = false;
    }
}
