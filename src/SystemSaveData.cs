/*
 * Serializable per-user system settings: volumes, a message speed index, a message sound toggle
 * and two effect names, both empty by default.
 */
using System;
using UnityEngine;

[Serializable]
public class SystemSaveData
{
    [Serializable]
    public class Volume
    {
        public float se = 1.0f;
        public float bgm = 1.0f;
    }

    public Volume volume = new Volume();
    [Range(0, 4)]public int messageSpeed = 2;
    public bool messageSe = true;

    public string partyEffect = string.Empty;

    public string touchEffect = string.Empty;
}
