using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Gets trending topics for a place in up to two requests that share one writer and response.
/// Without a woeid input, a trends/closest call by latitude and longitude runs first. In
/// ClosestMode, FC takes the country, country code and woeid from its rows. The trends/place call
/// then runs for that woeid in PlaceMode, and FC turns each trend into an output row. The mode
/// field must be set before each request, because FC reads it to tell the two responses apart.
/// </summary>
internal class JNF : JJi, TK, JC
{
		public virtual string PG()
		{
			string result = "";
			return result;
		}

		public virtual void PY(drp context)
		{
			this.C = context;

			try
			{
				this.GetTrends(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void GetTrends(dYB results)
		{
			base.c();

			string closestBody;
			string placeBody;
			dBA columnTypes;
			// The coordinates are kept in fields because FC copies them into every trend row.
			// oA.Pw supplies fixed fallback values.
			this.latitude = oA.Pw(this.x("latitude"), "40.7142");
			this.longitude = oA.Pw(this.x("longitude"), "-74.0064");
			string url = "https://api.twitter.com/1.1/trends/closest.json";
			dBA parameters = new dBA();
			JW writer = new JW(results);
			dh response = new dh(writer);

			if(false == oA.GK(this.x("woeid")))
			{
				this.woeid = this.x("woeid");
			}
			else
			{
				parameters.x("lat", this.latitude);
				parameters.x("long", this.longitude);
				// mode is set before W and t, so FC treats these rows as closest-location rows.
				this.mode = JNF.ClosestMode;
				closestBody = this.W(response, writer, results, "GET", url, parameters, null);
				this.t(closestBody, "/json", response.K(), this);
			}

			parameters = new dBA();
			url = "https://api.twitter.com/1.1/trends/place.json";
			parameters.x("id", this.woeid);
			this.mode = JNF.PlaceMode;
			columnTypes = new dBA();
			// Marks the as_of value as a date column for the place response.
			columnTypes.x("/json/as_of", "date");
			placeBody = this.W(response, writer, results, "GET", url, parameters, null);
			this.x(placeBody, "/json/trends", response.K(), this, columnTypes);
		}

		public virtual void FC(drp context)
		{
			if(true == (this.mode == JNF.ClosestMode))
			{
				// A row is copied only while oA.GK(this.woeid) is true. Once the first row sets
				// woeid, later closest rows leave the stored country, code and woeid unchanged.
				if(true == oA.GK(this.woeid))
				{
					this.country = context.dY().IB("country");
					this.countryCode = context.dY().IB("countrycode");
					this.woeid = context.dY().IB("woeid");
				}
			}
			else
			{
				if(true == (this.mode == JNF.PlaceMode))
				{
					// rowCount runs across all trend rows. For example, the third row's id is its
					// date followed by " | 3".
					this.rowCount = this.rowCount + 1;
					context.TS("id", context.dY().IB("date") + " | " + this.rowCount);
					context.TS("search_terms", context.dY().IB("query"));
					context.TS("topic", context.dY().IB("name"));
					context.TS("country", this.country);
					context.TS("countryCode", this.countryCode);
					context.TS("latitude", this.latitude);
					context.TS("longitude", this.longitude);
					context.TS("woeid", this.woeid);
					context.du();
				}
			}
		}

		public virtual void FB(ENX<dYB> rows)
		{
		}
		private string country = "";
		private string countryCode = "";
		private string latitude = "";
		private string longitude = "";
		private string woeid = "";
		private int rowCount = 0;
		private int mode = JNF.ClosestMode;
		private static int ClosestMode = 0;
		private static int PlaceMode = 1;
}


}
