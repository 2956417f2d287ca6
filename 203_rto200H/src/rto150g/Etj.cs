/*
 * Posts a new status for the authenticated user to Twitter's statuses/update endpoint. uA binds
 * the request to Y, opens a connection and runs UpdateStatus. Failures are wrapped in EKf, and the
 * finally block calls conn.j when conn.M returns false. UpdateStatus always sends the text as
 * status. It adds the reply, location and place values only when they are non-empty, and sends
 * trim_user and display_coordinates only when they are exactly "true". EBE inherits all of this
 * unchanged.
 */
using System;



namespace rto150g {

	internal class Etj : Eft, mO {
		/// <summary>
		/// Updates the status of the authenticated user.
		/// </summary>
		/// <param name='info'>Information for the status update.</param>
		public void uA(Enf info) {
			this.Y = info;
			Elp conn = new Elp (Y.Ek ());
			try {
				this.UpdateStatus (conn);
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
		/// Update information.
		/// </summary>
		/// <param name='conn'>Connection information for the update.</param>
		private void UpdateStatus (Elp conn) {
			// Called with text before the URL and parameters are set up; text is the one input the
			// help marks as required.
			j ("text");

			string url = "https://api.twitter.com/1.1/statuses/update.json";

			this.s ();

			//Parameters to add
			EVn parameters = new EVn ();
			// The text is sent as given under the API's name, status.
			parameters.O ("status", Y.Er ("text"));

			string trimUser = Y.Er ("trim_user");
			// Equals is called on the value itself, so trim_user must not be null here; only
			// lowercase "true" is forwarded.
			bool skip = !trimUser.Equals ("true");
			if (!skip) {
				parameters.O ("trim_user", trimUser);
			}

			string reply_id = Y.Er ("in_reply_to_status_id");
			// Null and empty both leave the parameter out; lat, long and place_id below follow the
			// same rule.
			skip = reply_id == null || reply_id.Equals ("");
			if (!skip) {
				parameters.O ("in_reply_to_status_id", reply_id);
			}

			string geoLat = Y.Er ("lat");
			skip = geoLat == null || geoLat.Equals ("");
			if (!skip) {
				parameters.O ("lat", geoLat);
			}

			string geoLong = Y.Er ("long");
			skip = geoLong == null || geoLong.Equals ("");
			if (!skip) {
				parameters.O ("long", geoLong);
			}

			string placeId = Y.Er ("place_id");
			skip = placeId == null || placeId.Equals ("");
			if (!skip) {
				parameters.O ("place_id", placeId);
			}

			string coords = Y.Er ("display_coordinates");
			// Uses the same exact-match rule as trim_user.
			skip = !coords.Equals ("true");
			if (!skip) {
				parameters.O ("display_coordinates", coords);
			}

			skip = !K (conn, "POST", url, parameters); 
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
			info.xb ("<rsb:info desc='Updates an authors status. Authentication required.'>");
			info.xb (Eft.cfo);
			info.xb ("<input name='text' desc='The text of the new status. (Up to 140 characters.)' required='true'/>");
			info.xb ("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
			info.xb ("<input name='in_reply_to_status_id' desc='The ID of an existing status that the update is in reply to. ' />");

			info.xb ("<input name='lat' desc='The latitude of the location this tweet refers to. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' />");
			info.xb ("<input name='long' desc='The longitude of the location this tweet refers to. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter.' />");
			info.xb ("<input name='place_id' desc='A place in the world. These IDs can be retrieved from geo/reverse_geocode. ' />");
			info.xb ("<input name='display_coordinates' desc='Whether or not to put a pin on the exact coordinates a tweet has been sent from. ' values='true,false' default='false' />");
			info.xb (Eft.W);
			info.xb(Eft.w(""));
			info.xb ("</rsb:info>");
			return info.ToString ();
		}
	}

}
