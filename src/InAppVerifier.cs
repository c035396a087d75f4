/*
 * Checks a Unity IAP purchase in up to three stages and stops at the stage chosen by a
 * VerificationStrenght value. The first stage validates the receipt locally with
 * CrossPlatformValidator. The second posts the receipt as JSON to a store-specific server and
 * searches the reply text for marker strings. On the iOS path only, a third stage looks the
 * transaction ID up in Parse. Each public method just starts a coroutine, so the result arrives
 * later through one of the three delegates passed in. Server and Parse waits poll every
 * kCheckPeriod seconds until _checkTimeout is used up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Text;
using System.Threading.Tasks;
using Parse;
using SimpleJSON;

public class InAppVerifier : MonoBehaviour
{
    /// <summary>
    /// Its login flags decide whether the iOS transaction-ID check runs, so it must be assigned
    /// before an iOS ReceiptAndIDVerify call reaches that point.
    /// </summary>
    [SerializeField] private ParseManager _pm;

    /// <summary>
    /// Holds the pending Parse query between polls of IdVerifyCorutine; only that coroutine reads
    /// it.
    /// </summary>
    private Task<ParseObject> _task;

    /// <summary>
    /// Exactly one of these callbacks is chosen per branch of a verification run and receives the
    /// product being checked.
    /// </summary>
    public delegate void VerifyFail(Product product);
    public delegate void VerifySuccess(Product product);
    public delegate void VerifyServerError(Product product);

    private const string kiOSServerURL = "https://s.verify.example/iap/v-apple/";
    private const string kAndroidServerURL = "https://s.verify.example/iap/v-unity/";

    /// <summary>
    /// Server replies are matched with Contains, not parsed, and the validated marker is tested
    /// first; any reply without it ends in failure.
    /// </summary>
    private const string kValidatedSign = "VALIDATED";
    private const string kNotValidatedSign = "NOT VALID";
    private const string kValidateErrorSign = "VALIDATEERROR";
    private const string kInAppParseClassName = "InApp";
    private const string kInAppParseKey = "transID";

    /// <summary>
    /// The timeout is counted down by subtracting this per poll, so with the default 8 s timeout a
    /// wait gives up after about 80 polls.
    /// </summary>
    private const float kCheckPeriod = 0.1f;

    [SerializeField] private float _checkTimeout = 8f;
    /// <summary>
    /// Sent as the "password" field of the iOS server request.
    /// </summary>
    [SerializeField] private string _iOSPrivateKey = string.Empty;
    /// <summary>
    /// Sent as the "pk" field of the Android server request.
    /// </summary>
    [SerializeField] private string _googlePublicLiveKey = string.Empty;
    [SerializeField] private string _googlePublicSandboxKey = string.Empty;

    private string _newReceipt = string.Empty;

    /// <summary>
    /// JsonUtility fills these by field name from the Unity receipt JSON; the iOS path reads only
    /// Payload.
    /// </summary>
    [System.Serializable]
    public class ReceiptInfo
    {
        public string Store = null;
        public string TransactionID;
        public string Payload;
    }

    /// <summary>
    /// Each level adds one stage to the one before it: none, local validation, server receipt
    /// check, then the Parse transaction-ID check.
    /// </summary>
    public enum VerificationStrenght
    {
        DontVerify,
        LocalVerify,
        ReceiptVerify,
        ReceiptAndIDVerify
    }

    /// <summary>
    /// Returns at once; the outcome is reported through the callbacks, and the default strength is
    /// the strictest level.
    /// </summary>
    public void VerifyPurchaseIOS(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ReceiptAndIDVerify)
    {
        StartCoroutine(VerifyPurchaseIOSAppStoreCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght));
    }

    public void VerifyPurchaseAndroidGoogle(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght = VerificationStrenght.ReceiptAndIDVerify)
    {
        StartCoroutine(VerifyPurchaseAndroidGoogleCorutine(product, VSuccsessFunc, VFailFunc, VServerErrorFunc, verificationStrenght));
    }

    private IEnumerator VerifyPurchaseIOSAppStoreCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght)
    {
        // Payload is the store part of the Unity receipt and is sent to the server unchanged.
        ReceiptInfo rInfo = JsonUtility.FromJson<ReceiptInfo>(product.receipt);

        string receipt = rInfo.Payload;
        string transactionID = product.transactionID;

        if (verificationStrenght == VerificationStrenght.DontVerify)
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
            VSuccsessFunc(product);
            yield break;
        }
        else
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");
        }

        // Validate checks the receipt signature against this key data and the app identifier, and
        // throws IAPSecurityException on a mismatch.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                                                                        AppleTangle.Data(),
                                                                        Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            IPurchaseReceipt[] result = validator.Validate(product.receipt);
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validating finished");
        }
        catch (IAPSecurityException)
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validation failed");
            VFailFunc(product);
            yield break;
        }

        // LocalVerify ends here with success, so no network request is made.
        if (verificationStrenght == VerificationStrenght.LocalVerify)
        {
            VSuccsessFunc(product);
            yield break;
        }
        else
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");
        }

        // The payload is concatenated in without escaping, so the JSON stays valid only while it
        // holds no quotes or backslashes.
        string quary = "{\"receiptdata\":\"" + receipt + "\",\"password\":\"" + _iOSPrivateKey + "\"}";

        byte[] postData = System.Text.Encoding.UTF8.GetBytes(quary);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        float timeOut = _checkTimeout;

        WWW www = new WWW(kiOSServerURL, postData, headers);

        // Ends when the request finishes or the countdown reaches zero; e.g. 8 s at 0.1 s steps
        // gives about 80 waits.
        while (!www.isDone && timeOut > 0f)
        {
            timeOut -= kCheckPeriod;
            yield return new WaitForSeconds(kCheckPeriod);
        }

        // An unfinished request counts as a server error, not a failure, which keeps "could not
        // check" apart from "rejected".
        if (www.isDone)
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");

            string returnText = www.text;

            if (returnText.Contains(kValidatedSign))
            {
                // ReceiptVerify stops here. ReceiptAndIDVerify runs the Parse check only when one
                // of _pm's login flags is set, and otherwise succeeds without it.
                if (verificationStrenght == VerificationStrenght.ReceiptVerify)
                {
                    VSuccsessFunc(product);
                    yield break;
                }
                else if (verificationStrenght == VerificationStrenght.ReceiptAndIDVerify && (_pm.LoggedAsAnon || _pm.LoggedAsFB))
                {
                    MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Receipt valideted, starting transaction ID verification. ID = " + transactionID);

                    // Yielding on the nested coroutine keeps this coroutine alive until the ID
                    // check has called its own callback.
                    yield return StartCoroutine(IdVerifyCorutine(transactionID, product, VSuccsessFunc, VFailFunc, VServerErrorFunc));
                }
                else
                {
                    VSuccsessFunc(product);
                }
            }
            else if (returnText.Contains(kNotValidatedSign) || returnText.Contains(kValidateErrorSign))
            {
                // Explicit rejection markers and unrecognised replies both end in failure.
                VFailFunc(product);
            }
            else
            {
                VFailFunc(product);
            }
        }
        else
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");
            VServerErrorFunc(product);
        }
    }

    [System.Serializable]
    public class GoogleReceiptData
    {
        public string json;
        public string signature;
    }

    private IEnumerator VerifyPurchaseAndroidGoogleCorutine(Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc, VerificationStrenght verificationStrenght)
    {
        // SimpleJSON re-serialises the receipt so that it can be reshaped as text below.
        JSONObject rec = JSON.Parse(product.receipt) as JSONObject;
        string unityReceipt = rec.ToString();

        // Drops every backslash and the quotes around embedded JSON strings, so nested string
        // fields become objects; e.g. "Payload":"{\"json\":1}" becomes "Payload":{"json":1}.
        unityReceipt = unityReceipt.Replace("\\", string.Empty).Replace("\"{", "{").Replace("}\"", "}");

        string transactionID = product.transactionID;

        MyDebug.Log("Time.realtimeSinceStartup + Verifyer: UnityReceipt: " + unityReceipt);

        if (verificationStrenght == VerificationStrenght.DontVerify)
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Validation disabled, success");
            VSuccsessFunc(product);
            yield break;
        }
        else
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting local verification");
        }

        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            IPurchaseReceipt[] result = validator.Validate(product.receipt);
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validating finished");
        }
        catch (IAPSecurityException)
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Local validation failed");
            VFailFunc(product);
            yield break;
        }

        if (verificationStrenght == VerificationStrenght.LocalVerify)
        {
            VSuccsessFunc(product);
            yield break;
        }
        else
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Starting server verification");
        }

        // Unlike the iOS request, the receipt goes in as a raw JSON object rather than a quoted
        // string.
        string quary = "{\"receiptdata\":" + unityReceipt + ",\"pk\":\"" + _googlePublicLiveKey + "\"}";
        MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: quary:  " + quary);

        byte[] postData = System.Text.Encoding.UTF8.GetBytes(quary);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        float timeOut = _checkTimeout;

        WWW www = new WWW(kAndroidServerURL, postData, headers);

        while (!www.isDone && timeOut > 0f)
        {
            timeOut -= kCheckPeriod;
            yield return new WaitForSeconds(kCheckPeriod);
        }

        if (www.isDone)
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server answer recieved");

            string returnText = www.text;

            // On this path a validated reply succeeds at both ReceiptVerify and
            // ReceiptAndIDVerify, because no transaction-ID check runs here.
            if (returnText.Contains(kValidatedSign))
            {
                VSuccsessFunc(product);
                yield break;
            }
            else if (returnText.Contains(kNotValidatedSign) || returnText.Contains(kValidateErrorSign))
            {
                VFailFunc(product);
            }
            else
            {
                VFailFunc(product);
            }
        }
        else
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Server timed out!");
            VServerErrorFunc(product);
        }
    }

    /// <summary>
    /// Looks for an InApp row whose transID matches. A found row means the transaction was already
    /// redeemed, which gives failure. No row gives success and records the ID. A timeout or fault
    /// gives a server error.
    /// </summary>
    private IEnumerator IdVerifyCorutine(string transactionID, Product product, VerifySuccess VSuccsessFunc, VerifyFail VFailFunc, VerifyServerError VServerErrorFunc)
    {

        var query = ParseObject.GetQuery(kInAppParseClassName)
        .WhereEqualTo(kInAppParseKey, transactionID);

        float timeOut = _checkTimeout;

        MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse vaidation quary");

        _task = query.FirstOrDefaultAsync();

        bool stopFlag = false;

        // Polls until the query completes, faults, is cancelled, shows an exception, or the
        // countdown runs out.
        while (!_task.IsCompleted && !_task.IsFaulted && !_task.IsCanceled && timeOut > 0f && !stopFlag)
        {
            timeOut -= kCheckPeriod;

            if (_task.Exception != null)
            {
                stopFlag = true;
            }
            yield return new WaitForSeconds(kCheckPeriod);
        }

        // Reaching here unfinished means the timeout expired, which is reported the same way as a
        // faulted query.
        if (!_task.IsCompleted || _task.IsFaulted)
        {
            MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse validation failed, no connection to DB server");
            VServerErrorFunc(product);
        }
        else
        {
            ParseObject result = _task.Result;
            if (result != null)
            {
                MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse validation failed, transaction already used");
                VFailFunc(product);
            }
            else
            {
                // Storing the ID makes any later check of the same transaction fail. Success is
                // reported at once while the save runs in the background.
                ParseObject userMD = new ParseObject(kInAppParseClassName);
                userMD[kInAppParseKey] = transactionID;
                var task = userMD.SaveAsync();
                MyDebug.Log(Time.realtimeSinceStartup + " Verifyer: Parse validation transaction OK");
                VSuccsessFunc(product);
            }
        }
    }
}
