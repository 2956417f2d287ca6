using System;

namespace alteRex
{
	/// <summary>
	/// Base class of the Facebook providers, with helpers for dates, required inputs and error handling.
	/// </summary>
	internal class XNW : yU
	{
		/// <summary>
		/// Query the provider is currently working on.
		/// </summary>
		protected internal XfQ ccp;

		/// <summary>
		/// Connectionstring properties unique for this RSB provider.
		/// </summary>
		protected internal static string ccq = "<input name='AccessToken' desc='The OAUTH access token. If empty will use default token.' />" +
		    "<input name='Version' desc='The Graph API version to use.' default='2.2' />";

		/// <summary>
		/// Operation inputs for the FacebookOps operation.
		/// </summary>
		protected internal static string r = "<input name='Fromdatetime'   desc='A datetime representing the earliest date to start the search from. This can" +
		    " alternatively be input as a Unix Timestamp.' />" +
		    "<input name='ToDateTime'     desc='A datetime representing the latest date to search up until. This can alternatively be input" +
		    " as a Unix Timestamp.' />";

		/// <summary>
		/// Meta Information for the Location Column.
		/// </summary>
		protected internal static string ccr = "<input name='Location'       desc='Location of the place to search for. May be used instead of a" +
		    " latitude and longitude.' />" +
		    "<input name='Latitude'       desc='Latitude of the place to search for.' />" +
		    "<input name='Longitude'      desc='Longitude of the place to search for.' />" +
		    "<input name='Distance'       desc='Distance to search from the location, units are in meters.' />";

		/// <summary>
		/// Convert a datetime to a unix timestamp. Accepts various formats or timestamps.
		/// </summary>
		/// <param name="value">Datetime or timestamp to convert.</param>
		/// <returns>Unix timestamp.</returns>
		public string A(string value)
		{
			try
			{
				int.Parse(value);
				return value;
			}
			catch (Exception)
			{
				try
				{
					var date = XOD.X(value);

					var formatted = date.K("");

					var diff = DateTime.Parse(formatted)
					    - new DateTime(1970, 1, 1).ToLocalTime();

					int unixTime = (int) diff.TotalSeconds;
					return unixTime + "";
				}
				catch (Exception ex)
				{
					throw new XOQ(ex);
				}
			}
		}

		/// <summary>
		/// Converts a XOD value to a string value. We don't need all of the REST conversion in here.
		/// </summary>
		/// <param name="date">Human readable date string.</param>
		/// <param name="format">Convert into a conversion format.</param>
		/// <returns>Converted date string ready to be passed into Facebook in chosen format.</returns>
		public string X(XOD date, string format)
		{
			var converted = date.L(format);
			var result = converted.K("");
			return result;
		}

		/// <summary>
		/// Verify the inputvalue is not set, throws a OperationException if it is not set.
		/// </summary>
		/// <param name="name">Name of the input to verify.</param>
		/// <param name="query">Query to check for the input</param>
		/// <returns>Value of the input.</returns>
		/// <exception cref="OperationException"/>
		public string P(string name, XfQ query)
		{
			if (XOa.iO(query.Yx(name)))
			{
				throw XWX.y("CoreException", "The input {0} is required for this operation.", name);
			}

			var value = query.Yx(name);
			return value;
		}

		/// <summary>
		/// Parses the JSON error data and returns our exception.
		/// </summary>
		/// <param name="json">JSON Error data.</param>
		/// <param name="message">Error message.</param>
		/// <exception cref="CoreException"/>
		public void W(string json, string message)
		{
			string error = "";
			if (!XOa.iO(json) && json.StartsWith("{") && json.EndsWith("}"))
			{
				rows.Clear();
				var builder = new Xyg(ccp);
				builder.W(this);
				builder.B(json, new XHz(), "/json/error", true);
				if (rows.X() > 0)
				{
					var row = rows.W(0);
					if (row.dG("error_user_msg") == 1 && !XOa.iO(row.dm("error_user_msg")))
					{
						error = row.dm("error_user_msg");
					}
					else if (row.dG("message") == 1 && !XOa.iO(row.dm("message")))
					{
						error = row.dm("message");
					}
					if (row.dG("type") == 1 && !XOa.iO(row.dm("type")))
					{
						error = error + " Type: " + row.dm("type");
					}
					if (row.dG("code") == 1 && !XOa.iO(row.dm("code")))
					{
						error = error + " Code: " + row.dm("code");
					}
					if (row.dG("Subcode") == 1 && !XOa.iO(row.dm("Subcode")))
					{
						error = error + " Subcode: " + row.dm("Subcode");
					}
				}
			}
			if (XOa.iO(error))
			{
				error = message;
			}
			throw new XOQ(error);
		}

		/// <summary>
		/// Pre processes a row before sending to final output.
		/// </summary>
		/// <param name="query">QType input sent from the client and platform.</param>
		/// <exception cref="CoreException"/>
		public void Gl(XfQ query)
		{
			rows.Add(query.Ym());
		}

		/// <summary>
		/// Rows collected while parsing a response.
		/// </summary>
		private XHa<XUa> rows = new XHa<XUa>();
	}
}
