using UnityEngine;

/// <summary>
/// Settings read by the scripts of every scene; the sensitivity is kept in PlayerPrefs.
/// </summary>
public static class GlobalSettings
{
    // 0.9 is the value Settings.DefaultSettings restores.
    public static float sensitivity = PlayerPrefs.GetFloat("Sensitivity", 0.9f);

    public static void SetSensetive(float value)
    {
        sensitivity = value;
        PlayerPrefs.SetFloat("Sensitivity", value);
    }
}
