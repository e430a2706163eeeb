// Stand-in for the Android native plugin's AndroidMessage popup (Stan's Assets style; there is no Android dialog here): the
// message goes to the log as "[title] message".
using UnityEngine;

public class AndroidMessage
{
    AndroidMessage() { }
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("[" + title + "] " + message);
        return new AndroidMessage();
    }
}
