/*
 * Round-trips objects through JSON and AES-GCM encryption to files under persistentDataPath.
 * SaveJson serializes, encrypts and hands the bytes to WriteBytes; LoadJson reads, decrypts and
 * parses, so AesCryptgraphy.password must already be set for both.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// JSON files under persistentDataPath, encrypted as the save files are.
/// </summary>
public static class PersistentFile
{
    public static string GetFullPath(string path)
    {
        return Path.Combine(Application.persistentDataPath, path);
    }

    public static void SaveJson<T>(T data, string path)
    {
        WriteBytes(path, AesCryptgraphy.EncryptString(JsonUtility.ToJson(data)));
    }

    /// <summary>
    /// False when the file is missing or can't be decrypted or read.
    /// </summary>
    public static bool LoadJson<T>(string path, out T data)
    {
        data = default(T);
        var fullPath = GetFullPath(path);
        // A missing file returns false quietly, while a decrypt or parse failure also logs a
        // warning.
        if (!File.Exists(fullPath)) { return false; }
        try
        {
            data = JsonUtility.FromJson<T>(AesCryptgraphy.DecryptString(File.ReadAllBytes(fullPath)));
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("load failed " + path + ": " + e.Message);
            return false;
        }
        // A null reference result also counts as failure; for a struct T this is always true.
        return data != null;
    }

    public static void WriteBytes(string path, byte[] bytes)
    {
        var fullPath = GetFullPath(path);
        // Creates any missing folders first, so a nested path such as "save/slot1.json" can be
        // written.
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        File.WriteAllBytes(fullPath, bytes);
    }

    public static void Remove(string path)
    {
        var fullPath = GetFullPath(path);
        if (File.Exists(fullPath)) { File.Delete(fullPath); }
    }
}
