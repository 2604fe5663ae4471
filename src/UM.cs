/*
 * Static wrapper around the Umeng analytics SDK. Start initializes it with an app key and channel
 * id and turns SDK logging off. The static methods forward level, payment, purchase, item use,
 * bonus, user level and custom events. The level calls share curlevel, so StartLevel must run
 * first for the finish and fail reports to name the right level.
 */
using UnityEngine;
using System.Collections.Generic;

public class UM : MonoBehaviour
{
    /// <summary>
    /// Set only by StartLevel. Until then, the finish, fail, quit and restart reports pass null.
    /// </summary>
    private static string curlevel;

	// Use this for initialization
	void Start () {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "YOUR_CHANNEL_ID");
        Umeng.Analytics.SetLogEnabled(false);
	}

    public static void StartLevel(string level)
    {
		curlevel = level;
        Umeng.GA.StartLevel(curlevel);
        // Besides the level start, each entry is also counted as a battle_enter event labelled
        // with the level.
        Umeng.Analytics.Event("battle_enter", curlevel);
    }
     
    public static void FinishLevel()
    {
        Umeng.GA.FinishLevel(curlevel);
    }
     
    public static void FailLevel()
    {
        Umeng.GA.FailLevel(curlevel); 
    }
     
    public static void QuitLevel()
    {
        // Quitting and restarting are both reported to Umeng as a failed level, exactly like
        // FailLevel.
        Umeng.GA.FailLevel(curlevel);
    }
     
    public static void RestartLevel()
    {
        Umeng.GA.FailLevel(curlevel);
    }
     
    public static void Pay(double cash, string item)
    {
        // Passes cash both as the money paid and as the virtual amount obtained, for one item,
        // with the silvershell source.
        Umeng.GA.Pay(cash, Umeng.GA.PaySource.silvershell, item, 1, cash);
    }

    public static void PayFailed(string id)
    {
        Umeng.Analytics.Event("pay_failed",id);
    }

    public static void PayCancel(string id)
    {
        Umeng.Analytics.Event("pay_cancel",id);
    }
     
    public static void Buy(string id, double price)
    { 
        // The purchase is always reported as one unit at the given price.
        Umeng.GA.Buy(id, 1, price);
    }
         
    public static void Use(string item, int amount, double price)
    {
        Umeng.GA.Use(item, amount, price);
    }
     
    public static void Bonus(double coin, Umeng.GA.BonusSource source)
    { 
        Umeng.GA.Bonus(coin, source);
    }
     
    public static void Bonus(string item, int amount, double price, Umeng.GA.BonusSource source)
    { 
        Umeng.GA.Bonus(item, amount, price, source);
    }
     
    public static void SetUserLevel(string level)
    { 
        Umeng.GA.SetUserLevel(level);
    }

    public static void Event(string eventId)
    {
        Umeng.Analytics.Event(eventId);
    }

    public static void Event(string eventId, string label)
    {
        Umeng.Analytics.Event(eventId, label);
    }

    public static void Event(string eventId, Dictionary<string, string> attributes)
    {
        Umeng.Analytics.Event(eventId, attributes);
    }

    public static void Event(string eventId, Dictionary<string, string> attributes, int value)
    {
        Umeng.Analytics.Event(eventId, attributes, value);
    }
}
