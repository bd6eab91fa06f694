using System.IO;
using UnityEngine;

/// <summary>
/// Commands shared by the menu and the maps: the signed-in account, toasts, push directions and
/// the folder the game keeps its saves and screenshots in.
/// </summary>
public static class GlobalCommand
{
    public static string email;

    public static void ShowMessageToast(string message)
    {
        AndroidToast.ShowToastNotification(message, 1);
    }

    /// <summary>
    /// The direction that pushes a player away from origin.
    /// </summary>
    public static Vector3 PlayerRepulsion(Vector3 player, Vector3 origin)
    {
        return (player - origin).normalized;
    }

    public static Vector3 PlayerRepulsion(Vector3 player, Vector3 origin, Vector3 extra)
    {
        return PlayerRepulsion(player, origin) + extra;
    }

    /// <summary>
    /// Android: the external storage root. Desktop: the Assets folder with a trailing slash, so
    /// SavesList's "SavePc/" and SaveAndLoad's "Assets/SavePc/" name one folder.
    /// </summary>
    public static string GetStorageDirectory()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return "/storage/emulated/0";
        }
        return Application.dataPath + "/";
    }

    public static string CreateDirectoryIfNotExists(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return path;
    }
}
