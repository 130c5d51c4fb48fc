/*
 * Runs the account flows against the web API: password login, OAuth profile login, account setup,
 * password reset, logout, avatar upload and profile update. Requests are JSON strings posted
 * through the shared IXWSDataAccess instance. Replies are stored locally through
 * loadUserFromServer, CTKernel defaults, SUser and IXSQLDataAccess. The synchronous methods return
 * integer or boolean codes, while the OAuth login is async and reports only through the
 * loginAction event.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Collections;
using Xamarin.Auth;

namespace Zallabex
{
	public class ProfileViewModel
	{
		public static int failResultController;

		/// <summary>
		/// Raised once per loginLinkedIn call with at least a "status" entry, plus "event_status"
		/// and "message" when the reply has them.
		/// </summary>
		public event Action<IDictionary<string, JsonValue>> loginAction;
		/// <summary>
		/// Starts with an empty delegate, so it can be invoked without a null check.
		/// </summary>
		public EventHandler loginQueryFetch = delegate {
		};

		public ProfileViewModel()
		{
		}
		/// <summary>
		/// Returns 0 for a username under two characters or a reply without "status". Returns -2,
		/// with a message, when the server gives no reply. Returns 2 or 3 when the status is 1 but
		/// event_status is -2 or -1, and otherwise returns the server's status. The message is
		/// overwritten only when the reply carries one.
		/// </summary>
		public int loginUser(String username, String password, ref String message)
		{
			if (username.Length<2){
				return 0;
			}
			String dataString = CTKernel.jsonSerialize(new Dictionary<string, object>{
				{"username", username},
				{"password", password},
				{"event_id", IXWSDataAccess.eventID},
				{"client_id", IXWSDataAccess.clientID}
			});
			var loginResult = IXWSDataAccess.sharedInstance().postJSONRequest("api/login/", dataString);

			if (loginResult == null)
			{
				message = "Error en el servidor.";
				return -2;
			}
			else
			{
				// User data is loaded for any non-null reply, before its status is checked.
				IXWSDataAccess.sharedInstance().loadUserFromServer(loginResult);
			}

			if (loginResult!=null && loginResult.ContainsKey("status")){
				if (loginResult.ContainsKey("message")){
					message = loginResult["message"];
				}
				// Example: status 1 with event_status -1 returns 3, while status 1 with any other
				// event_status falls through and returns 1.
				if (((int)loginResult["status"])== 1)
				{	
					var eventStatus =  loginResult["info"]["event_status"];
					if ((int)eventStatus == -2)
					{
						return 2;
					}
					if ((int)eventStatus == -1)
					{
						return 3;		
					}
				}
				return (int)loginResult["status"];
			} else {
				return 0;
			}
		}

		public OAuth2Authenticator getLinkedInAuth()
		{
			return null;
		}

		/// <summary>
		/// The method is async void, so callers cannot await it and learn the outcome only through
		/// loginAction. The status stays 0 until a server reply sets it.
		/// </summary>
		public async void loginLinkedIn(AuthenticatorCompletedEventArgs eventArgs)
		{
			var actionResult = new Dictionary<string, JsonValue>
			{
				{ "status", 0 }
			};
			try
			{
				// The access token from the completed OAuth account goes in the query string. The
				// field list selects the profile data that is later copied into extras.
				Uri requestUri = new Uri("https://api.linkedin.com/v1/people/~:(id,firstName,lastName,headline,picture-url,location,industry,email-address,positions)?format=json&oauth2_access_token=" + eventArgs.Account.Properties["access_token"]);
				var authRequest = new OAuth2Request("GET", requestUri, null, eventArgs.Account);

				Response response = await authRequest.GetResponseAsync();
				var resultText = response.GetResponseText();
				if (resultText == null)
				{
					loginAction(actionResult);
					return;
				}

				var result = JsonValue.Parse(resultText);
				var extras = new Dictionary<String, String> (){
					{ "first_name", (String)result["firstName"]},
					{ "last_name" , (String)result["lastName"]},
					{ "email" , (String)result["emailAddress"]}
				};

				if (result.ContainsKey("pictureUrl")) extras.Add("image_url", (String)result["pictureUrl"]);
				if (result.ContainsKey("location"))
				{
					if (result["location"].ContainsKey("name")) extras.Add("country", (String)result["location"]["name"]);
					if (result["location"].ContainsKey("country")) {
						if (result["location"]["country"].ContainsKey("code")) {
							extras.Add("country_code", (String)result["location"]["country"]["code"]);
						}
					}
				}
				if (result.ContainsKey("industry")) extras.Add("sector", (String)result["industry"]);

				// Only the first entry in positions supplies the title and company.
				if (result.ContainsKey("positions")){
					if (result["positions"].ContainsKey("values")){
						if (result["positions"]["values"].Count > 0){
							var position = result["positions"]["values"][0];
							if (position.ContainsKey("title")) extras.Add("position", (String)position["title"]);
							if (position.ContainsKey("company")){
								if (position["company"].ContainsKey("name")){
									extras.Add("company", (String)position["company"]["name"]);	
								}
							}
						}
					} 
				}

				String extrasString = CTKernel.jsonSerialize(extras);	
				// username and social_id go through JsonPrimitive, which adds quotes and escaping.
				// event_id and client_id are placed inside literal quotes exactly as they are.
				String dataString = "{\"username\":" + new JsonPrimitive((String)result["emailAddress"]).ToString() + ", " +
									"\"social_id\":" + new JsonPrimitive((String)result["id"]).ToString() + ", " + 
									"\"event_id\":\"" + IXWSDataAccess.eventID + "\", " +
									"\"client_id\":\"" + IXWSDataAccess.clientID + "\", "  +
									"\"extras\":" + extrasString + "}";
				JsonValue loginResult = IXWSDataAccess.sharedInstance().postJSONRequest("api/login/linkedin", dataString);
				if (loginResult!=null)
				{
					// The user is loaded and event_status copied only when the reply holds a
					// "result" object.
					if (loginResult.ContainsKey("result"))
					{
						IXWSDataAccess.sharedInstance().loadUserFromServer(loginResult["result"]);	
						actionResult["event_status"] = loginResult["result"]["info"]["event_status"];
					}
				}

				if (loginResult!=null && loginResult.ContainsKey("status")){				
					actionResult["status"] = loginResult["status"];
					if (loginResult.ContainsKey("message")) actionResult.Add("message", loginResult["message"]);
				}
				loginAction(actionResult);
			}
			catch (Exception e)
			{
				// Any failure, including a missing profile key, reports status 0 with the
				// exception's message.
				Console.WriteLine("An error occurred: '{0}'", e);
				actionResult["status"] = 0;
				actionResult.Add("message", e.Message);
				loginAction(actionResult);
			}
		}

		public int setupUser(String username, String password, String secret)
		{
			// Returns 0 early only when all three values are short. For example, a one-character
			// username with a four-character password still sends the request.
			if (username.Length<2 && password.Length<4 && secret.Length<3) {
				return 0;
			}
			String dataString = CTKernel.jsonSerialize(new Dictionary<string, object>{
				{"username", username},
				{"password", password},
				{"secret", secret}
			});
			var registerUserResult = IXWSDataAccess.sharedInstance().postJSONRequest("api/login/setup_user", dataString);
			if (registerUserResult != null){
				// An api_key in the reply marks a set-up account. The user id and key are stored,
				// the logged-in flag is set to "1", the user row is saved and the metadata
				// reloaded, in that order.
				if (registerUserResult.ContainsKey("api_key"))
				{
					CTKernel.setDefaults(CTKernel.USER_ID_KEY(), registerUserResult["info"]["userId"], true);
					CTKernel.setDefaults(CTKernel.USER_API_KEY(), registerUserResult["api_key"], true);	
					CTKernel.setDefaults(CTKernel.USER_LOGGED_IN(), "1", false);	
					SUser.processFromServer(registerUserResult["info"]);
					IXWSDataAccess.sharedInstance().loadMetadata();
				}
			}
			if (registerUserResult!=null && registerUserResult.ContainsKey("status")){
				return (int)registerUserResult["status"];
			}
			return 0;
		}

		public int forgotPassword(String username, ref String message)		
		{
			if (username.Length<2){
				return 0;
			}
			String dataString = CTKernel.jsonSerialize(new Dictionary<string, object>{
				{"username", username},
				{"event_id", IXWSDataAccess.eventID},
				{"client_id", IXWSDataAccess.clientID}
			});
			Console.WriteLine(dataString);
			var forgotPassResult = IXWSDataAccess.sharedInstance().postJSONRequest("api/login/forgot_password/", dataString);
			// Success is read from "result" here, not "status". A return of 0 covers both a short
			// username and an unusable reply.
			if (forgotPassResult!=null && forgotPassResult.ContainsKey("result")){
				if (forgotPassResult.ContainsKey("message")){
					message = forgotPassResult["message"];
				}	
				return (int)forgotPassResult["result"];
			} else {
				return 0;
			}
		}

		public void logoutUser()
		{
			// Private data is deleted first, while getCurrentUser can still resolve the user. Then
			// the stored keys are removed, the metadata reloads and the user database is cleared.
			SUser user = getCurrentUser();
			if (user != null)
			{
				user.deletePrivateData();
			}
			CTKernel.removeDefaults(CTKernel.USER_ID_KEY(), true);
			CTKernel.removeDefaults(CTKernel.USER_API_KEY(), true);
			CTKernel.removeDefaults(CTKernel.USER_LOGGED_IN(), false);
			IXWSDataAccess.sharedInstance().loadMetadata();
			IXSQLDataAccess.sharedInstance().cleanUserDB();
		}

		public SUser getCurrentUser()
		{
			// Returns null unless eventStatus is 1, even if a user row is stored.
			if (IXWSDataAccess.sharedInstance().eventStatus != 1)
			{
				return null;
			}
			return IXSQLDataAccess.sharedInstance().getObjectAt<SUser>(IXWSDataAccess.sharedInstance().userID);
		}

		public Boolean uploadImage(byte[] imageData)
		{
			Dictionary<String, object> parameters = new Dictionary<String, object>();
			parameters.Add("avatar_image", imageData); 

			// The bytes are sent under "avatar_image", and the image name the server returns is
			// stored locally through SUser.updateImageName.
			var result = IXWSDataAccess.sharedInstance().postImageRequest("api/chat/upload_avatar", parameters);
			if (result!=null && result.ContainsKey("result"))
			{
				SUser.updateImageName((String)result["result"]);
				return true;
			}

			return false;
		}

		public Boolean updateUser(Dictionary<String,String> userData, SUser localUser)
		{
			var requestString = CTKernel.jsonSerialize(new Dictionary<string, object>{
				{ "user", userData }
			});
			var remoteUpdateResult = IXWSDataAccess.sharedInstance().postJSONRequest("api/attendants/update_user", requestString);
			// The local user changes only when the server answers result true, but the method
			// returns true either way.
			if (remoteUpdateResult!=null && remoteUpdateResult.ContainsKey("result") && (bool)remoteUpdateResult["result"] == true)
			{
				localUser.updateFromLocal(userData);	
			}
			return true;
		}
	}
}
