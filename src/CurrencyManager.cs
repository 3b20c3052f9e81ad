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
    /// Adds to the local wallet; with updateServer the amount is also bought on the server.
    /// </summary>
    public static void AddCurrency(CurrencyType type, int amount, bool updateServer)
    {
        if (type == CurrencyType.GOLD) Gold += amount;
        else Ruby += amount;
        if (!updateServer) return;
        string address = type == CurrencyType.GOLD ? EraDB.StoreGoldBuyAddress : EraDB.StoreRubyBuyAddress;
        string data = type == CurrencyType.GOLD
            ? JsonConvert.SerializeObject(new StoreGoldBuyRequest(HeroData.Instance.charId, amount))
            : JsonConvert.SerializeObject(new StoreRubyBuyRequest(amount));
        EraDB.GameDatabase.Post(address, data, (resp) => RetrieveCurrencyDataFromServer());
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
    /// Asks the server to confirm a store purchase; the server credits what it confirms.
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
