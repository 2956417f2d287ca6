using System;
using rtm032f;
namespace rto200H
{
/// <summary>
/// Deletes the status named by the id input with a POST. The id is carried both in the path and as
/// a parameter, and the /json reply goes to p.
/// </summary>
internal class JNh : JJi, TK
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
				this.DestroyStatus(this.C.dB());
			}
			catch(Exception ex)
			{
				throw new oS(oA.ah(ex));
			}
		}

		private void DestroyStatus(dYB results)
		{
			base.c();

			bool trimUser;
			this.w("id");
			string url = "https://api.twitter.com/1.1/statuses/destroy/" + (this.x("id") + ".json");
			dBA parameters = new dBA();
			parameters.x("id", this.x("id"));
			trimUser = oA.PP(this.C.Ak("trim_user"), false);

			// trim_user is sent only when true, and then as "True" from Convert.ToString.
			if(true == trimUser)
			{
				parameters.x("trim_user", Convert.ToString(trimUser));
			}

			JW writer = new JW(results);
			dh response = new dh(writer);
			string body = this.W(response, writer, results, "POST", url, parameters, null);
			this.p(body, "/json", response.K());
		}
}


}
