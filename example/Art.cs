using UnityEngine;

/// <summary>
/// Blank placeholders for the art and sounds that the scenes name.
/// </summary>
public static class Art
{
    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static AudioClip Clip(string name, float seconds = 1f)
    {
        return new AudioClip { name = name, length = seconds };
    }
}
