/*
 * Lists Twitter's trending topics for a place. The place is given by a woeid, or it is the place
 * closest to a latitude and longitude. GetTrends calls trends/closest when no woeid is supplied,
 * then calls trends/place with the woeid. Before each request it sets step, and uD reads step to
 * decide whether a row gives the location or a topic. Location rows fill country, countryCode and
 * woeid, which are then copied onto each topic row along with the latitude and longitude inputs
 * and a running topic number.
 */
using System;
using System.Linq;
using System.Linq.Expressions;


namespace rto150g {
	internal class EBp : Eft, mO, Bi {

		/// <summary>
		/// Gets the trending topics.
		/// </summary>
		/// <param name="info">The trends request information.</param>
		public void uA (Enf info) {
			this.Y = info;
			Elp conn = new Elp (Y.Ek ());
			try {
				this.GetTrends (conn);			
			} catch (System.Exception e) {
				throw new EKf (EKj.XT (e));
			} finally {
				// conn.j runs in the finally block whenever conn.M returns false, whether or not
				// the request threw.
				bool closed = conn.M ();
				if (!closed) {
					conn.j ();
				}
			}	
		}
		
		private void GetTrends (Elp conn) {
			s ();
			string url = "https://api.twitter.com/1.1/trends/closest.json";
			
			//Determine what we are searching for
			EVn parameters = new EVn ();
			
			//No woeid given, look up the closest location first
			bool skip = !EKj.yU (Y.Er ("woeid"));
			// The lookup runs only when woeid is empty. A supplied woeid skips the first request
			// and leaves country and countryCode empty on output.
			if (!skip) {
				//Build the input for the first request
				skip = EKj.yU (Y.Er ("latitude"));
				if (!skip) {
					parameters.O ("lat", Y.Er ("latitude"));
					// Kept so that each topic row can echo the coordinates.
					this.latitude = Y.Er ("latitude");
				}
				
				skip = EKj.yU (Y.Er ("longitude"));
				if (!skip) {
					parameters.O ("long", Y.Er ("longitude"));
					this.longitude = Y.Er ("longitude");
				}
				
				// Must be set before the response is read, so uD treats these rows as locations.
				this.step = LocationStep;
				
				skip = !K (conn, "GET", url, parameters);
				if (!skip) {
					this.s (conn.n (), "/json", this);
				}
			} else {
				this.woeid = Y.Er ("woeid");
			}
			
						
			//Create the new paramaters
			parameters = new EVn ();
			url = "https://api.twitter.com/1.1/trends/place.json";
			// woeid comes either from the input or from the first location row that uD stored.
			parameters.O ("id", this.woeid);
			
			//Set the next step so we know which one to process
			step = TrendsStep;
			
			//Map the as_of value to the date column
			EVn fieldMap = new EVn ();
			// Maps as_of at the top of the JSON to a date column, which uD reads to build each
			// topic's id.
			fieldMap.O ("/json/as_of", "date");
			
			skip = !K (conn, "GET", url, parameters);
			if (!skip) {
				this.m (conn.n (), "/json/trends", this, fieldMap);
			}

		}

		private string country = "", countryCode = "", latitude = "", longitude = "", woeid = "";
		/// <summary>
		/// step starts at LocationStep, and topicCount keeps counting across all topic rows of one
		/// call.
		/// </summary>
		private int topicCount = 0, step = LocationStep;
		
		/// <summary>
		/// Gets the driver help.
		/// </summary>
		/// <returns>The driver help.</returns>
		public string HV () {
			EVB info = new EVB ();
			info.xb("<rsb:info desc='Shows the trending topics.'>");
			info.xb(Eft.cfo);
			info.xb("<input name='latitude' desc='The latitude to look for trends in.' default='40.7142' />");
			info.xb("<input name='longitude' desc='The longitude to look for trends in.' default='-74.0064' />");
			info.xb("<input name='woeid' desc='A Where On Earth id for the location. Input this to keep from making an extra request to get the woeid from Twitter each time.' />");
            info.xb (Eft.W);
			info.xb("<output name=id              desc='A unique id of the topic in the format Date | #.'/>");
			info.xb("<output name=woeid           desc='A Where On Earth id for the location. Input this to keep from making an extra request to get the woeid from Twitter each time.'/>");
			info.xb("<output name=date            desc='Date the topic is trending.'/>");
			info.xb("<output name=country         desc='The country the topic is trending in.'/>");
			info.xb("<output name=countryCode     desc='The contry code the topic is trending in.'/>");
			info.xb("<output name=topic           desc='The trending topic.'/>");
			info.xb("<output name=search_terms    desc='The search terms you would need to search for this trending topic.'/>");
			info.xb("<output name=events          desc='Any events associated with the topic.'/>");
			info.xb("<output name=url             desc='A url to the Twitter seach for this topic.'/>");
			info.xb("<output name=latitude        desc='The latitude where trends are being searched for.'/>");
			info.xb("<output name=longitude       desc='The longitude where trends are being searched for.'/>");
			info.xb("<output name=promoted_content  desc='Any promoted content that is associated with the topic.'/>");
			info.xb("</rsb:info>");
			return info.ToString ();
		}
		
		public void uD (Enf twitter) {
			//The first step returns the closest location
			bool skip = !(step == LocationStep);
			if (!skip) {
				// Only the first location row is used; once woeid is set, later rows leave it
				// alone.
				skip = !EKj.yU(woeid);
				if (!skip) {
					country = twitter.EH ().GetAttr ("country");
					countryCode = twitter.EH ().GetAttr ("countrycode");				
					woeid = twitter.EH ().GetAttr ("woeid");
				}
			} else {
				//The next step is the trends per area
			skip = !(step == TrendsStep);
			if (!skip) {
				topicCount++;
				// The third topic of a response whose date is D gets the id "D | 3".
				twitter.ku ("id", twitter.EH().GetAttr ("date") + " | " + topicCount);
				twitter.ku ("search_terms", twitter.EH().GetAttr ("query"));
				twitter.ku ("topic", twitter.EH().GetAttr ("name"));
				twitter.ku ("country", country);
				twitter.ku ("countryCode", countryCode);
				twitter.ku ("latitude", latitude);
				twitter.ku ("longitude", longitude);
				twitter.ku ("woeid", woeid);

				twitter.Ex ();
			}
				
			}
		}

		/// <summary>
		/// Static values are set before any instance exists, so the step field's initializer reads
		/// 0.
		/// </summary>
		static int LocationStep = 0, TrendsStep = 1;
	}
}
