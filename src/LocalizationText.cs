using UnityEngine;
using UnityEngine.UI;

public class LocalizationText : MonoBehaviour {

	private void Awake()
	{
		GetComponent<Text> ().text = Localization.Instance.GetWord (gameObject.name);
	}
}
