// Stand-in for the community sign-in service: it answers requests to its own address in this
// process, accepting the user and password pairs listed in signin-users.txt and refusing all others.
using System;
using System.IO;
using System.Linq;

namespace StandIn
{
	public static class CommunitySignIn
	{
		public static string Address = Environment.GetEnvironmentVariable("STANDIN_SIGNIN") ?? "http://www.community.example/bb/";
		public static string UsersFile = Path.Combine(AppContext.BaseDirectory, "signin-users.txt");

		/// <summary>For a request to its address with user and pass in the query: "VALID" or "INVALID".</summary>
		public static bool Answer(string url, out string reply)
		{
			reply = null;
			if (!url.StartsWith(Address)) return false;
			var query = new Uri(url).Query.TrimStart('?').Split('&').Select(p => p.Split('=', 2)).Where(p => p.Length == 2)
				.ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
			query.TryGetValue("user", out string user);
			query.TryGetValue("pass", out string pass);
			bool known = File.ReadAllLines(UsersFile).Any(l => !l.StartsWith("#") && l == user + ":" + pass);
			reply = known ? "VALID" : "INVALID";
			return true;
		}
	}
}
