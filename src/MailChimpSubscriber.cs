using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Signs a new player up for the newsletter at the mailing-list server whose address is set on
/// this component.
/// </summary>
public class MailChimpSubscriber : MonoBehaviour
{
    public static MailChimpSubscriber Instance { get; private set; }

    public bool LastInternetConnectionTestResult { get; private set; }

    public IEnumerator CheckInternetConnectionExists()
    {
        throw new System.NotImplementedException();
    }

    public void SubscibeToMailList(string playerName, string email)
    {
        throw new System.NotImplementedException();
    }

    public static bool IsValidEmail(string email)
    {
        throw new System.NotImplementedException();
    }

    public static string SplitNameAndCreateJson(string playerName, bool createJson)
    {
        throw new System.NotImplementedException();
    }
}
