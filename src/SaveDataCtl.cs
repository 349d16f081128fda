using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using SLua;

/// <summary>
/// Saves the Lua game state to encrypted files under persistentDataPath/savedata. A save function named in
/// a SaveFile writes its data into a LuaStringWriter (LuaBind.LuaPersistence writes a table); the load
/// function gets that text back, and the no-file function is called when there is no file.
/// </summary>
public static class SaveDataCtl
{
    public class SaveFile
    {
        public string fileName;
        public string callSaveLuaScriptFunctionName;
        public string callLoadLuaScriptFunctionName;
        public string callNoFileFunctionName;
    }

    public const string saveDirectory = "savedata";
    /// <summary>
    /// The backup holds at most this many bytes.
    /// </summary>
    public const int packSizeMax = 1024 * 1024;

    public static SaveFile mainSaveFile = new SaveFile()
    {
        fileName = "savedata",
        callSaveLuaScriptFunctionName = "getSaveData",
        callLoadLuaScriptFunctionName = "applySaveData",
        callNoFileFunctionName = "noSaveData",
    };

    public static SaveFile pcsSaveFile = new SaveFile()
    {
        fileName = "savedata.pcs",
        callSaveLuaScriptFunctionName = "getPcsSaveData",
        callLoadLuaScriptFunctionName = "applyPcsSaveData",
        callNoFileFunctionName = "noPcsSaveData",
    };

    public static SaveFile bgmSaveFile = new SaveFile()
    {
        fileName = "savedata.bgm",
        callSaveLuaScriptFunctionName = "getBgmSaveData",
        callLoadLuaScriptFunctionName = "applyBgmSaveData",
        callNoFileFunctionName = "noBgmSaveData",
    };

    /// <summary>
    /// The bgm data as last saved or loaded; the bgm file is dirty when the script's data differs.
    /// </summary>
    static string sBgmSavedText;

    static string GetPath(string fileName)
    {
        return Path.Combine(saveDirectory, fileName);
    }

    public static void InitializeSaveLoad()
    {
        Directory.CreateDirectory(PersistentFile.GetFullPath(saveDirectory));
        sBgmSavedText = null;
    }

    static string GetSaveText(SaveFile saveFile)
    {
        var writer = new LuaStringWriter();
        m.lua.luaState.getFunction(saveFile.callSaveLuaScriptFunctionName).call(writer);
        return writer.ToString();
    }

    /// <summary>
    /// Writes the files at the call; the IEnumerator only lets a frame pass for the saving effect.
    /// </summary>
    public static IEnumerator SaveSaveData(List<SaveFile> saveFiles)
    {
        using (m.saving == null ? null : m.saving.Busy())
        {
            foreach (var saveFile in saveFiles)
            {
                var text = GetSaveText(saveFile);
                PersistentFile.WriteBytes(GetPath(saveFile.fileName), AesCryptgraphy.EncryptString(text));
                if (saveFile == bgmSaveFile) { sBgmSavedText = text; }
            }
        }
        return WaitFrame();
    }

    static IEnumerator WaitFrame()
    {
        yield return null;
    }

    /// <summary>
    /// The main file, the pcs file when savePcs, and the bgm file when it changed.
    /// </summary>
    public static IEnumerator SaveSaveData(bool savePcs)
    {
        var saveFiles = new List<SaveFile>() { mainSaveFile };
        if (savePcs) { saveFiles.Add(pcsSaveFile); }
        if (IsDirtyBgmSaveData()) { saveFiles.Add(bgmSaveFile); }
        return SaveSaveData(saveFiles);
    }

    public static void LoadSaveData(List<SaveFile> saveFiles)
    {
        foreach (var saveFile in saveFiles)
        {
            var fullPath = PersistentFile.GetFullPath(GetPath(saveFile.fileName));
            if (!File.Exists(fullPath))
            {
                m.lua.luaState.getFunction(saveFile.callNoFileFunctionName).call();
                continue;
            }
            var text = AesCryptgraphy.DecryptString(File.ReadAllBytes(fullPath));
            m.lua.luaState.getFunction(saveFile.callLoadLuaScriptFunctionName).call(text);
            if (saveFile == bgmSaveFile) { sBgmSavedText = text; }
        }
    }

    public static bool IsDirtyBgmSaveData()
    {
        return GetSaveText(bgmSaveFile) != sBgmSavedText;
    }

    /// <summary>
    /// Every save file, as written, in one zip. Throws InvalidOperationException past packSizeMax.
    /// </summary>
    public static byte[] PackSaveData()
    {
        using (var stream = new MemoryStream())
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var path in GetSaveFilePaths())
                {
                    zip.CreateEntryFromFile(path, Path.GetFileName(path));
                }
            }
            if (packSizeMax < stream.Length)
            {
                throw new InvalidOperationException("save data too large: " + stream.Length);
            }
            return stream.ToArray();
        }
    }

    public static void RestoreSaveData(byte[] bytes)
    {
        Directory.CreateDirectory(PersistentFile.GetFullPath(saveDirectory));
        using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
        {
            foreach (var entry in zip.Entries)
            {
                entry.ExtractToFile(PersistentFile.GetFullPath(GetPath(Path.GetFileName(entry.FullName))), true);
            }
        }
        sBgmSavedText = null;
    }

    /// <summary>
    /// Deletes every save file; with resetScriptData the script's save state is reset too.
    /// </summary>
    public static void DeleteSaveData(bool resetScriptData = true)
    {
        foreach (var path in GetSaveFilePaths())
        {
            File.Delete(path);
        }
        sBgmSavedText = null;
        if (resetScriptData)
        {
            m.lua.luaState.getFunction("resetSaveData").call();
        }
    }

    /// <summary>
    /// The save files, leaving out the system settings' JSON.
    /// </summary>
    static IEnumerable<string> GetSaveFilePaths()
    {
        var directory = PersistentFile.GetFullPath(saveDirectory);
        if (!Directory.Exists(directory)) { return new string[0]; }
        return Array.FindAll(Directory.GetFiles(directory), (path) => !path.EndsWith(".json"));
    }
}
