/*
 * Drives one spawned civilian: it picks a random look, faces the player and flashes between its
 * normal and white look for a moment after appearing. It stays for a random 5 to 10 seconds, then
 * hides itself and tells CivilianManager, which lets the spawner schedule another. If shot, it
 * plays its death sound and animation, warns GameController that the game will end, and two
 * seconds later ends the game.
 */
using UnityEngine;

public class Civilian : HitBehavior
{
    private float FLASH_DURATION = 0.1f;
    private float MIN_VISIBILE_DURATION = 5f;
    private float MAX_VISIBLE_DURATION = 10f;

    /// <summary>
    /// The two arrays are paired by index; whiteAppearances must have at least as many entries as
    /// appearances.
    /// </summary>
    public GameObject[] appearances, whiteAppearances;
    GameObject appearance, whiteAppearance;

    CivilianManager civilianManager;
    int flashCount;
    float flashDuration, visibleDuration, accDuration;
    Animator anim;
    bool isDead;
    AudioSource dieSound;
    Player player;

    void Awake()
    {
        civilianManager = FindObjectOfType<CivilianManager>();
        anim = GetComponent<Animator>();
        dieSound = GetComponent<AudioSource>();
        player = FindObjectOfType<Player>();
    }

    void Start()
    {
        Set();
    }

    /// <summary>
    /// Called on every reuse from the pool, so it resets all state; CancelInvoke drops a pending
    /// CallEndGame from an earlier death, so a reused civilian won't end the game.
    /// </summary>
    public void Set()
    {
        CancelInvoke();
        anim.SetBool("Death_b", false);
        ShowRandomAppearance();
        MakeLookAtPlayer();

        visibleDuration = Random.Range(MIN_VISIBILE_DURATION, MAX_VISIBLE_DURATION);
        accDuration = 0;
        // Nine steps of 0.1 s give about 0.9 s of flashing.
        flashCount = 9;
        flashDuration = FLASH_DURATION;

        isDead = false;
    }

    void ShowRandomAppearance()
    {
        foreach(GameObject go in appearances)
        {
            go.SetActive(false);
        }
 
        foreach (GameObject go in whiteAppearances)
        {
            go.SetActive(false);
        }

        int selectedIndex = Random.Range(0, appearances.Length);
        appearance = appearances[selectedIndex];
        whiteAppearance = whiteAppearances[selectedIndex];
        appearance.SetActive(true);
        whiteAppearance.SetActive(false);
    }

    void Update()
    {
        if (isDead) return;
        // The visible timer stops once the civilian is dead, so a shot civilian is not hidden by
        // the timeout.
        accDuration += Time.deltaTime;

        if(accDuration > visibleDuration)
        {
            gameObject.SetActive(false);
            civilianManager.OnCivilianRemoved();
            return;
        }

        if (flashCount > 0)
        {
            flashDuration -= Time.deltaTime;
            if (flashDuration <= 0)
            {
                flashCount--;
                if(flashCount == 0)
                {
                    appearance.SetActive(true);
                    whiteAppearance.SetActive(false);
                }
                else 
                {
                    // Even counts show the normal look and odd counts the white one: count 8 shows
                    // normal, 7 white, and so on down to 1; at 0 the normal look stays on.
                    appearance.SetActive(flashCount % 2 == 0);
                    whiteAppearance.SetActive(!(flashCount % 2 == 0));
                }
               
                
                flashDuration = FLASH_DURATION;
            }
        }
    }

    void MakeLookAtPlayer()
    {
        Transform palyerTransform = player.GetPositionForEmeny();
        gameObject.transform.LookAt(palyerTransform);
    }

    public override void GotHit(int damage, Vector3 hitPosition, bool explosive)
    {
        if (!isDead)
        {
            // The isDead check makes sure a civilian hit twice reports its death only once.
            isDead = true;
            appearance.SetActive(true);
            whiteAppearance.SetActive(false); 

            dieSound.PlayOneShot(dieSound.clip);

            anim.SetBool("Death_b", true);
            // Warns GameController first, then delays the real end by 2 seconds so the death
            // animation can play.
            GameController.instance.WillBeEndGame(GameController.EndCause.CivilianKilled);
           
            // Called by method name, so CallEndGame must keep its name.
            Invoke("CallEndGame", 2);
        }
    }

    void CallEndGame()
    {
        GameController.instance.EndByCivilianKilled();
    }
}
