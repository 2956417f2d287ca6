using System;

namespace rto150g {
	internal partial class EBQ : Eft, mO, Bi {
		/// <summary>
		/// Retrieves the ids of the followers of a user.
		/// </summary>
		/// <param name="twitter">Twitter information.</param>
		public void uA(Enf twitter){
			// Y must be set before GetFollowerIds runs, because every input is read through it.
			this.Y = twitter;
			Elp conn = new Elp (Y.Ek());
			try {
				this.GetFollowerIds(conn);
			} catch (System.Exception ex) {
				throw new EKf (EKj.XT (ex));
			} finally {
				// Runs whether or not the request threw; conn.j is called whenever conn.M returns
				// false.
				bool closed = conn.M ();
				if (!closed) {
					conn.j ();
				}
			}
		}
		
		private int w = Q;
        static int Q = 0, I = 1;

		private void GetFollowerIds(Elp conn) {
			this.s ();
			
			var url = "https://api.twitter.com/1.1/followers/ids.json";
			
			// Because && binds tighter than ||, the exception is raised only when EKj.yU holds for
			// both user_id and screen_name and also for at least one of token and secret_key.
			bool skip = !EKj.yU(Y.Er ("user_id")) || !EKj.yU(Y.Er ("screen_name")) || !EKj.yU (Y.Er ("token")) && !EKj.yU (Y.Er ("secret_key"));
			if (!skip) {
				throw EBA.B ("User Followers", "Either a screen name or user Id must be specified to call this operation with app-only authentication.");
			}
			
			EVn parameters = new EVn ();
	
			
			// Upper bound for count. A limit replaces it only when it is between 1 and 4999, so
			// limit 300 sends count=300, while 0, -5 or 8000 leave count at 5000.
			var pageSize = 5000;
			
            skip = EKj.yU (Y.Er("limit"));
			if (!skip) {
				//Overwrite the page size with the limit if it is set
				var limitNum = EKj.yX (Y.Er("limit"));
				
				skip = limitNum <= 0 || limitNum >= pageSize;
				if (!skip) {
					pageSize = limitNum;
				}		

			}
			parameters.O("count", ""+pageSize);
			
			//Set the filter attributes
			skip = EKj.yU (Y.Er ("user_id"));
			if (!skip) {
				parameters.O ("user_id", Y.Er ("user_id"));
			}
			
			skip = EKj.yU (Y.Er ("screen_name"));
			if (!skip) {
				parameters.O ("screen_name", Y.Er ("screen_name"));
			}
			
			skip = EKj.yU (Y.Er ("nextpagetoken"));
			if (!skip) {
				parameters.O ("cursor", Y.Er ("nextpagetoken"));
			} else {
				// Twitter's cursor API uses -1 to request the first page.
				parameters.O ("cursor", "-1");
			}

			// Reset to step Q before the response is read, so uD stores the id list instead of
			// emitting rows.
			this.w = Q;
			skip = !K (conn, "GET", url, parameters);
			if (!skip) {
				this.s (conn.n (), "/json", this);
				this.M(conn);
			}
		}

		
		
		/// <summary>
		/// Hold the results of step Q between uD calls. cgg starts as one empty string and is
		/// replaced only when the ids attribute is not empty.
		/// </summary>
		private string cgf = null;
		private string[] cgg = new string[]{""};
		
		/// <summary>
		/// Gets the driver help.
		/// </summary>
		/// <returns>The driver help.</returns>
		public string HV () {
			EVB info = new EVB ();
			info.xb("<rsb:info desc='Retrieves a list of followers of the authenticated user.'>");
			info.xb(Eft.cfo);
			
			info.xb("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			info.xb("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
			info.xb ("<input name='nextpagetoken' desc='Breaks the results into pages.' />");
			info.xb("<input name='maxuserlookup' desc='The maximum number of users to lookup. Each lookup operation is an extra request to Twitter and can get 100 users at a maximum per request.' default='100' />");
			info.xb("<input name='lookupusers' desc='Specifies whether or not to perform an additional request to lookup user information. Normally only Id&apos;s will be returned, but additional requests can be made to Twitter to retrieve user data.' default='false' />");
			info.xb("<input name='resultsreturned' desc='Number of results already returned - for use with maxuserlookup.' default='0' />");
			
			info.xb(Eft.W);
			info.xb(Eft.y(""));
			info.xb("<output name='user_id' desc='Id of the user.' />");
			info.xb ("</rsb:info>");
			return info.ToString ();
		}
		
		
		public void uD(Enf twitter) {
			//The first step returns the list of ids
			bool skip = !(w == Q);
			if (!skip) {
				skip = EKj.yU(twitter.EH ().GetAttr ("ids"));
				if (!skip) {
					cgg = EKj.Bh (twitter.EH ().GetAttr ("ids"), ",");
				}
				
				// Read even when ids is empty, so cgf always holds the value from the latest
				// response.
				cgf = twitter.EH ().GetAttr ("nextpage");
			} else {
			skip = !(w == I);
			if (!skip) {
				// Each emitted row carries the page value stored in step Q, and its user_id comes
				// from the row's id attribute.
				twitter.ku ("nextpage", cgf);
				twitter.ku ("user_id", twitter.EH ().GetAttr ("id"));
								
				twitter.Ex ();
			}
		}
		}
	}

}
