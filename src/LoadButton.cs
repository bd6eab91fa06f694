/*
 * Row for one save: the first child Text gets the save name, the second gets the map. A click asks
 * the SavesList to load or rewrite that file.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadButton : MonoBehaviour {

	[HideInInspector]public SavesList saveList;
	[HideInInspector]public string save_name;
	[HideInInspector]public string file_name;
	public string map;

	private void Start()
	{
		var text = GetComponentsInChildren<Text> ();
		text [0].text = save_name;
		text [1].text = map;
		AddListener (GetComponent<Button> (), file_name);
	}

	public void DeleteSave()
	{
		saveList.DeleteFile (file_name);
	}

	void AddListener(Button b, string file) {
		// The lambda captures file and reads map and save_name when clicked.
		b.onClick.AddListener(()=> {
			saveList.LoadOrRewriteFile(file, map, save_name);
		});
	}
}
