/*
 * Reports gameplay and purchase events to the Flurry analytics service. Awake configures and
 * starts the session, then subscribes static recorders to GUIController's static events; the
 * public Record methods are called directly by other code. Every save-me recorder funnels into one
 * SAVE_ME event with level, currency and action parameters. Every special-offer recorder funnels
 * into one SPECIAL_OFFER event with type and action parameters. Awake never unsubscribes, so each
 * instance whose Awake runs adds another subscription, and each GUIController event is then logged
 * once per such instance.
 */
using UnityEngine;

using System.Collections.Generic;

public class ColliderStats : MonoBehaviour
{
    #region AppId
    private const string APP_ID = "DUMMYID";

    /// <summary>
    /// Event names under which the parameter dictionaries are logged.
    /// </summary>
    private const string m_SetFasterTappedKey = "FASTER_TAPPED";
    private const string m_SaveMeKey = "SAVE_ME";
    private const string m_SpecialOfferKey = "SPECIAL_OFFER";

    /// <summary>
    /// Currency values. inapp marks item save-mes, ad marks ad-based ones, and real marks coin pack
    /// purchases.
    /// </summary>
    private const string m_inappLit = "inapp";
    private const string m_adLit = "ad";
    private const string m_realLit = "real";

    /// <summary>
    /// Action values, shared by save-me and special-offer events.
    /// </summary>
    private const string m_timeoutLit = "timed_out";
    private const string m_dismissedLit = "dismissed";
    private const string m_usedLit = "used";
    private const string m_cancelledLit = "cancelled";
    private const string m_failedLit = "failed";
    private const string m_boughtLit = "bought";

    /// <summary>
    /// Parameter keys. level and currency appear only in SAVE_ME, type only in SPECIAL_OFFER, and
    /// action in both.
    /// </summary>
    private const string m_levelLit = "level";
    private const string m_currencyLit = "currency";
    private const string m_actionLit = "action";
    private const string m_offerTypeLit = "type";

    /// <summary>
    /// Offer type values produced by OfferType2String. ad_offer is also used directly by
    /// RecordSpecialAdOfferUsed.
    /// </summary>
    private const string m_specAdLit = "ad_offer";
    private const string m_specCoinLit = "coins_offer";
    private const string m_specShipLit = "remove_ships";
    #endregion

    #region Mono
    void Awake()
    {
        // configure Flurry
        Flurry.SetAppVersion("2.1.4");
        Flurry.SetCrashReporting(true);
        Flurry.SetSessionTimeout(120);

        // start Flurry session with ID
        Flurry.StartSession(APP_ID);

        // setup static functions for "special" events
        // specifically those that happen in GUIController
        GUIController.OnSaveMeTimedOut += RecordSaveMeTimedOut;
        GUIController.OnSaveMeDismissed += RecordSaveMeDismissed;
        GUIController.OnSaveMeUsed += RecordSaveMeUsed;
        GUIController.OnSaveMeWithAdUsed += RecordSaveMeWithAdUsed;
        GUIController.OnSaveMeCoinPackCanceled += RecordSaveMeCoinPackCanceled;
        GUIController.OnSaveMeCoinPackPurchaseFailed += RecordSaveMeCoinPackPurchaseFailed;
        GUIController.OnSaveMeCoinPackPurchasedSuccess += RecordSaveMeCoinPackBought;
        GUIController.OnSetFasterTapped += RecordSetFasterTapped;
        GUIController.OnSpecialOfferDismissed += RecordSpecialOfferDismissed;
    }
    #endregion

    #region Record Functions
    static void RecordSetFasterTapped()
    {
        // The UserProfile flag gates the event, so taps after the first log nothing while the flag
        // stays set.
        if (!UserProfile.GetFasterTapped())
        {
            UserProfile.SetFasterTapped();

            Flurry.LogEvent(m_SetFasterTappedKey);
        }
    }

    static void RecordSaveMeTimedOut(int saveMeLevel, SaveMeType type)
    {
        // Any type other than ITEMS_SAVEME is reported as the ad currency.
        string currency = (type == SaveMeType.ITEMS_SAVEME) ? m_inappLit : m_adLit;
        RecordGenericSaveMeEvent(saveMeLevel, currency, m_timeoutLit);
    }

    static void RecordSaveMeDismissed(int saveMeLevel, SaveMeType type)
    {
        string currency = (type == SaveMeType.ITEMS_SAVEME) ? m_inappLit : m_adLit;
        RecordGenericSaveMeEvent(saveMeLevel, currency, m_dismissedLit);
    }

    /// <summary>
    /// A save-me used without an ad is reported with the inapp currency.
    /// </summary>
    static void RecordSaveMeUsed(int saveMeLevel)
    {
        RecordGenericSaveMeEvent(saveMeLevel, m_inappLit, m_usedLit);
    }

    static void RecordSaveMeWithAdUsed(int saveMeLevel)
    {
        RecordGenericSaveMeEvent(saveMeLevel, m_adLit, m_usedLit);
    }

    static void RecordSaveMeCoinPackCanceled(int saveMeLevel)
    {
        RecordGenericSaveMeEvent(saveMeLevel, m_realLit, m_cancelledLit);
    }

    static void RecordSaveMeCoinPackPurchaseFailed(int saveMeLevel)
    {
        RecordGenericSaveMeEvent(saveMeLevel, m_realLit, m_failedLit);
    }

    static void RecordSaveMeCoinPackBought(int saveMeLevel)
    {
        RecordGenericSaveMeEvent(saveMeLevel, m_realLit, m_boughtLit);
    }

    /// <summary>
    /// Example: level 3 with an ad save-me used logs SAVE_ME with level "3", currency "ad" and
    /// action "used".
    /// </summary>
    static void RecordGenericSaveMeEvent(int saveMeLevel, string currency, string action)
    {
        Dictionary<string, string> eventDictionary = new Dictionary<string, string>
        {
            { m_levelLit, saveMeLevel.ToString() },
            { m_currencyLit, currency },
            { m_actionLit, action }
        };

        Flurry.LogEventWithParams(m_SaveMeKey, eventDictionary);
    }

    static void RecordSpecialOfferDismissed(SpecialOfferType offerType)
    {
        RecordGenericSpecialOfferEvent(OfferType2String(offerType), m_dismissedLit);
    }

    /// <summary>
    /// Takes no offer type and always reports ad_offer.
    /// </summary>
    public static void RecordSpecialAdOfferUsed()
    {
        RecordGenericSpecialOfferEvent(m_specAdLit, m_usedLit);
    }

    public static void RecordSpecialOfferPurchaseFailed(SpecialOfferType offerType)
    {
        RecordGenericSpecialOfferEvent(OfferType2String(offerType), m_failedLit);
    }

    public static void RecordSpecialOfferPurchaseSucceeded(SpecialOfferType offerType)
    {
        RecordGenericSpecialOfferEvent(OfferType2String(offerType), m_boughtLit);
    }

    /// <summary>
    /// Any type other than EAdFree and ECoinsPromo, including values added later, maps to
    /// remove_ships.
    /// </summary>
    private static string OfferType2String(SpecialOfferType offerType)
    {
        string offerTypeStr;
        if (offerType == SpecialOfferType.EAdFree)
        {
            offerTypeStr = m_specAdLit;
        }
        else if (offerType == SpecialOfferType.ECoinsPromo)
        {
            offerTypeStr = m_specCoinLit;
        }
        else
        {
            offerTypeStr = m_specShipLit;
        }
        return offerTypeStr;
    }

    /// <summary>
    /// Example: a failed coins promo purchase logs SPECIAL_OFFER with type "coins_offer" and action
    /// "failed".
    /// </summary>
    static void RecordGenericSpecialOfferEvent(string offerType, string action)
    {
        Dictionary<string, string> eventDictionary = new Dictionary<string, string>
        {
            { m_offerTypeLit, offerType },
            { m_actionLit, action }
        };

        Flurry.LogEventWithParams(m_SpecialOfferKey, eventDictionary);
    }
    #endregion
}
