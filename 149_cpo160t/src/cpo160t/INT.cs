/*
 * Copies connection settings into a job item. INT.J reads the "_connection" item from the job's
 * language.service and copies six settings onto sdoc, skipping any value for which ITa.uo returns
 * true. User and Password go through ITa.MX first. Both items are then handed to ITa.gU.
 */
using System;

namespace cpo160t
{
	class INT
	{
		//--------------------------------------------------------------------------------
		public static void J(IuS job, IkE sdoc)
		{
			var svc = (IJG) job.LS("language.service");
			IkE conn = svc.Le("_connection");

			if(!ITa.uo(conn.GetAttr("ConnectionObject")))
			{
				// Stored under the lowercase key connectionobject, which is the spelling INr reads
				// back from the item.
				sdoc.SetAttr("connectionobject", conn.GetAttr("ConnectionObject"));
			}

			if(!ITa.uo(conn.GetAttr("URL")))
			{
				var url = conn.GetAttr("URL");
				if(!url.StartsWith("http")) {
					url = "http://" + url;
				}
				sdoc.SetAttr("URL", url);
			}

			if(!ITa.uo(conn.GetAttr("User")))
			{
				sdoc.SetAttr("User", ITa.MX(conn.GetAttr("User")));
			}

			if(!ITa.uo(conn.GetAttr("Password")))
			{
				sdoc.SetAttr("Password", ITa.MX(conn.GetAttr("Password")));
			}

			if(!ITa.uo(conn.GetAttr("AuthScheme")))
			{
				sdoc.SetAttr("AuthScheme", conn.GetAttr("AuthScheme"));
			}

			if(!ITa.uo(conn.GetAttr("UseHTTPTestFile")))
			{
				sdoc.SetAttr("UseHTTPTestFile", conn.GetAttr("UseHTTPTestFile"));
			}

			ITa.gU(sdoc, conn);
		}
	}
}
