/*
 * Reads the auth cookie from a reply's Set-Cookie header and stores it in the shared Cookie
 * holder. The old cookie is cleared first, so a reply without that header leaves no cookie and
 * logs an error.
 */
using UnityEngine;
using MinimalJson;

namespace WebProtocol.ToClient
{
	public class Authorize : Response
	{
		const string _cookieWWWResponseHeaderKey = "SET-COOKIE";
		const string _cookieIdentifier = "auth";

		public string test = string.Empty;

		public Authorize()
		{
		}

		public override void ProcessWWW (WWW www)
		{
			try
			{
				Cookie.GetSharedInstance().ClearCookie();

                char[] separator = { ';' };

                if (!www.responseHeaders.ContainsKey (_cookieWWWResponseHeaderKey))
                {
                    throw new UnityException ("don't recevied cookie");
                }

                var cookies = www.responseHeaders [_cookieWWWResponseHeaderKey].Split (separator);
				foreach (var cookie in cookies)
                {
					if (string.IsNullOrEmpty (cookie))
						continue;

                    // Only the first segment starting with "auth" is kept; for "auth=x; path=/"
                    // that is "auth=x".
                    if (cookie.Length >= 4 && cookie.Substring(0, 4).ToLower().Equals(_cookieIdentifier))
					{
						// The stored value is capped at 100 characters.
						var cookieLength = cookie.Length > 100 ? 100 : cookie.Length;
                        string appliedCookie = cookie.Substring(0, cookieLength);
						Cookie.GetSharedInstance().SetCookie(appliedCookie);
                    	break;
					}
				}
			}
			catch (UnityException e)
			{
				Debug.LogError (e.Message);
			}
		}
	}
}
