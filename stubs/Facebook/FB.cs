// Stand-in for the Facebook SDK for Unity (sign-in service): the signed-in user and friends come from
// the profile file (Profile.cs); nothing leaves this machine.
using System.Collections.Generic;
using System.Linq;
using Facebook;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }
	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
}

namespace Facebook.MiniJSON
{
	internal static class Namespace { }
}

public class FBResult
{
	public FBResult(string text, string error) { Text = text; Error = error; }
	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	static int requests;
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get { return IsLoggedIn ? (string)SignInProfile.User["id"] : ""; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		IsLoggedIn = true;
		UnityEngine.Debug.Log("FB.Login " + SignInProfile.User["name"]);
		callback?.Invoke(new FBResult("{}", null));
	}

	public static void Logout() { IsLoggedIn = false; }

	/// <summary>"/me..." answers the profile; "/me/permissions" and a DELETE answer ok; anything else is an error.</summary>
	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		UnityEngine.Debug.Log("FB.API " + method + " " + query);
		FBResult result;
		if (!IsLoggedIn) result = new FBResult("", "not logged in");
		else if (method == HttpMethod.DELETE || query.StartsWith("/me/permissions")) result = new FBResult("{\"success\":true}", null);
		else if (query.StartsWith("/me")) result = new FBResult(SignInProfile.Text, null);
		else result = new FBResult("", "unknown query");
		callback?.Invoke(result);
	}

	/// <summary>Invites the profile's friends who do not have the game; answers with a request id and them.</summary>
	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		var invited = to ?? SignInProfile.Friends.Where(f => !f.ContainsKey("installed")).Select(f => (string)f["id"]).ToArray();
		UnityEngine.Debug.Log("FB.AppRequest \"" + message + "\" to " + string.Join(",", invited));
		requests++;
		var answer = new Dictionary<string, object> { { "request", "10000000000000" + requests }, { "to", invited.Cast<object>().ToList() } };
		callback?.Invoke(new FBResult(MiniJSON.Json.Serialize(answer), null));
	}
}
