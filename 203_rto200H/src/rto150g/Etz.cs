/*
 * Reads up to 200 tweets of one user's timeline from statuses/user_timeline and pages backwards by
 * tweet id. uA binds the request to Y, opens a connection and runs GetTimeline. Failures are
 * wrapped in EKf, and the finally block calls conn.j when conn.M returns false. GetTimeline
 * requires user_id or screen_name. It maps min_id to since_id, and nextpagetoken or max_id to
 * max_id. The response is passed to s with this instance, and uD stamps each row with a nextpage
 * of its id minus one before emitting it.
 */
using System;

namespace rto150g {
	internal class Etz : Eft, mO, Bi {
		public void uA(Enf info){
			this.Y = info;
			Elp conn = new Elp (Y.Ek ());
			try {
				this.GetTimeline (conn);
			} catch (System.Exception e) {
				throw new EKf (EKj.XT (e));
			} finally {
				bool closed = conn.M ();
				if (!closed) {
					conn.j ();
				}
			}
		}

		/// <summary>
		/// Takes in the request and sends the data back.
		/// </summary>
		/// <param name="conn">A twitter connection.</param>
		private void GetTimeline(Elp conn) {
			this.s ();
			string url = "https://api.twitter.com/1.1/statuses/user_timeline.json";
			string userId = Y.Er ("user_id");
			string screenName = Y.Er ("screen_name");

			EVn parameters = new EVn ();
			// The exception fires only when EKj.yU holds for both userId and screenName.
			bool skip = !EKj.yU (userId) || !EKj.yU (screenName);
			if (!skip) {
				throw EBA.B ("Status User Timeline", "The user_id or screen_name must be specified.");
			}
			
			skip = EKj.yU (userId);
			if (!skip) {
				parameters.O ("user_id", userId);
			}
			
			skip = EKj.yU (screenName);
			if (!skip) {
				parameters.O ("screen_name", screenName);
			}
			
			skip = EKj.yU (Y.Er ("min_id"));
			if (!skip) {
				parameters.O ("since_id", Y.Er ("min_id"));
			}
			
			// nextpagetoken takes precedence; when it is set, the max_id input is ignored.
			skip = EKj.yU (Y.Er ("nextpagetoken"));
			if (!skip) {
				parameters.O ("max_id", Y.Er ("nextpagetoken"));
			} else {
				skip = EKj.yU (Y.Er ("max_id"));
				if (!skip) {
					parameters.O ("max_id", Y.Er ("max_id"));
				}
			}
			
			string trim_user = Y.Er ("trim_user");
			// Written as "true".Equals, so a null trim_user simply leaves the parameter out, and
			// so does any text other than lowercase true.
			skip = !"true".Equals (trim_user);
			if (!skip) {
				parameters.O ("trim_user", Y.Er ("trim_user"));
			} 
			
			// Forwarded as given under the API name include_rts, whatever its value.
			if(!EKj.yU(Y.Er ("include_retweets"))) {
				parameters.O ("include_rts", Y.Er ("include_retweets"));
			}
			
			//Always send more than 20
			parameters.O("count", "200");

			skip = !K(conn, "GET", url, parameters);
			if (!skip){
				this.s(conn.n(), "/json", this);
			}
		}

		/// <summary>
		/// Gets the driver help.
		/// </summary>
		/// <returns>The driver help.</returns>
		public string HV () {
			EVB info = new EVB ();

			info.xb ("<rsb:info desc='Retrieves a timeline for the authenticated user or id. Only the most recent 3,200 tweets may be returned using this method.'>");
			info.xb (Eft.cfo);

			info.xb ("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			info.xb ("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID. ' />");
			info.xb ("<input name='min_id' desc='Returns results with an ID greater than (that is, more recent than) the specified ID. There are limits to the number of Tweets which can be accessed through the API.' />");
			info.xb ("<input name='max_id' desc='Returns results with an ID less than (that is, older than) or equal to the specified ID. ' />");
			info.xb ("<input name='nextpagetoken' desc='A universal token representing the next page of results. In this instance we use max_id.' />");
			info.xb ("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID. Default false.' values='true,false' default='false' />");
			info.xb ("<input name='include_retweets' desc='When set to true, the timeline will contain native retweets (if they exist) in addition to the standard stream of tweets. The output format of retweeted tweets is identical to the representation you see in home_timeline. Default true.' values='true,false' default='true' />");
			info.xb (Eft.W);
			info.xb(Eft.w (""));
			info.xb(Eft.n (""));
			info.xb(Eft.y("from_user_"));
			info.xb ("</rsb:info>");
			return info.ToString ();
		}
		
		public void uD (Enf twitter) {
			//The next page starts one below the id of this row
			twitter.EH ().SetAttr ("nextpage", "" + (EKj.c (twitter.EH ().GetAttr ("id"), 0L) - 1));
		
			twitter.Ex ();
		}
	}
	
	
}
