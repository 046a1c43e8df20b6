using System.IO;
using UnityEngine;

/// <summary>Keeps SaveData.Instance in a file under the persistent data path.</summary>
public static class GDK_SaveLoad
{
    static string SavePath => Path.Combine(Application.persistentDataPath, "progress.json");

    public static void SaveProgress()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(SaveData.Instance));
    }

    // Fills the existing SaveData.Instance; with no file it stays as it is.
    public static void LoadProgress()
    {
        if (File.Exists(SavePath))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(SavePath), SaveData.Instance);
        }
    }

    public static void DeleteProgress()
    {
        File.Delete(SavePath);
    }
}
