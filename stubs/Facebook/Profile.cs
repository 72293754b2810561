// Stand-in for the sign-in services' user: the signed-in user (id, name, hometown, location, friends
// with or without the game) read from the JSON file named by FB_PROFILE (default stubs/Facebook/profile.json).
using System;
using System.Collections.Generic;
using System.IO;

internal static class SignInProfile
{
	public static string Path
	{
		get
		{
			string path = Environment.GetEnvironmentVariable("FB_PROFILE");
			if (!string.IsNullOrEmpty(path)) return path;
			path = System.IO.Path.Combine("stubs", "Facebook", "profile.json");
			return File.Exists(path) ? path : System.IO.Path.Combine(AppContext.BaseDirectory, "Facebook", "profile.json");
		}
	}

	public static string Text { get { return File.ReadAllText(Path); } }

	public static Dictionary<string, object> User { get { return (Dictionary<string, object>)MiniJSON.Json.Deserialize(Text); } }

	/// <summary>The profile's friends: each one's id, name and whether it has the game.</summary>
	public static List<Dictionary<string, object>> Friends
	{
		get
		{
			var result = new List<Dictionary<string, object>>();
			if (User.TryGetValue("friends", out object friends) && friends is Dictionary<string, object> f && f["data"] is List<object> data)
				foreach (var friend in data) result.Add((Dictionary<string, object>)friend);
			return result;
		}
	}
}
