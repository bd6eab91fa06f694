/*
 * For a player with an email set, grants 50 units of virtual currency through PlayFab once a
 * minute. Each success posts a localized chat message. If the client is not logged in, it logs in
 * with the email as custom ID, and the login callback grants 50.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class MoneyAdd : MonoBehaviour {

	private void Awake()
	{
		// Without an email the coroutine never starts, so no currency is ever granted.
		if (GlobalCommand.email == null)
			return;
		StartCoroutine ("AddMoney");
	}

	IEnumerator AddMoney()
	{
		while (true) {
			yield return new WaitForSeconds (60f);
			AddVirtualCurrency (50);
		}
	}

	/// <summary>
	/// Adds the virtual currency.
	/// </summary>
	public void AddVirtualCurrency(int amount){
		if (PlayFabClientAPI.IsClientLoggedIn ()) {
			string virtualCurrencyId = "GO";
			var newReq = new AddUserVirtualCurrencyRequest {
				VirtualCurrency = virtualCurrencyId,
				Amount = amount
			};
			PlayFabClientAPI.AddUserVirtualCurrency(newReq, result => {
				ChatManager.Instance.PostGreenMessage (Localization.Instance.GetWord ("AddMoney"));
			},
				errorCall => {
					Debug.Log("PVUELog - There was an error Adding User Virtual Currency (Client)! The error is: '"
						+ errorCall.Error + "'!"); }, null, null);
		}
		else
			LoginPlayFab (GlobalCommand.email);
	}

	public void LoginPlayFab(string custom_id)
	{
		PlayFabSettings.TitleId = "YOUR_TITLE_ID";
		// CreateAccount makes an unknown custom ID create a new account instead of failing.
		var request = new LoginWithCustomIDRequest () {TitleId = "YOUR_TITLE_ID", CreateAccount=true, CustomId = custom_id};
		PlayFabClientAPI.LoginWithCustomID (request, result => {
			AddVirtualCurrency(50);
		}, errorCall => {
			// Failures are only logged; the next tick of the coroutine tries again.
			Debug.Log("PVUELog - There was an error Logging In With Custom ID (Client)! The error is: '"
				+ errorCall.Error + "'!"); }, null, null);
	}
}
