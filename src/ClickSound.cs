/// <summary>
/// Holds the click sound length: actions wait this long after a click so the sound is heard.
/// </summary>
public class ClickSound {
    public static float CLIP_LENGTH = 0.3f;
}
