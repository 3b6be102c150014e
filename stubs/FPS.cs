// Stand-ins for the FPS character package's classes that the scripts call: the player's points and
// death, the screen fade (a renderer's part, so a printed line), a breakable bottle and the radar.
using System;
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100;
    public float hungerPoints;
    public float thirstPoints;
    public GameObject levelLoadFadeObj;

    void Die()
    {
        hitPoints = 0;
    }
}

public class LevelLoadFade : MonoBehaviour
{
    // Fades the screen only; GameManager shows its own panel after it, so no level is loaded here.
    public void FadeAndLoadLevel(Color fadeColor, float fadeLength, bool fadeIn)
    {
        Console.WriteLine("LevelLoadFade: the screen fades to " + fadeColor + " over " + fadeLength + " s");
    }
}

public class BreakableObject : MonoBehaviour
{
    // A shot bottle breaks: its object is gone.
    void triggerBreak()
    {
        Destroy(gameObject);
    }
}

public class Radar : MonoBehaviour
{
}
