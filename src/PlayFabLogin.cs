/*
 * Connects the player to Google Play and PlayFab, then keeps a local list of owned item IDs and a
 * money label in step with the server. On Android, Start logs in with the device ID, and a Google
 * Play connection logs in with the account string; whichever login finishes first makes the other
 * return at once. Every server call is skipped until the client is logged in. A successful login
 * or purchase reloads the item list and balance. TryPurchase checks the inventory before buying,
 * and the loading panel stays up until that check or the purchase ends.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using SA.Common.Pattern;
using UnityEngine.UI;
using System.Collections.Generic;
public class PlayFabLogin : MonoBehaviour
{
    public enum CatalogType
    {
        ItemsCatalog
    }

    /// <summary>
    /// OnChanged fires only after inventory_items has been refilled from a successful inventory
    /// request; being static, it is shared by all instances.
    /// </summary>
    public delegate void InventoryAction();
    public static event InventoryAction OnChanged;
    public GameObject load_panel;
    public Text money;


    /// <summary>
    /// Holds each inventory entry's ItemId in server order; if the server returns several of one
    /// item, the ID appears that many times.
    /// </summary>
    public List<string> inventory_items = new List<string>();
    private void Awake()
    {
        Singleton<GooglePlayConnection>.Instance.Connect();
    }
    public void Start()
    {
        // Handlers are added before the connect attempt below, so a connection reported after it
        // still reaches OnPlayerConnected; OnDestroy removes them.
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
        if (GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED)
        {
            Singleton<GooglePlayConnection>.Instance.Connect();
            Debug.Log("TryConnected");
        }
        else 
        {
            // These do nothing until PlayFab login has finished, since both check
            // IsClientLoggedIn; a successful login calls them again.
            GetInventory();
            ShowVirtualCurrency("GO");
        }

        // Runs whatever the Google Play state is.
        if (Application.platform == RuntimePlatform.Android)
            LoginPlayFab(SystemInfo.deviceUniqueIdentifier);        
    }

    #region login PlayFab
    public void LoginPlayFab(string custom_id)
    {
        // Makes repeated calls from Start and OnPlayerConnected harmless: only the first request
        // is sent once a login has succeeded.
        if (PlayFabClientAPI.IsClientLoggedIn())
            return;

        PlayFabSettings.TitleId = "YOUR_TITLE_ID";

        // CreateAccount set to true registers an unknown custom ID as a new account instead of
        // failing the login.
        var request = new LoginWithCustomIDRequest
        {
            TitleId = "YOUR_TITLE_ID",
            CreateAccount = true,
            CustomId = custom_id
        };

        PlayFabClientAPI.LoginWithCustomID(request, (result) =>
        {//If login is successful
            if (result.NewlyCreated)
            {
                Debug.Log("PVUELog - This is a new account!");
            }
            else
            {
                Debug.Log("PVUELog - This is an existing account!");
            }
            GetInventory();
            ShowVirtualCurrency("GO");
        },
        (errorCall) =>
        {//If login is a fail
            Debug.Log("PVUELog - There was an error Logging In With Custom ID (Client)! The error is: '" + errorCall.Error + "'!");
        });
    }
    #endregion

    #region common
    public void LoginPlayFabGooglePlay()
    {
    }

    void OnPlayerConnected()
    {   //This method is called when sucssesefuly connected to GooglePlay
        Debug.Log("Connected Google play!");
        Debug.Log("Current Account = " + GooglePlayManager.Instance.currentAccount);
        // The account string is kept globally and reused as the PlayFab custom ID.
        GlobalCommand.email = GooglePlayManager.Instance.currentAccount;
        LoginPlayFab(GlobalCommand.email);
    }

    void OnPlayerDisconnected()
    {
    }


    void OnDestroy()
    {//Unsubscribe events
        // Handlers are removed only while the singleton still exists.
        if (!Singleton<GooglePlayConnection>.IsDestroyed)
        {
            GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
            GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
        }
    }


    void GetInventory()
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            Debug.Log("Inventory");
            var request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request, (result) =>
            {
                // Cleared only when the new inventory has come, so a failed request keeps the old one.
                if(inventory_items.Count != 0)
                {
                    inventory_items.Clear();
                }

                // Example: an inventory of items A then B leaves inventory_items as [A, B].
                for (int i = 0; i < result.Inventory.Count; ++i)
                {
                    
                    print(result.Inventory[i].ItemId);
                    inventory_items.Add(result.Inventory[i].ItemId);
                }

                if (OnChanged != null)
                {
                    OnChanged();
                }
            },
            (errorCall) =>
            {
                Debug.Log("PVUELog - There was an error Getting User Inventory (Client)! The error is: '" + errorCall.Error + "'!");
            });
        }
    }

    /// <summary>
    /// Reads the inventory first. If any entry's ItemId equals itemID, it hides the panel and stops
    /// without buying. Otherwise it calls PurchaItemReady, which hides the panel when the purchase
    /// ends. A failed inventory read also hides the panel.
    /// </summary>
    public void TryPurchase(string VirtualCurrency, int Money, string itemID, string catalogVersion)
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            OpenLoadMenu(true);
            bool CheckPurch = true;
            var request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request, (result) =>
            {
                for (int i = 0; i < result.Inventory.Count; ++i)
                {
                    if (result.Inventory[i].ItemId == itemID)
                    {
                        CheckPurch = false;
                        OpenLoadMenu(false);
                        return;
                    }
                }

                print("Check 2 " + CheckPurch);
                PurchaItemReady(VirtualCurrency, Money, itemID, catalogVersion);
            },
            (errorCall) =>
            {
                OpenLoadMenu(false);
                CheckPurch = false;
            });

        }

    }



    void PurchaItemReady(string VirtualCurrency, int Money, string itemID, string catalogVersion)
    {
        // Price and VirtualCurrency are passed through unchanged from the caller of TryPurchase.
        var request = new PurchaseItemRequest
        {
            ItemId = itemID,
            VirtualCurrency = VirtualCurrency,
            Price = Money,
            CatalogVersion = catalogVersion
        };

        PlayFabClientAPI.PurchaseItem(request, (result) =>
        {//If purchase is successful
            Debug.Log("Dummy Purchase success");
            ShowVirtualCurrency(request.VirtualCurrency); // Обновляем вальюту после покупки
            // The panel is hidden on both the success and the failure path, so the loading screen
            // never stays up after a reply.
            GetInventory();
            OpenLoadMenu(false);
        },
        (errorCall) =>
        {//If purchase is a fail
            OpenLoadMenu(false);
        });
    }

    /// <summary>
    /// Sends an add request that carries only the currency code, with no amount set, and writes the
    /// returned balance into money. A null code leaves the currency unset.
    /// </summary>
    public void ShowVirtualCurrency(string VirtualCurrency = null)
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest()
            {
                VirtualCurrency = VirtualCurrency
            };
            PlayFabClientAPI.AddUserVirtualCurrency(request, (result) =>
            {
                money.text = result.Balance.ToString();
            },
            (errorCall) =>
            {
                Debug.Log("PVUELog - There was an error Adding User Virtual Currency (Client)! The error is: '" + errorCall.Error + "'!");
            });
        }
    }

    /// <summary>
    /// Adds amount to the "GO" currency and shows the new balance. Errors are only logged, so money
    /// keeps its old text.
    /// </summary>
    public void AddVirtualCurrency(int amount)
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
                string VirtualCurrency = "GO";
                AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest()
                {
                    VirtualCurrency = VirtualCurrency,
                    Amount = amount
                };
                PlayFabClientAPI.AddUserVirtualCurrency(request, (result) =>
                {
                    money.text = result.Balance.ToString();
                },
                (errorCall) =>
                {
                    Debug.Log("PVUELog - There was an error Adding User Virtual Currency (Client)! The error is: '" + errorCall.Error + "'!");
                });
        }
    }
    #endregion


    /// <summary>
    /// TryPurchase shows the panel, and each of its end paths hides it again.
    /// </summary>
    void OpenLoadMenu(bool actice)
    {
        load_panel.SetActive(actice);
    }


}
