/*
 * Makes the authenticated account follow another Twitter user by POSTing to friendships/create. uA
 * binds the request to Y, opens a connection and runs Follow. Any failure is wrapped in EKf, and
 * the finally block calls conn.j when conn.M returns false. Follow requires user_id or
 * screen_name, sends whichever of them are non-empty, and forwards follow only when it is exactly
 * "true".
 */
using System;

namespace rto150g {

	internal class EBU : Eft, mO {
		public void uA(Enf twitter){
			this.Y = twitter;
			Elp conn = new Elp (Y.Ek());
			try {
				this.Follow (conn);
			} catch (System.Exception ex) {
				throw new EKf (EKj.XT (ex));
			} finally {
				bool closed = conn.M ();
				if (!closed) {
					conn.j ();
				}
			}
		}
		
		

		/// <summary>
		/// Follow the specified twitter user.
		/// </summary>
		/// <param name="conn">Connection information.</param>
		private void Follow (Elp conn) {
			this.s ();
			
			var id = Y.Er ("user_id");
			var screenName = Y.Er ("screen_name");
		
			// The exception fires only when EKj.yU holds for both user_id and screen_name.
			bool skip = !EKj.yU(id) || !EKj.yU(screenName);
			if (!skip) {
				throw EBA.B ("User Follow", "The user_id or screen_name must be specified.");
			}
		
			var url = "https://api.twitter.com/1.1/friendships/create.json";
			
			EVn parameters = new EVn ();
			
			// Null and empty values both leave the parameter out, so sending one identifier alone
			// is enough.
			skip = id == null || id.Equals ("");
			if (!skip) {
				parameters.O ("user_id", id);
			}

			skip = screenName == null || screenName.Equals ("");
			if (!skip) {
				parameters.O ("screen_name", screenName);
			}
	
			var follow = Y.Er ("follow");
			// Case-sensitive match, so follow is sent only for lowercase true; "True" or "false"
			// leave it out.
			skip = !follow.Equals ("true");
			if (!skip) {
				parameters.O ("follow", follow);
			}
			
			skip = !K(conn, "POST", url, parameters);
			if (!skip) {
				this.I(conn.n (), "/json");
			}
		}
		
		/// <summary>
		/// Gets the driver help.
		/// </summary>
		/// <returns>The driver help.</returns>
		public string HV () {
			EVB info = new EVB ();
			info.xb ("<rsb:info desc='Begin following the specified screen name or id.'>");
			info.xb(Eft.cfo);
			
			info.xb("<input name='user_id' desc='The ID of the user to return results for.' />");
			info.xb("<input name='screen_name' desc='The screen name of the user to return results for.' />");
			info.xb("<input name='follow' desc='The screen name of the user to return results for. Default false.' values='true,false' default='false' />");
			info.xb (Eft.W);
			info.xb(Eft.y (""));
			info.xb ("</rsb:info>");
			return info.ToString ();
		}
	}

}
