using System;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The player's gold and rubies as the store server keeps them; every change raises its event.
/// </summary>
public static class CurrencyManager
{
    private static int _gold;
    private static int _ruby;

    public static event Action OnGoldValueChanged = delegate { };
    public static event Action OnRubyValueChanged = delegate { };
    public static event Action<bool, int, int> OnRetrieveCurrencyData = delegate { };

    public static int Gold
    {
        get { return _gold; }
        set { _gold = value; OnGoldValueChanged(); }
    }

    public static int Ruby
    {
        get { return _ruby; }
        set { _ruby = value; OnRubyValueChanged(); }
    }

    /// <summary>
    /// Adds what the server has already granted to the wallet shown; with refresh the wallet is then read
    /// back from the server.
    /// </summary>
    public static void AddCurrency(CurrencyType type, int amount, bool refresh)
    {
        if (type == CurrencyType.GOLD) Gold += amount;
        else Ruby += amount;
        if (refresh) RetrieveCurrencyDataFromServer();
    }

    public static void RetrieveCurrencyDataFromServer()
    {
        EraDB.GameDatabase.Get(EraDB.StoreCurrencyGetAddress, (resp) =>
        {
            if (resp.exception == null && resp.response.message == "OK")
            {
                CurrencyGetResponse currency = JsonConvert.DeserializeObject<CurrencyGetResponse>(resp.response.Text);
                Gold = currency.gold;
                Ruby = currency.rubies;
                OnRetrieveCurrencyData(true, _ruby, _gold);
            }
            else
            {
                Debug.LogWarning("Getting currency failed! " + (resp.exception != null ? resp.exception.Message : resp.response.Text));
                OnRetrieveCurrencyData(false, _ruby, _gold);
            }
        }, false);
    }

    /// <summary>
    /// Asks the server to confirm a store purchase; only what it confirms is credited.
    /// </summary>
    public static void VerifyInApp(string productId, string purchaseToken)
    {
        string data = JsonConvert.SerializeObject(new StoreVerifyInAppRequest(productId, purchaseToken));
        EraDB.GameDatabase.Post(EraDB.StoreVerifyInAppAddress, data, (resp) =>
        {
            if (resp.exception == null && resp.response.message == "OK")
            {
                RetrieveCurrencyDataFromServer();
            }
            else
            {
                string reason = resp.exception != null ? resp.exception.Message : JsonConvert.DeserializeObject<ErrorResponse>(resp.response.Text).errorMessage;
                UINotification.Add("Purchase failed! " + reason, Color.red);
            }
        });
    }
}
