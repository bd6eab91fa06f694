/*
 * Loads XML translations into three index-aligned lists (element names, Ru values and En values).
 * It then fills the assigned Text components with the words for the current language. The language
 * comes from PlayerPrefs, or from the system language on first run, and is saved again whenever it
 * changes. The T key or NextLanguage moves through the languages and retranslates. The static
 * Instance lets other components look words up.
 */
using System.Xml;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Localization : MonoBehaviour {
	
	public enum LangType
	{
		/// <summary>
		/// Index 0 holds the XML element names used as lookup keys rather than a language.
		/// </summary>
		key,
		ru,
		en
	}

	public LangType language = LangType.ru;
	public Dictionary<LangType, List<string>> Words;
	public string path = "Assets/Resources/";
	public string file_name = "Localization";
	public Text[] translate_text;

	public static Localization Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		SetSystemLanguage ();
		// Built here, before any Start, so LocalizationText can read them in its Start.
		Words = new Dictionary<LangType, List<string>> ();
		var lang_types = Enum.GetValues (typeof(LangType));
		foreach (var lang_type in lang_types)
			Words [(LangType)lang_type] = new List<string> ();
		LoadWords ();
	}

	void Start()
	{
		Translation ();
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.T))
			NextLanguage ();
	}

	void SetSystemLanguage()
	{
		// A stored preference wins. With none saved, Russian systems get ru and every other system
		// gets en.
		if (PlayerPrefs.HasKey ("language"))
			language = (LangType)PlayerPrefs.GetInt ("language");
		else
			if (Application.systemLanguage == SystemLanguage.Russian)
				language = LangType.ru;
			else
				language = LangType.en; 
	}

	void SetLanguage(LangType lang)
	{
		language = lang;
		PlayerPrefs.SetInt ("language", (int)lang);
		Translation ();
	}

	/// <summary>
	/// Editor helper that writes a skeleton file with one element per assigned Text, named after
	/// its GameObject, with empty Ru and En attributes. It refuses to overwrite an existing file.
	/// </summary>
	public void CreateFileTranslation()
	{
		string path = this.path + file_name + ".xml";
		if (File.Exists (path)) {
			Debug.LogError ("Файл Уже Создан");
			return;
		}
		XmlTextWriter textWritter = new XmlTextWriter (path, Encoding.GetEncoding("utf-8"));
		textWritter.Formatting = Formatting.Indented;

		XmlDocument doc = new XmlDocument ();
		XmlNode rootNode = doc.CreateElement ("Words");
		doc.AppendChild (rootNode);

		foreach (var word in translate_text) {
			XmlElement leaf = doc.CreateElement (word.name);
			XmlAttribute ru = doc.CreateAttribute ("Ru");
			ru.Value = string.Empty;

			XmlAttribute en = doc.CreateAttribute ("En");
			en.Value = string.Empty;

			leaf.SetAttributeNode (ru);
			leaf.SetAttributeNode (en);

			rootNode.AppendChild (leaf);
		}
		doc.Save (textWritter);
		textWritter.Close ();
	}

	public void LoadWords()
	{
		// Loads from Resources by name, so the path field plays no part here.
		var textAsset = Resources.Load (file_name) as TextAsset;

		XmlTextReader textReader = new XmlTextReader (new StringReader (textAsset.text));
		textReader.XmlResolver = null;
		XmlDocument doc = new XmlDocument ();
		doc.XmlResolver = null;
		doc.Load (textReader);
		XmlNode rootNode = doc.DocumentElement;
		// Each child element adds one entry to all three lists, which keeps index i matching
		// across them.
		foreach (XmlNode node in rootNode.ChildNodes) {
			Words [LangType.key].Add (node.Name);
			Words [LangType.ru].Add (GetString (node, "Ru"));
			Words [LangType.en].Add (GetString (node, "En"));
		}
		textReader.Close ();
	}

	public string GetWord(string key)
	{
		// Linear search; with duplicate keys the first wins, and an unknown key gives an empty
		// string.
		for (int i = 0; i < Words [LangType.key].Count; i++)
			if (Words [LangType.key] [i] == key)
				return Words [language] [i];
		return string.Empty;
	}

	void Translation()
	{
		foreach (var word in translate_text)
			word.text = GetWord (word.name);
	}

	public void NextLanguage()
	{
		var lang_types = Enum.GetValues (typeof(LangType));
		int lang = (int)language + 1;
		// Wrapping to ru skips key, so cycling only alternates between the real languages.
		if (lang >= lang_types.Length)
			lang = (int)LangType.ru;
		SetLanguage ((LangType)lang);
	}

	XmlAttribute attribute(string name, XmlDocument doc, string value)
	{
		XmlAttribute attr = doc.CreateAttribute (name);
		attr.Value = value;
		return attr;
	}

	private string GetString(XmlNode node, string name)
	{
		try {
			// A missing attribute makes the indexer return null, and the exception that follows is
			// caught, so the word becomes "None".
			return node.Attributes [name].Value;
		} catch {
			return "None";
		}
	}
}
