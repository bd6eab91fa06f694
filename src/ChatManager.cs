using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows warnings and good news to the local player in the map's chat text.
/// </summary>
public class ChatManager : MonoBehaviour
{
    public static ChatManager Instance { get; private set; }

    public Text chat_text;
    public Color warning_color = new Color(1f, 0.3f, 0.3f);
    public Color green_color = new Color(0.3f, 1f, 0.3f);

    void Awake()
    {
        Instance = this;
    }

    public void PostWarning(string message)
    {
        Post(message, warning_color);
    }

    public void PostGreenMessage(string message)
    {
        Post(message, green_color);
    }

    private void Post(string message, Color color)
    {
        chat_text.text = message;
        chat_text.color = color;
    }
}
