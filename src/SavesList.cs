/*
 * Builds the list of save buttons from the XML files in the save folder and handles their load,
 * overwrite and delete actions. In the main menu, a chosen save is stored in the SaveFile
 * preference and a server is created on the map read from the file's root element. Inside a level,
 * the same button asks for confirmation and then overwrites that save through SaveAndLoad. Every
 * change to the folder is followed by GetListSaves, which rebuilds all the buttons.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class SavesList : MonoBehaviour
{
    private string folder;

    public Button button;
    public Transform parent_button;

    public InputField save_name_field;
    public GameObject confirm_panel;

    private bool main_menu = false;
    private SaveAndLoad save_and_load;
    private ServerList server_list;

    private string rewrite_save_name;//имя сохранения, если мы хотим перезаписать файл

    private List<Button> buttons = new List<Button>();
    void Start()
    {
        if (Application.loadedLevelName == "MainMenu")
        {
            server_list = GetComponent<ServerList>();
            main_menu = true;
            // Clearing the key means a new server started without picking a save loads nothing.
            PlayerPrefs.SetString("SaveFile", string.Empty);
        }
        else
        {
            save_and_load = GameObject.FindWithTag("GameManager").GetComponent<SaveAndLoad>();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            folder = GlobalCommand.GetStorageDirectory() + "/Universal Sandbox/Saves/";
        }
        else
        {
            folder = GlobalCommand.GetStorageDirectory() + "SavePc/";
        }
        GetListSaves();
    }

    public void GetListSaves()
    {
        // Old buttons are destroyed first, so each call rebuilds the list instead of adding to it.
        foreach (Button but in buttons)
        {
            Destroy(but.gameObject);
        }
        buttons.Clear();
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        DirectoryInfo dir = new DirectoryInfo(folder);

        FileInfo[] fileInfo = dir.GetFiles("*.xml");

        foreach (FileInfo file in fileInfo)
        {
            Button obj_button = Instantiate(button);
            LoadButton button_info = obj_button.GetComponent<LoadButton>();

            obj_button.transform.SetParent(parent_button);
            obj_button.transform.localScale = new Vector3(1, 1, 1);

            // The display name drops the extension, while file_name keeps it for loading and
            // deleting.
            button_info.save_name = ReadStringWithoutPoint(file.Name);
            button_info.file_name = file.Name;
            button_info.saveList = this;

            // Each file is parsed only for its root element name, the map it was saved on; a
            // malformed file gets no button, and the files after it are still listed.
            XmlDocument doc = new XmlDocument();
            using (XmlTextReader reader = new XmlTextReader(folder + file.Name))
            {
                reader.XmlResolver = null;
                try
                {
                    doc.Load(reader);
                }
                catch (XmlException)
                {
                    Destroy(obj_button.gameObject);
                    continue;
                }
            }

            XmlNode rootNode = doc.DocumentElement;

            button_info.map = rootNode.Name;

            buttons.Add(obj_button);
        }
    }

    public void DeleteFile(string filename)
    {
        string file_path = folder + "/" + filename;

        if (File.Exists(file_path))
        {
            File.Delete(file_path);
        }
        // The list is rebuilt so the deleted save's button disappears.
        GetListSaves();
    }

    public void LoadOrRewriteFile(string file, string map, string save_name)
    {
        if (main_menu)
        {
            // The stored name keeps its ".xml" extension, which SaveAndLoad's Load expects.
            PlayerPrefs.SetString("SaveFile", file);
            server_list.SetMap(map);
            server_list.CreateServer();
        }
        else
        {
            confirm_panel.SetActive(true);
            // This name has no extension because Save adds ".xml" itself.
            rewrite_save_name = save_name;
        }
    }

    public void ConfirmRewrite()
    {
        // Saving under the same name replaces the existing file.
        save_and_load.Save(rewrite_save_name);
        confirm_panel.SetActive(false);
        GetListSaves();
    }

    public void CreateNewFile()
    {
        save_and_load.Save(save_name_field.text);
        GetListSaves();
    }

    /// <summary>
    /// Collects characters up to the first dot: "my.save.xml" gives "my".
    /// </summary>
    private string ReadStringWithoutPoint(string str)
    {
        string now_string = string.Empty;
        for (int i = 0; str[i] != '.' && i < str.Length; i++)
        {
            now_string += str[i];
        }
        return now_string;
    }
}
