// Stand-in for UnityEngine.AndroidJavaClass/AndroidJavaObject, the phone's Java side: calls are recorded and printed; the store answers unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Every call made to the Java side, as "Class.method(args)", in order.</summary>
        public static readonly List<string> calls = new List<string>();
        /// <summary>The SIM type GetSIMType returns ("cmcc", "wo" or "egame").</summary>
        public static string simType = "cmcc";

        readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }

        /// <summary>
        /// For an AndroidJavaObject type this gives a new object named after the field, and for any
        /// other type the default value, where Unity reads the Java static field.
        /// </summary>
        public T GetStatic<T>(string fieldName) { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T); }
        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            // Returns the default (null or zero) for every method but GetSIMType, where Unity
            // returns the Java method's result.
            return methodName == "GetSIMType" ? (T)(object)simType : default(T);
        }
        public void Call(string methodName, params object[] args)
        {
            Record(methodName, args);
            if (methodName == "exit") Application.Quit();
            if (methodName == "Pay")
            {
                string id = args[0] as string;
                Host.AtEndOfFrame(() => ToPayManager("OnPayFailed", id));
            }
        }

        void Record(string methodName, object[] args)
        {
            string call = className.Substring(className.LastIndexOf('.') + 1) + "." + methodName + "(" + string.Join(", ", args) + ")";
            calls.Add(call);
            Console.WriteLine("Android: " + call);
        }


        static void ToPayManager(string message, string itemId)
        {
            foreach (GameObject g in Host.AllLive())
                if (g.GetComponent("PayManager") != null) { g.SendMessage(message, itemId, SendMessageOptions.DontRequireReceiver); return; }
            Debug.LogWarning("Android: no PayManager to receive " + message + "(" + itemId + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
