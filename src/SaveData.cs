using System;

/// <summary>The player's progress, saved by GDK_SaveLoad.</summary>
[Serializable]
public class SaveData
{
    public static SaveData Instance;

    // The highest unlocked level.
    public int Level = 1;
    public string Username;
}
