/*
 * Drives a fill image that counts down a machine's weapon load. StartProgress stores the load time
 * and callback, and Update fills the image while fading its green channel, then flashes it six
 * times 0.05 s apart and hides it before calling the callback. Machine death hides the canvas and
 * image, and Reset or the game reset message stop the progress.
 */
using UnityEngine;
using UnityEngine.UI;

// 기계 (헬기, 고정 무기) 공격 진행 상황을 표시
// shoot 클래스에서 공격 시작 함수를 호출하면 시작
public class MachineAttackProgress : MonoBehaviour 
{
    public Canvas thisCanvas;
	public Image attackTimeProgressImage;
    public bool isRocket;
	
    private float accTime;
    private float weaponLoadingTime;

    /// <summary>
    /// Six toggles alternate white and red, so the flash phase lasts 6 * 0.05 = 0.3 s after the
    /// fill completes.
    /// </summary>
    private int timeProgressFlashCount = 6;
    private int timeProgressFlashRemainCount;
    private float timeProgressFlashRemainTime;
    private float timeProgressFlashInterval = 0.05f;
    public bool progressStarted;
    
	private bool timeProgressFlashOn;

    private byte redVal = 255;
    private byte blueVal;

    private System.Action onProgressFinishAction;

    private void Awake()
    {
        // StartProgress overwrites these colors from the weapon type, so isRocket matters only
        // before the first start.
        if (isRocket)
        {
            redVal = 0;
            blueVal = 255;
        }
        else
        {
            redVal = 255;
            blueVal = 0;
        }
    }

    private void Start()
    {
        attackTimeProgressImage.fillAmount = 0f;
    }

    private void Update()
    {
        if (!progressStarted)
        {
            return;
        }

        // A disabled image, as after OnMachineDeadMessage, pauses the count without clearing
        // progressStarted.
        if (!attackTimeProgressImage.enabled)
        {
            return;
        }

        accTime += Time.deltaTime;
        float progressRatio = accTime / weaponLoadingTime;
        
        if (progressRatio < 1)
		{
			// 공격 시간 표시
            attackTimeProgressImage.fillAmount = progressRatio;

            // Green falls from 255 to 0 as loading proceeds: with a 2 s load at 0.5 s, the ratio
            // is 0.25 and green is (byte)(255 * 0.75) = 191.
            byte v = (byte)(255 * (1 - progressRatio));
			attackTimeProgressImage.color = new Color32(redVal, v, blueVal, 255);
        }
		else
        {
            if (timeProgressFlashRemainCount > 0)
            {
                timeProgressFlashRemainTime -= Time.deltaTime;
                if (timeProgressFlashRemainTime <= 0)
                {
                    timeProgressFlashRemainCount -= 1;
                    timeProgressFlashRemainTime = timeProgressFlashInterval;
                    FlashTimeProgress();
                }
            }
            else
            {
                // 공격 시작
                progressStarted = false;
                attackTimeProgressImage.enabled = false;

				// The callback runs once per StartProgress, since progressStarted and the image
				// are both cleared first.
				onProgressFinishAction();
            }
		}
    }

    public void StartProgress(WeaponType weaponType, float loadingTime, System.Action onProgressFinishAction)
    {
        // RPG uses a blue base and other weapons a red one; green comes from the fill ratio in
        // Update.
        if (weaponType == WeaponType.RPG)
        {
            redVal = 0;
            blueVal = 255;
        }
        else
        {
            redVal = 255;
            blueVal = 0;
        }
        
        this.onProgressFinishAction = onProgressFinishAction;

		weaponLoadingTime = loadingTime;
		
		attackTimeProgressImage.enabled = true;
        attackTimeProgressImage.fillAmount = 0f;
		
        timeProgressFlashRemainTime = timeProgressFlashInterval;
        timeProgressFlashRemainCount = timeProgressFlashCount;
		
        accTime = 0f;
		
		// Update advances only while both progressStarted and the image's enabled flag are set.
		progressStarted = true;
        thisCanvas.enabled = true;
    }
	
    private void FlashTimeProgress()
    {
        timeProgressFlashOn = !timeProgressFlashOn;
		
        if (timeProgressFlashOn)
        {
            attackTimeProgressImage.color = Color.white;
        }
        else
        {
            attackTimeProgressImage.color = Color.red;
        }
    }
	
    public void OnMachineDeadMessage()
    {
        thisCanvas.enabled = false;
        accTime = 0f;
        attackTimeProgressImage.fillAmount = 0f;
        attackTimeProgressImage.enabled = false;
    }
	
    public void OnGameResetMessage()
    {
		thisCanvas.enabled = true;
        progressStarted = false;
    }

    public void Reset()
    {
        progressStarted = false;
        thisCanvas.enabled = false;
        accTime = 0f;
        attackTimeProgressImage.fillAmount = 0f;
    }
}
