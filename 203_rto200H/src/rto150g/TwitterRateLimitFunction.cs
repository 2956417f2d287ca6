/*
 * Reads the application rate-limit status from Twitter and writes one row per API request path. uA
 * runs GetRateLimits, which sends the request through N.J and loads the response stream into the
 * shared Yz parser. WriteResources then walks that parser two levels deep under /json/resources.
 * For each row, WriteLimitInfo sets the limit values on Y before Y.Ex() ends the row. The parser
 * is disposed in uA's finally block, after the whole walk.
 */
using System;

namespace rto150g
{
	internal class TwitterRateLimitFunction : Eft, mO
	{
		private Yz parser = new Yz();

		public void uA(Enf A_1)
		{
			Y = A_1;
			Elp odbcConnection = new Elp(Y.Ek());
			try
			{
				GetRateLimits(odbcConnection);
			}
			catch (Exception ex)
			{
				throw new EKf(EKj.XT(ex));
			}
			finally
			{
				bool flag = odbcConnection.M();
				if (!flag)
				{
					odbcConnection.j();
				}
				this.parser.Dispose();
			}
		}

		private void GetRateLimits(Elp A_1)
		{
			s();
			string text = "https://api.twitter.com/1.1/application/rate_limit_status.json";
			EVn interfaceAuthQueryParams = new EVn();
			if (!EKj.yU(Y.Er("resources")))
			{
				interfaceAuthQueryParams.O("resources", Y.Er("resources"));
			}
			try
			{
				N.J(A_1, "GET", text, interfaceAuthQueryParams, Y);
			}
			catch (Exception ex)
			{
				h(A_1, EKj.XT(ex));
			}
			this.parser.w("ReturnRawString=False");
			bool flag = false;
			try
			{
				this.parser.Q(isDocument: true);
				this.parser.d(A_1.n());
				this.parser.I("/json/resources");
				flag = true;
			}
			catch (Exception)
			{
			}
			if (flag)
			{
				WriteResources();
			}
		}

		private void WriteResources()
		{
			int num = this.parser.B();
			for (int i = 1; i <= num; i++)
			{
				this.parser.I("/json/resources/[" + i + "]");
				int num2 = this.parser.B();
				for (int j = 1; j <= num2; j++)
				{
					WriteLimitInfo("/json/resources/[" + i + "]/[" + j + "]");
					this.parser.I("/json/resources/[" + i + "]/[" + j + "]");
					// WriteLimitInfo fills in the limit values first, then api_request is set, and
					// only then does Y.Ex() end the row.
					Y.ku("api_request", this.parser.M());
					Y.Ex();
				}
			}
		}

		protected internal void WriteLimitInfo(string A_1)
		{
			string text = this.s(A_1 + "/remaining", this.parser);
			if (!text.Equals("null"))
			{
				Y.ku("remaining_requests", text);
			}
			text = this.s(A_1 + "/reset", this.parser);
			if (!text.Equals("null"))
			{
				// long.Parse throws on text that is not a whole number or that overflows a long.
				// Nothing here catches it, so it reaches uA and is rethrown as EKf.
				long seconds = long.Parse(text);
				DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
				// The DateTime has Unspecified kind, which ToLocalTime treats as UTC. A reset of
				// 3600 lands one hour after the epoch start and is then shifted to the machine's
				// zone.
				dateTime = dateTime.AddSeconds(seconds);
				Y.ku("reset_time_seconds", text);
				Y.ku("reset_time", dateTime.ToLocalTime().ToString());
			}
			text = this.s(A_1 + "/limit", this.parser);
			if (!text.Equals("null"))
			{
				Y.ku("limit", text);
			}
		}

		public string HV()
		{
			EVB eVB = new EVB();
			eVB.xb("<rsb:info desc='Retrieves all the lists a user is subscribed to.'>");
			eVB.xb(Eft.cfo);
			eVB.xb("<input name='resources' desc='The resources you want to get the remaining rate limits for.' />");
			eVB.xb(Eft.W);
			eVB.xb("<output name='api_request' desc='The api request the rate limit information returned goes with.'/>");
			eVB.xb("<output name='remaining_requests' desc='The number of remaining available api requests.'/>");
			eVB.xb("<output name='reset_time' desc='When your available api requests will reset.'/>");
			eVB.xb("<output name='reset_time_seconds' desc='The time in seconds since 1/1/1970 when your remaining api requests will be reset.'/>");
			eVB.xb("<output name='limit' desc='Your limit of total api requests per rate limit window.'/>");
			eVB.xb("</rsb:info>");
			return eVB.ToString();
		}
	}
}
