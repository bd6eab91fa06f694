/*
 * Shows a sprite for the current language and shows vk_icon only for ru. Its NextLanguage advances
 * the sibling Localization and then refreshes both.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationHelper : MonoBehaviour {

	private Localization localization;
	public Image image;
	public Sprite[] country_images;
	public GameObject vk_icon;

	private void Awake()
	{
		localization = GetComponent<Localization> ();
	}

	private void Start()
	{
		// The sprite index is language minus one, so country_images[0] matches ru and [1] matches
		// en.
		image.sprite = country_images[(int)localization.language - 1];
		if (localization.language == Localization.LangType.ru) {
			vk_icon.SetActive (true);
		}
	}

	public void NextLanguage()
	{
		localization.NextLanguage ();
		image.sprite = country_images[(int)localization.language - 1];
		if (localization.language == Localization.LangType.ru) {
			vk_icon.SetActive (true);
		}
		else vk_icon.SetActive (false);
	}
}
