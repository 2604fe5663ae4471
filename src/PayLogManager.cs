/*
 * Keeps payment records in memory, keyed by id.
 */
using UnityEngine;
using System.Collections.Generic;

public class PayLogManager {
    //玩家支付记录
    static Dictionary<ulong,PayLog> payLogs=new Dictionary<ulong, PayLog>();

    public static void Init(List<PayLog> list) {
        payLogs.Clear();
        foreach(PayLog log in list) {
            // Dictionary.Add throws if the list repeats an id.
            payLogs.Add(log.id,log);
            
        }
    }

    public static void Init(PayLog payLog) {
        // State 0 inserts or replaces the record; any other state removes it.
        if (payLog.state==0) {
            if (payLogs.ContainsKey(payLog.id)) {
                payLogs[payLog.id]=payLog;
            }else {
                payLogs.Add(payLog.id,payLog);
            }
        }else {
            if (payLogs.ContainsKey(payLog.id)) {
                payLogs.Remove(payLog.id);
            }
        }
        
    }
}
