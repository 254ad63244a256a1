/*
 * Button that trades star points for a batch of ammo for one weapon type. OnStarPointChanged sets
 * its look: blue with the dim overlay hidden when stars suffice, grey with the overlay shown
 * otherwise. Clicks are ignored while the overlay is shown or while the weapon's button is full. A
 * valid click takes the batch size from WeaponLogic, adds it through WeaponSwitcher, and spends
 * the stars from the PickupManager on the StarPickupAction object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WeaponLoadButton : UIControl, IPointerClickHandler
{
    public WeaponButton weaponButton;
    public Image dimmedImage;
    public Text needStartPointText;
    public WeaponType weaponType;    
    public AudioSource clickAudio;
    int needStarPoint;

    Image backgroundImage;
    
    PickupManager starPickUpManager;
    WeaponSwitcher weaponSwitcher;

    Color disabledColor = new Color(0.5f, 0.5f, 0.5f);
    Color enabledColor = new Color(0.41f, 0.65f, 1f);

    private void Awake()
    {
        backgroundImage = GetComponent<Image>();
        weaponSwitcher = FindObjectOfType<WeaponSwitcher>();
        FindStarPickupManager();
        // The cost is fixed at Awake. Types other than Minigun and RPG cost 0.
        needStarPoint = WeaponLogic.GetStarCountForLoad(weaponType);
        needStartPointText.text = needStarPoint.ToString();
    }

    void FindStarPickupManager()
    {
        StarPickupAction starPickupAction = FindObjectOfType<StarPickupAction>();
        starPickUpManager = starPickupAction.gameObject.GetComponent<PickupManager>();
    }

    private void Start()
    {
        backgroundImage.color = disabledColor;
    }

    public void OnStarPointChanged(int currentStarPoint)
    {
        if(currentStarPoint >= needStarPoint)
        {
            // When stars suffice but the weapon is full, the look is left as it was.
            if (weaponButton.isMaxLoaded() == false)
            {
                backgroundImage.color = enabledColor;
                dimmedImage.enabled = false;
            }                
        }
        else
        {
            backgroundImage.color = disabledColor;
            dimmedImage.enabled = true;
        }      
    }

    public void Reset()
    {
        backgroundImage.color = disabledColor;
        dimmedImage.enabled = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(dimmedImage.enabled == true)
        {
            return;
        }

        if (weaponButton.isMaxLoaded() == true)
        {
            return;
        }

        clickAudio.PlayOneShot(clickAudio.clip);
        
        // The star count is checked again against the manager, because the overlay reflects only
        // the last notification.
        if (starPickUpManager.HasEnoughStarPoint(needStarPoint))
        {
            int loadBulletCount = WeaponLogic.GetWeaponLoadBulletCount(weaponType);
            weaponSwitcher.LoadMoreBullet(weaponType, loadBulletCount);
            // Stars are spent only after the bullets were added.
            starPickUpManager.ConsumeStarPoint(needStarPoint);           
        }
    }
}
