/*
 * Tests the connection with a GET request for one sys_db_object sys_id, reading the reply at
 * /json/result.
 */
using bn230O;

namespace bn230O
{
	internal class hVQ : hVn, tE
	{
		public void aV(CtZ context)
		{
			this.s(context);
			this.u.fh("jsonPath", "/json/result");
			this.u.fh("requesttype", "GET");
			this.u.fh("url", this.u.KB("BaseUrl") + "sys_db_object?sysparm_limit=1&sysparm_fields=sys_id");
			context.MK(new han(this.a), this.u);
		}

		public string dt()
		{
			string result = null;
			return result;
		}
	}
}
