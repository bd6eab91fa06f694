/*
 * Writes the scene's root-level props, vehicles and mechanisms to an XML file and recreates them
 * from one through Photon. Start picks the save folder per platform and, on the master client,
 * loads the file named in the SaveFile preference. Save names the root element after the current
 * level and each child element after the object's name cut at its first '('. It stores position,
 * rotation, the kinematic flag and vehicle HP as attributes. Load uses each element name as both
 * the resource name and the network prefab name.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;

public class SaveAndLoad : MonoBehaviour
{
    /// <summary>
    /// Working list filled by Save and cleared at its end; any entries already in it when Save runs
    /// are written too.
    /// </summary>
    public List<Transform> objects;

    private string folder;

    private GameManager game_manager;

    void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            folder = GlobalCommand.GetStorageDirectory() + "/Universal Sandbox/Saves/";
        }
        else
        {
            folder = "Assets/SavePc/";
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }

        if (PhotonNetwork.isMasterClient)
        {
            LoadLevelOnStart();
        }
    }

    private void LoadLevelOnStart()
    {
        // SavesList stores the chosen file name, extension included, under this key and clears the
        // key in the main menu; an empty value means no save was chosen.
        string save_name = PlayerPrefs.GetString("SaveFile");

        if (save_name != string.Empty)
        {
            Load(save_name);
        }
    }

    public void Save(string fileName)
    {
        GameObject[] props = GameObject.FindGameObjectsWithTag("Prop");
        GameObject[] vehicles = GameObject.FindGameObjectsWithTag("Vehicle");
        GameObject[] mechanisms = GameObject.FindGameObjectsWithTag("Mechanism");

        foreach (var prop in props)
        {
            // Children are skipped, so only the top object of each hierarchy gets an element.
            if (prop.transform.parent == null)
            {
                objects.Add(prop.transform);
            }
        }
        foreach (var vehicle in vehicles)
        {
            if (vehicle.transform.parent == null)
            {
                objects.Add(vehicle.transform);
            }
        }

        foreach (var mechan in mechanisms)
        {
            if (mechan.transform.parent == null)
            {
                objects.Add(mechan.transform);
            }
        }

        XmlDocument doc = new XmlDocument();
        // The root name is the level name, which SavesList reads back as the map to open.
        XmlNode rootNode = doc.CreateElement(Application.loadedLevelName);
        doc.AppendChild(rootNode);

        for (int i = 0; i < objects.Count; i++)
        {
            // Example: an object named "Crate(Clone)" gives the element and prefab name "Crate".
            XmlElement element = doc.CreateElement(GetCurrentName(objects[i].name));

            // In private building mode only this client's own objects are saved, and each saved
            // object then needs a Prop component.
            if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Private)
            {
                Prop p = objects[i].GetComponent<Prop>();

                if (!p.photonView.isMine)
                {
                    continue;
                }
            }

            Rigidbody r_b = objects[i].GetComponent<Rigidbody>();
            element.SetAttributeNode(attribute("Px", doc, objects[i].position.x));
            element.SetAttributeNode(attribute("Py", doc, objects[i].position.y));
            element.SetAttributeNode(attribute("Pz", doc, objects[i].position.z));

            element.SetAttributeNode(attribute("Rx", doc, objects[i].eulerAngles.x));
            element.SetAttributeNode(attribute("Ry", doc, objects[i].eulerAngles.y));
            element.SetAttributeNode(attribute("Rz", doc, objects[i].eulerAngles.z));
            // Each saved object is expected to carry a Rigidbody for the kinematic flag.
            element.SetAttributeNode(attribute("Kinematic", doc, r_b.isKinematic));

            if (objects[i].tag == "Vehicle")
            {
                element.SetAttributeNode(attribute("Hp", doc, objects[i].GetComponent<Vehicle>().current_hp));
            }

            rootNode.AppendChild(element);
        }

        // Clearing keeps the next Save from writing these objects twice.
        objects.Clear();

        doc.Save(folder + fileName + ".xml");
    }

    /// <summary>
    /// Save adds ".xml" to the name it is given but Load does not, so callers pass the full file
    /// name, such as "level.xml".
    /// </summary>
    public void Load(string fileName)
    {
        if (!File.Exists(folder + fileName))
        {
            Debug.Log("Файла нет");
            return;
        }

        XmlDocument doc = new XmlDocument();
        // The file is closed even when it doesn't parse.
        using (XmlTextReader reader = new XmlTextReader(folder + fileName))
        {
            // With no resolver, external resources referenced by the file are not fetched.
            reader.XmlResolver = null;
            doc.Load(reader);
        }

        XmlNode rootNode = doc.DocumentElement;

        foreach (XmlNode node in rootNode.ChildNodes)
        {
            // Elements with no matching prefab under Resources are skipped before any count is
            // taken.
            GameObject resource = Resources.Load<GameObject>(node.Name);
            if (resource == null)
            {
                continue;
            }

            // Names starting with "Prop" count against the prop limit and everything else against
            // the vehicle limit, short names such as "Pro" included.
            if (node.Name.StartsWith("Prop"))
            {
                // An object over its limit is skipped, and loading goes on with the rest.
                if (RoomProperties.GetPropsCount() >= RoomProperties.GetMaxProps())
                {
                    continue;
                }
                // The room count is raised before the object is created.
                RoomProperties.AddPropsCount(1);
            }
            else
            {
                if (RoomProperties.GetVehiclesCount() >= RoomProperties.GetMaxVehicles())
                {
                    continue;
                }
                RoomProperties.AddVehiclesCount(1);
            }

            Vector3 new_pos = new Vector3(GetFloat(node, "Px"), GetFloat(node, "Py"), GetFloat(node, "Pz"));
            Vector3 new_angle = new Vector3(GetFloat(node, "Rx"), GetFloat(node, "Ry"), GetFloat(node, "Rz"));
            bool is_kinematic = GetBool(node, "Kinematic");

            GameObject main_instantiate;
            // In shared building mode the object is created as a scene object, owned by the room
            // rather than by this client.
            if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Share)
            {
                main_instantiate = PhotonNetwork.InstantiateSceneObject(node.Name, new_pos, Quaternion.Euler(new_angle), 0, null);
            }
            else
            {
                main_instantiate = PhotonNetwork.Instantiate(node.Name, new_pos, Quaternion.Euler(new_angle), 0, null);
            }

            // Only a true flag is applied; false leaves the prefab's own setting.
            if (is_kinematic)
            {
                main_instantiate.GetComponent<Prop>().SetKinematic(is_kinematic);
            }

            if (main_instantiate.tag == "Vehicle")
            {
                float hp = GetFloat(node, "Hp");
                Vehicle vehicle = main_instantiate.GetComponent<Vehicle>();
                // A missing or unparsable Hp reads as 0 and fails this check, so the vehicle keeps
                // its default HP; a value above max_hp is ignored the same way.
                if (hp <= vehicle.max_hp && hp > 0)
                {
                    vehicle.current_hp = hp;
                }
            }
        }
    }

    /// <summary>
    /// Copies characters up to the first '(', or the whole name if there is none.
    /// </summary>
    private string GetCurrentName(string name)
    {
        string temp_name = string.Empty;
        for (int i = 0; i < name.Length; i++)
        {
            if (name[i] == '(')
            {
                break;
            }
            temp_name += name[i];
        }
        return temp_name;
    }

    /// <summary>
    /// These overloads write the value's ToString text, which the Get methods below parse back.
    /// </summary>
    private XmlAttribute attribute(string name, XmlDocument doc, float value)
    {
        XmlAttribute attr = doc.CreateAttribute(name);
        attr.Value = value.ToString();
        return attr;
    }
    private XmlAttribute attribute(string name, XmlDocument doc, int value)
    {
        XmlAttribute attr = doc.CreateAttribute(name);
        attr.Value = value.ToString();
        return attr;
    }
    private XmlAttribute attribute(string name, XmlDocument doc, bool value)
    {
        XmlAttribute attr = doc.CreateAttribute(name);
        attr.Value = value.ToString();
        return attr;
    }
    private XmlAttribute attribute(string name, XmlDocument doc, string value)
    {
        XmlAttribute attr = doc.CreateAttribute(name);
        attr.Value = value;
        return attr;
    }
    /// <summary>
    /// The Get methods fall back to 0 or false when the attribute is missing or does not parse, so
    /// one bad value never stops Load.
    /// </summary>
    private float GetFloat(XmlNode node, string name)
    {
        try
        {
            return float.Parse(node.Attributes[name].Value);
        }
        catch
        {
            return 0;
        }
    }
    private int GetInt(XmlNode node, string name)
    {
        try
        {
            return int.Parse(node.Attributes[name].Value);
        }
        catch
        {
            return 0;
        }
    }

    private bool GetBool(XmlNode node, string name)
    {
        try
        {
            return bool.Parse(node.Attributes[name].Value);
        }
        catch
        {
            return false;
        }
    }
}
