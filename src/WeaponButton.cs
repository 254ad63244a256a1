/*
 * Button for one weapon type. A click asks Player to switch to that weapon and plays a sound only
 * if the switch happened. UpdateRemainBulletsProgress shows the ammo as text, as a vertical bar
 * scale and as the crosshair fill, and dims the button at zero. Counts are capped at
 * MAX_LOAD_COUNT before they are shown and before they are written to WeaponManager, so the
 * manager holds the capped value. Awake needs a CrosshairMovement in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class WeaponButton : UIControl, IPointerClickHandler
{
    public WeaponType weaponType;

    public int MAX_LOAD_COUNT;

    public Sprite defaultOverlaySprite;
    public Sprite selectedOverlaySprite;
    public Image backImage;
    public Image remainImage;
    public Image weaponImage;
    public Image frameImage;
    public Sprite defaultFrameSprite;
    public Sprite selectedFrameSprite;
    public Text remainBulletCountText;
    public AudioSource clickAudio;
    public Text starPointValueText;

    /// <summary>
    /// The dim colours mark an empty weapon and the normal colours mark one with ammo.
    /// </summary>
    private Color backImageDimColor = new Color32(136, 136, 136, 216);
    private Color backImageNormorColor = new Color32(255, 255, 255, 194);
    private Color weaponImageDimColor = new Color32(255, 255, 255, 100);
    private Color weaponImageNormorColor = new Color32(255, 255, 255, 255);
    private Color remainBulletDimColor = new Color32(255, 0, 0, 190);

    /// <summary>
    /// Holds the last capped count, which isMaxLoaded compares against MAX_LOAD_COUNT.
    /// </summary>
    int currentRemainBulletCount;
    private Image remainImageInCrosshair;
    private Player player;

    void Awake()
    {
        CrosshairMovement crosshairMovement = FindObjectOfType<CrosshairMovement>();
        remainImageInCrosshair = crosshairMovement.bulletProgressImage;
        player = FindObjectOfType<Player>();
        
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (player != null)
        {
            bool changed = player.ChangeWeapon(weaponType);
            if (changed)
            {
                clickAudio.PlayOneShot(clickAudio.clip);
            }
        }
    }

    public void SetSelected(bool selected)
    {
        if (selected)
        {
            weaponImage.sprite = selectedOverlaySprite;
            frameImage.sprite = selectedFrameSprite;
        }
        else
        {
            weaponImage.sprite = defaultOverlaySprite;
            frameImage.sprite = defaultFrameSprite;
        }
    }

    public WeaponType GetWeaponType()
    {
        return weaponType;
    }

    public bool isMaxLoaded()
    {
        return currentRemainBulletCount >= MAX_LOAD_COUNT;
    }

    public void UpdateRemainBulletsProgress(int remainBulletCount)
    {
        // Example: with MAX_LOAD_COUNT 20, a count of 25 is shown and stored as 20.
        if(remainBulletCount >= MAX_LOAD_COUNT)
        {
            remainBulletCount = MAX_LOAD_COUNT;

        }
        
        currentRemainBulletCount = remainBulletCount;
        remainBulletCountText.text = remainBulletCount.ToString();
        if (currentRemainBulletCount == 0)
        {
            backImage.color = backImageDimColor;
            weaponImage.color = weaponImageDimColor;
            remainBulletCountText.color = remainBulletDimColor;
        }
        else
        {
            backImage.color = backImageNormorColor;
            weaponImage.color = weaponImageNormorColor;
            remainBulletCountText.color = Color.white;
        }
       
        if (remainImage != null)
        {
            // Example: 5 of 20 gives 0.25, so the bar is scaled to a quarter of its height and the
            // crosshair ring is a quarter filled.
            float ratio = (float)remainBulletCount / MAX_LOAD_COUNT;
            
            remainImage.transform.localScale = new Vector3(1, ratio, 1);
            if(remainImageInCrosshair!= null)
            {
                remainImageInCrosshair.fillAmount = ratio;
            }
             
        }
        
        // The capped count overwrites whatever the caller stored in the manager before this call.
        WeaponManager.instance.SetRemainBulletCount(weaponType, remainBulletCount);
    }
}
