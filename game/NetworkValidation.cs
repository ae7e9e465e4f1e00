using UnityEngine;
using System.Collections;

/// <summary>
/// Checks a community login with the community sign-in service, which answers VALID or INVALID.
/// </summary>
public class NetworkValidation:MonoBehaviour {
	public string validationURL = "http://www.community.example/bb/validate.php";
	static string forumName = string.Empty;
	string user;
	string pass;
	bool validated;
	bool valid;

	public void Setup(string user, string pass) {
		this.user = user;
		this.pass = pass;
		validated = false;
		valid = false;
	}

	public IEnumerator Validate2() {
		WWW answer = new WWW(validationURL + "?user=" + WWW.EscapeURL(user) + "&pass=" + WWW.EscapeURL(pass));
		yield return answer;
		if (answer.error != null) {
			Debug.Log("Community sign-in not reached: " + answer.error);
			yield break;
		}
		validated = true;
		valid = answer.text == "VALID";
		if (valid) forumName = user;
	}

	/// <summary>
	/// True once the service answered.
	/// </summary>
	public bool HasValidated() {
		return validated;
	}

	public bool IsValid() {
		return valid;
	}

	public static string GetForumName() {
		return forumName;
	}
}
