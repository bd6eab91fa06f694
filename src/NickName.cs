using UnityEngine;
using UnityEngine.UI;

public class NickName : MonoBehaviour
{
	public InputField nick_name;

	void Start()
	{
		// The saved or generated name is pushed to Photon here; SetName stores and pushes later edits.
		if (PlayerPrefs.HasKey("NameTest"))
		{
			string Name = PlayerPrefs.GetString("NameTest");
			PhotonNetwork.playerName = Name;
			nick_name.text = Name;
		}
		else
		{
			// Random.Range with ints excludes the max, giving Player0 to Player9999.
			string Name = "Player" + Random.Range(0, 10000);
			PlayerPrefs.SetString("NameTest", Name);
			PhotonNetwork.playerName = Name;
			nick_name.text = Name;
		}
	}

	public void SetName(string name)
	{
		PlayerPrefs.SetString("NameTest", name);
		PhotonNetwork.playerName = name;
	}
}
