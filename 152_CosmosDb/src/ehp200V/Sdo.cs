/*
 * Inserts one document. rn runs init, looks up the target table with TM.q and fills reqParams with
 * a POST to that collection's docs url. It adds a token, the escaped partition key and the
 * document body, then passes them to md.dW with an SKj. rz writes Success False when the response
 * lacks an id, and True otherwise.
 */
using System;

namespace ehp200V
{
	internal class Sdo : Sda, Bx, aM
	{
		//Non-Doc
		public void rn(gMn md)
		{
			init(md);
			nvh t = TM.q(lconn, "EVDEFEN", md.Wu("database"), md.Wu("table"), true, true);

			reqParams.yT("requesttype", "POST");
			reqParams.yT("x-ms-date", doCnonce);
			reqParams.yT("x-ms-date", doCnonce);
			reqParams.yT("token", this.GenToken("POST", t.VA("id").ToLower(), "docs"));
			// Backslashes are escaped before quotes, so the key stays valid inside the JSON array
			// text.
			reqParams.yT("partitionkey", "[\"" + EscapeJsonString(md.Wu("partitionkey")) + "\"]");
			reqParams.yT("url", endpoint + "/dbs/" + t.VA("dbrid") + "/colls/" + t.VA("id") + "/docs");

			reqParams.yT("postdata", md.Wu("document"));
			opSetting.ui("text/plain; charset=UTF-8");
			md.dW(new SKj(), reqParams, this);
		}

		//Non-Doc
		public void rz(gfd md1)
		{
			string success = "True";

			if (dZ.rK(md1.HX("id")))
			{
				success = "False";
			}

			this.md1.PC("Success", success);
			this.md1.My();
		}

		//Non-Doc
		public string rl()
		{
			string ret = null;
			return ret;
		}

		private static string EscapeJsonString(string value)
		{
			if (value == null)
			{
				return value;
			}
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
		}
		
	}
}
