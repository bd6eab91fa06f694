/*
 * In Start, sets the sibling Text to the word keyed by this GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationText : MonoBehaviour {

	private void Start()
	{
		GetComponent<Text> ().text = Localization.Instance.GetWord (gameObject.name);
	}
}
