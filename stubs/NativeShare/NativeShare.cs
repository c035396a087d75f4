// Stands in for the NativeShare plug-in (the phone's share sheet): nothing is shown; the share is logged
// and kept.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public (string text, string imagePath, string url) LastShare;

    public void Share(string text, string imagePath, string url, string subject)
    {
        LastShare = (text, imagePath, url);
        Debug.Log("NativeShare: " + text + " | " + imagePath + " | " + url + " | " + subject);
    }
}
