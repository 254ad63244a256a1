/*
 * Moves the crosshair sprite by screen-space deltas and notifies the Player on each move. It can
 * save and restore its position and glides back to its Awake position on a game reset. It also
 * switches sprite, colour and pulse animation, and can show a bullet-progress image that starts
 * empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairMovement : BaseBehavior
{
    /// <summary>
    /// Lowest y the screen clamp lets the crosshair go to.
    /// </summary>
    public float minYLimit = 0;
    public Sprite normalCrosshair, zoomInCrosshair;
    public Image bulletProgressImage;
    Player player;

    Vector3 savedPosition, startPosition;
    ImagePumpingScaleAnimation imagePumpScaleAnimation;
    SpriteRenderer sr;

    Vector3 leftLimitCheck, rightLimitCheck, topLimitCheck;
    void Awake()
    {
        player = FindObjectOfType<Player>();
        imagePumpScaleAnimation = GetComponent<ImagePumpingScaleAnimation>();
        sr = GetComponent<SpriteRenderer>();
        // Position at Awake, used as the target when the crosshair is reset.
        startPosition = transform.position;
        bulletProgressImage.fillAmount = 0;
    }

    /// <summary>
    /// Always returns true; no limits are applied here.
    /// </summary>
    public bool Move(float xDiff, float yDiff)
    {
        transform.Translate(xDiff, yDiff, 0);

        LookCamera();
        player.OnCrosshairMoved();

        return true;
    }

    public void SavePosition()
    {
        savedPosition = transform.position;
    }

    public void RestorePosition()
    {
        transform.position = savedPosition;
    }

    /// <summary>
    /// Finds the left, right and top screen edges in world units at the crosshair's depth, then
    /// moves the crosshair back inside x between xMin and xMax and y between minYLimit and yMax. It
    /// returns true if at least one axis was already inside.
    /// </summary>
    bool PreventCrossHairOutsideScreen()
    {
        Camera camera = Camera.main;
        float zDistance = (transform.position - Camera.main.transform.position).z;
        leftLimitCheck.Set(0, 0, zDistance);
        float xMin = camera.ViewportToWorldPoint(leftLimitCheck).x;
        rightLimitCheck.Set(1, 0, zDistance);
        float xMax = camera.ViewportToWorldPoint(rightLimitCheck).x;
        topLimitCheck.Set(0, 1, zDistance);
        float yMax = camera.ViewportToWorldPoint(topLimitCheck).y;

        bool canMove = false;
        // preventing outside screen
        float xPos = transform.position.x;
        if (transform.position.x <= xMin)
        {
            xPos = xMin;
        }
        else if (transform.position.x >= xMax)
        {
            xPos = xMax;
        }
        else
        {
            canMove = true;
        }

        float yPos = transform.position.y;
        if (yPos <= minYLimit)
        {
            yPos = minYLimit;
        }
        else if (transform.position.y > yMax)
        {
            yPos = yMax;
        }
        else
        {
            canMove = true;
        }

        transform.Translate(xPos - transform.position.x, yPos - transform.position.y, 0);
        return canMove;
    }

    public void LookCamera()
    {
        Vector3 newDir = transform.position - Camera.main.transform.position;
        Quaternion rot = transform.rotation;

        rot.Set(transform.rotation.x, newDir.x, transform.rotation.z, 1);
    }

    public void SizePumpAnimateOnce()
    {
        // A single pulse; the arguments 0.01 and 1.3 are passed as they are to
        // ImagePumpingScaleAnimation.
        imagePumpScaleAnimation.AnimateOnce(0.01f, 1.3f);
    }

    public void StartSizePumpAnimation()
    {
        imagePumpScaleAnimation.StartAutoAnimation(1.3f);
    }

    public void StopSizePumpAnimation()
    {
        imagePumpScaleAnimation.StopAutoAnimation();
    }

    public void SetColor(Color color)
    {
        sr.color = color;
    }

    public void ShowRemainBulletProgress(bool show)
    {
        bulletProgressImage.enabled = show;
    }

    public void ShowNormalCrosshair()
    {
        sr.sprite = normalCrosshair;
    }

    public void ShowZoomInCrosshair()
    {
        sr.sprite = zoomInCrosshair;
    }

    public override void OnGameResetMessage()
    {
        ResetPosition();
    }

    public void ResetPosition()
    {
        // Tweens back to the Awake position over 0.2 s rather than jumping there.
        LeanTween.move(gameObject, startPosition, 0.2f);
    }
}
