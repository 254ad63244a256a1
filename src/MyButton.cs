/*
 * A button that swaps between two sprites and plays a click sound only while enabled. The sound
 * comes from an AudioSource added in Start.
 */
using UnityEngine;
using UnityEngine.UI;
public class MyButton : MonoBehaviour
{
    public Sprite enableSprite;
    public Sprite disableSprite;
    public AudioClip clickSoundClip;

    private bool isEnable = true;

    private AudioSource source
    {
        // Looked up on every access, so it returns whichever AudioSource GetComponent finds first
        // on the object.
        get { return GetComponent<AudioSource>(); }
    }

    // Use this for initialization
    void Start()
    {
        gameObject.AddComponent<AudioSource>();
    }

    public void ChangeImage(bool enable)
    {
        isEnable = enable;
        // Sets the state OnClick checks and the matching sprite together.
        gameObject.GetComponent<Image>().sprite = enable ? enableSprite : disableSprite;
    }

    public void OnClick()
    {
        if (isEnable)
        {
            source.PlayOneShot(clickSoundClip);            
        }
    }
}
