/*
 * Runs an UPDATE statement as a PATCH request. Statements that are missing or not of kind Soh.w
 * are rejected. The URL joins BaseUrl, the table path and the sys_id that oj.Sf takes from ox().
 * The body comes from H(table), and dj collects each returned row.
 */
using System;


using bn230O;

namespace bn230O
{
	internal class hVZ : hVn, tE, SGV
	{
		public void aV(CtZ context)
		{
			this.s(context);
			bool noStatement = this.K == null;
			if (noStatement)
			{
				throw haY.E("500", "The SQL statement must not be empty.", new object[0]);
			}
			bool unsupported = this.K.O() != Soh.w;
			if (unsupported)
			{
				throw haY.E("500", "The SQL statement '{0}' is not supported.", new object[]
				{
				this.K.R()
				});
			}
			string table = this.K.vR().E().ToLower();
			string url = this.u.KB("BaseUrl") + this.p(table, false) + "/" + oj.Sf(this.K.vR().ox(), "sys_id");
			this.u.fh("url", url);
			this.u.fh("jsonPath", "/json/result");
			this.u.fh("postdata", this.H(table));
			this.u.fh("requesttype", "PATCH");
			this.a.gt(new han(this.a), this.u, this);
			this.R();
		}

		public string dt()
		{
			string result = null;
			return result;
		}

		public void dj(hGk row)
		{
			this.ehg.Add(row);
		}
	}
}
