using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Reports rate-limit status. It sends a GET to application/rate_limit_status through crt.H, checks
/// the content type, and then walks /json/resources with the dN reader held in jsonReader. Each
/// resource group is visited by index, and each entry inside it becomes one row with api_request,
/// remaining_requests, reset_time_seconds, reset_time and limit. The reader is disposed in PY's
/// finally block.
/// </summary>
internal class JNS : JJi, TK
{
		public virtual void PY(drp context)
		{
			this.C = context;

			try
			{
				this.de(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
			finally
			{
				// This runs even when de throws, so the reader is disposed on both the success and
				// failure paths.
				this.jsonReader.Dispose();
			}
		}

		private void de(dYB results)
		{
			base.c();

			string url = "https://api.twitter.com/1.1/application/rate_limit_status.json";
			dBA parameters = new dBA();

			if(false == oA.GK(this.x("resources")))
			{
				parameters.x("resources", this.x("resources"));
			}

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = crt.H(response, writer, results, "GET", url, parameters, this.C, false, null, true);

			string contentType = response.K();

			// The error is thrown only when oA.GK is false for the content type and the type does
			// not contain "json".
			if(false == ((true == oA.GK(contentType)) || ((contentType.Contains("json")))))
			{
				string code = "500";
				string message = "Invalid JSON markup. Expected json, but instead found [{0}].";
				object[] args = new object[1];
				args[0] = contentType;
				throw NJ.h(code, message, args);
			}

			this.jsonReader.b("ReturnRawString=False");
			bool parsed = false;

			// A parse failure is swallowed: parsed stays false, ReadResources is skipped, and no
			// rows are produced.
			try
			{
				this.jsonReader.f(true);
				this.jsonReader.x(body);
				this.jsonReader.n("/json/resources");
				parsed = true;
			}
			catch(Exception)
			{
				parsed = false;
			}

			if(true == parsed)
			{
				this.ReadResources();
			}
		}

		private void ReadResources()
		{
			int groupCount = this.jsonReader.e();
			int group = 1;

			// Indexes are 1-based. For example, group 2 and entry 3 read /json/resources/[2]/[3].
			for(; group <= groupCount; group++)
			{
				this.jsonReader.n("/json/resources/[" + (Convert.ToString(group) + "]"));
				int requestCount = this.jsonReader.e();
				int request = 1;

				for(; request <= requestCount; request++)
				{
					// dH fills the numeric columns before api_request is set and the row is
					// emitted with du.
					this.dH("/json/resources/[" + (Convert.ToString(group) + ("]/[" + (Convert.ToString(request) + "]"))));
					this.jsonReader.n("/json/resources/[" + (Convert.ToString(group) + ("]/[" + (Convert.ToString(request) + "]"))));
					this.C.TS("api_request", this.jsonReader.k());
					this.C.du();
				}
			}
		}

		protected internal void dH(string path)
		{
			string value = this.i(path + "/remaining", this.jsonReader);

			// When i returns the literal text "null", that column is left unset.
			if(false == value.Equals("null"))
			{
				this.C.TS("remaining_requests", value);
			}

			value = this.i(path + "/reset", this.jsonReader);

			if(false == value.Equals("null"))
			{
				long seconds = Convert.ToInt64(value, null);
				// The reset value counts seconds from the Unix epoch, so 3600 gives one hour past
				// it. The DateTime has Unspecified kind, which ToLocalTime treats as UTC before
				// converting.
				DateTime resetTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
				resetTime = resetTime.AddSeconds(Convert.ToDouble(seconds));
				this.C.TS("reset_time_seconds", value);
				this.C.TS("reset_time", resetTime.ToLocalTime().ToString());
			}

			value = this.i(path + "/limit", this.jsonReader);

			if(false == value.Equals("null"))
			{
				this.C.TS("limit", value);
			}
		}

		public virtual string PG()
		{
			string result = "";
			return result;
		}
		private dN jsonReader = new dN();
}


}
