using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Signs a new player up for the newsletter at the mailing-list server (its API 3.0) whose address,
/// list and key are set on this component.
/// </summary>
public class MailChimpSubscriber : MonoBehaviour
{
    [Serializable]
    private class MergeFields
    {
        public string FNAME;
        public string LNAME;
    }

    private static readonly Regex EMAIL_PATTERN = new Regex(@"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}$");

    public static MailChimpSubscriber Instance { get; private set; }

    /// <summary>
    /// The server's address, ending in '/'.
    /// </summary>
    public string ServerUrl = string.Empty;
    public string ListId = string.Empty;
    public string ApiKey = string.Empty;

    public bool LastInternetConnectionTestResult { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Asks the server for an answer and keeps in LastInternetConnectionTestResult whether one came.
    /// </summary>
    public IEnumerator CheckInternetConnectionExists()
    {
        if (string.IsNullOrEmpty(ServerUrl))
        {
            LastInternetConnectionTestResult = false;
            yield break;
        }
        UnityWebRequest request = UnityWebRequest.Get(ServerUrl);
        yield return request.SendWebRequest();
        LastInternetConnectionTestResult = !request.isNetworkError && !request.isHttpError;
        Debug.Log("Internet connection check: " + (LastInternetConnectionTestResult ? "online" : "offline (" + request.error + ")"));
    }

    /// <summary>
    /// Subscribes a valid address with the player's first and last name; anything else is ignored.
    /// </summary>
    public void SubscibeToMailList(string playerName, string email)
    {
        if (!IsValidEmail(email))
        {
            return;
        }
        string member = "{\"email_address\":\"" + email + "\",\"status\":\"subscribed\",\"merge_fields\":"
            + SplitNameAndCreateJson(playerName, true) + "}";
        StartCoroutine(PostMember(member));
    }

    private IEnumerator PostMember(string member)
    {
        UnityWebRequest request = new UnityWebRequest(ServerUrl + "3.0/lists/" + ListId + "/members", "POST");
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(member)) { contentType = "application/json" };
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:" + ApiKey)));
        yield return request.SendWebRequest();

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.LogWarning("Newsletter subscription failed: " + request.error + " " + request.downloadHandler.text);
        }
        else
        {
            Debug.Log("Subscribed to the newsletter.");
        }
    }

    public static bool IsValidEmail(string email)
    {
        return !string.IsNullOrEmpty(email) && EMAIL_PATTERN.IsMatch(email);
    }

    /// <summary>
    /// Empty when the name has no word. Otherwise the name with single spaces, or with createJson
    /// the list's merge fields: the first word as FNAME and the rest as LNAME.
    /// </summary>
    public static string SplitNameAndCreateJson(string playerName, bool createJson)
    {
        string[] words = (playerName ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return string.Empty;
        }
        if (!createJson)
        {
            return string.Join(" ", words);
        }
        MergeFields fields = new MergeFields
        {
            FNAME = words[0],
            LNAME = string.Join(" ", words, 1, words.Length - 1)
        };
        return JsonUtility.ToJson(fields);
    }
}
