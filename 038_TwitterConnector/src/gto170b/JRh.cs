/*
 * Lists ads entities, either the accounts themselves or one kind of entity under an account, and
 * adds the account id to every row ll writes.
 */
using System;
using System.Runtime;

namespace gto170b
{
	internal class JRh : JRt, Ry, Rd
	{
		/// <summary>
		/// Query sets this only when EntityType is not accounts. For accounts it keeps its earlier
		/// value, which is null on a fresh instance, and ll writes that value.
		/// </summary>
		private string accountId;

		public void Ou(JJE context)
		{
			this.a = context;
			RC request = new RC(this.a.Im());
			try
			{
				this.Query(request);
			}
			catch (Exception exception)
			{
				throw new vy(vR.dL(exception));
			}
			finally
			{
				if (!request.i())
				{
					request.t();
				}
			}
		}

		private void Query(RC request)
		{
			this.o();
			string url = "https://ads-api.twitter.com/2/accounts/";
			string entityType = this.a.AH("EntityType");
			if (!vR.Tj(entityType, "accounts"))
			{
				this.accountId = this.L(this.a);
				url = string.Concat(url, this.accountId, "/", entityType);
			}
			JPR parameters = new JPR();
			// with_deleted gets the includedeleted input lower-cased, so True becomes true.
			// nextpagetoken, when given, is sent as the cursor.
			parameters.y("with_deleted", this.a.AH("includedeleted").ToLower());
			if (!vR.hT(this.a.AH("nextpagetoken")))
			{
				parameters.y("cursor", this.a.AH("nextpagetoken"));
			}
			base.L(request, "GET", url, parameters);
			this.G(request.r(), "/json/data", this);
		}

		public void ll(JJE context)
		{
			context.KF("accountId", this.accountId);
			context.Ig();
		}

		public void lv(bfb<Jtq> items)
		{
		}

		public string sc()
		{
			return "";
		}
	}
}
