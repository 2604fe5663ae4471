/*
 * Event payload for PAY_RESULT: outcome type (one of the three constants), pay ID, and an error
 * integer that PayManager always sets to 0.
 */
using UnityEngine;

public class PayResult
{
    public string type;
    public string id;
    public int errInt;
    public PayResult(string _type, string _id, int _errInt)
    {
        type = _type;
        id = _id;
        errInt = _errInt;
    }

    public static string PAY_SUCCESS = "pay_success";
    public static string PAY_FAILED = "pay_failed";
    public static string PAY_CANCEL = "pay_cancel";
}
