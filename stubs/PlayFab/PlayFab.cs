// Stand-in for the PlayFab client SDK and its backend (a sign-in and game service): accounts,
// virtual currency and inventory kept in memory. Callbacks run at once. A new account has a
// balance of 0 and no items; a purchase the balance can't pay is an error.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public enum PlayFabErrorCode { NotAuthenticated, InvalidParams, InsufficientFunds, ItemNotFound }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public static class PlayFabClientAPI
    {
        private class Account
        {
            public Dictionary<string, int> currencies = new Dictionary<string, int>();
            public List<string> items = new List<string>();
        }

        private static Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private static Account current;

        public static bool IsClientLoggedIn() { return current != null; }

        /// <summary>Stand-in only: logs out and forgets every account.</summary>
        public static void Reset()
        {
            accounts.Clear();
            current = null;
        }

        private static bool Fail(Action<PlayFabError> onError, PlayFabErrorCode code, string message)
        {
            if (onError != null) onError(new PlayFabError { Error = code, ErrorMessage = message });
            return false;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> onSuccess, Action<PlayFabError> onError, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (string.IsNullOrEmpty(request.CustomId))
            {
                Fail(onError, PlayFabErrorCode.InvalidParams, "CustomId is empty");
                return;
            }
            bool created = !accounts.ContainsKey(request.CustomId);
            if (created && !request.CreateAccount)
            {
                Fail(onError, PlayFabErrorCode.NotAuthenticated, "No such account");
                return;
            }
            if (created) accounts[request.CustomId] = new Account();
            current = accounts[request.CustomId];
            onSuccess(new LoginResult { NewlyCreated = created });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> onSuccess, Action<PlayFabError> onError, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            // The real SDK throws a PlayFabException when no one is logged in; this stub calls
            // onError with NotAuthenticated instead, as do the two methods below.
            if (current == null && !Fail(onError, PlayFabErrorCode.NotAuthenticated, "Not logged in")) return;
            onSuccess(new GetUserInventoryResult
            {
                Inventory = current.items.Select(id => new ItemInstance { ItemId = id }).ToList(),
                VirtualCurrency = new Dictionary<string, int>(current.currencies)
            });
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> onSuccess, Action<PlayFabError> onError, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (current == null && !Fail(onError, PlayFabErrorCode.NotAuthenticated, "Not logged in")) return;
            string currency = request.VirtualCurrency ?? "";
            int balance;
            current.currencies.TryGetValue(currency, out balance);
            current.currencies[currency] = balance + request.Amount;
            onSuccess(new ModifyUserVirtualCurrencyResult { VirtualCurrency = currency, BalanceChange = request.Amount, Balance = balance + request.Amount });
        }

        /// <summary>
        /// The real PurchaseItem checks the item against the catalog named by CatalogVersion and
        /// rejects a price that differs from the catalog's; this stub ignores CatalogVersion and
        /// charges whatever Price the request gives.
        /// </summary>
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> onSuccess, Action<PlayFabError> onError, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (current == null && !Fail(onError, PlayFabErrorCode.NotAuthenticated, "Not logged in")) return;
            string currency = request.VirtualCurrency ?? "";
            int balance;
            current.currencies.TryGetValue(currency, out balance);
            if (balance < request.Price)
            {
                Fail(onError, PlayFabErrorCode.InsufficientFunds, "The balance does not cover the price");
                return;
            }
            current.currencies[currency] = balance - request.Price;
            current.items.Add(request.ItemId);
            onSuccess(new PurchaseItemResult { Items = new List<ItemInstance> { new ItemInstance { ItemId = request.ItemId } } });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest { public string TitleId; public bool CreateAccount; public string CustomId; }
    public class LoginResult { public bool NewlyCreated; }
    public class GetUserInventoryRequest { }
    public class ItemInstance { public string ItemId; }
    public class GetUserInventoryResult { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }
    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { public string VirtualCurrency; public int BalanceChange; public int Balance; }
    public class PurchaseItemRequest { public string ItemId; public string VirtualCurrency; public int Price; public string CatalogVersion; }
    public class PurchaseItemResult { public List<ItemInstance> Items; }
}
