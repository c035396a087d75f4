// Stands in for the receipt-verification server behind InAppVerifier's WWW POST: answers "NOT VALID"
// unless a test sets "VALIDATED", or null for no answer.
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

public static class ReceiptServer
{
    public static string Answer = "NOT VALID";

    [ModuleInitializer]
    internal static void Install()
    {
        EngineHost.WebServer = Handle;
    }

    [RuntimeInitializeOnLoadMethod]
    private static void ResetState()
    {
        Answer = "NOT VALID";
        Install();
    }

    private static string Handle(string url, byte[] body)
    {
        Debug.Log("ReceiptServer: " + url + " " + Encoding.UTF8.GetString(body ?? new byte[0]) + " -> "
            + (Answer ?? "(no answer)"));
        return Answer;
    }
}
