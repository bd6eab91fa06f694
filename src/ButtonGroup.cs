/*
 * Makes a set of UI buttons act as a single-choice group by tinting the selected button, and
 * optionally its child text, with highlight colors. Awake collects the buttons and wires each
 * click to ClickButton with that button's index. Start highlights the initial choice. Each click
 * then restores the previous button's saved colors before highlighting the new one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class ButtonGroup : MonoBehaviour
{
    public bool with_text;

    /// <summary>
    /// -1 means no button is selected; Start and ClickButton skip restoring colors in that case.
    /// </summary>
    public int selected;

    public List<Button> buttons = new List<Button>();

    /// <summary>
    /// Parallel to buttons by index and filled only when with_text is set; an entry is null for a
    /// button without a Text child.
    /// </summary>
    private List<Text> texts = new List<Text>();

    public Color select_button_color;
    public Color select_text_color;

    /// <summary>
    /// These hold the original colors of the selected button only, and they are restored when the
    /// selection moves.
    /// </summary>
    private Color last_button_color;
    private Color last_text_color;

    void Awake()
    {
        if (buttons.Count == 0)
        {
            buttons = GetComponentsInChildren<Button>().ToList();
        }

        if (with_text)
        {
            foreach (Button button in buttons)
            {
                texts.Add(button.GetComponentInChildren<Text>());
            }
        }

        for (int i = 0; i < buttons.Count; i++)
        {
            AddListener(buttons[i], i);
        }
    }

    void Start()
    {
        if (buttons.Count > 0 && selected != -1)
        {
            // Example: a selected value of 7 with 3 buttons is clamped to 2.
            selected = Mathf.Clamp(selected, 0, buttons.Count - 1);
            last_button_color = buttons[selected].image.color;
            buttons[selected].image.color = select_button_color;
            if (with_text && texts[selected] != null)
            {
                last_text_color = texts[selected].color;
                texts[selected].color = select_text_color;
            }
        }
    }

    void Update()
    {

    }

    public void ClickButton(int num)
    {
        if (selected != -1)
        {
            buttons[selected].image.color = last_button_color;
            if (with_text && texts[selected] != null)
            {
                texts[selected].color = last_text_color;
            }
        }

        selected = num;

        last_button_color = buttons[selected].image.color;
        buttons[selected].image.color = select_button_color;

        if (with_text && texts[selected] != null)
        {
            last_text_color = texts[selected].color;
            texts[selected].color = select_text_color;
        }
    }

    /// <summary>
    /// Passing the index as a parameter gives each lambda its own copy; capturing the loop variable
    /// i directly would give every button the same final value.
    /// </summary>
    private void AddListener(Button but, int num)
    {
        but.onClick.AddListener(() => { ClickButton(num); });
    }
}
