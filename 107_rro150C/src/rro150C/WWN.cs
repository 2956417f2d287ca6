/*
 * Read-only item that answers a fixed set of names about the running application from context.bll,
 * EQ and Wfg. He returns "" in place of a null source value and null for any name it does not
 * match. HN reports a fixed list of names, and writes are silently ignored.
 */
using rro150C;

namespace rro150C
{
	/// <summary> item exposing information about the running application </summary>
	sealed class WWN:WWI
	{
		private WBK context = null;
		public string p = "*";
		internal WgM K = new WgM();
		
		/// <summary>
		/// The name list in K is filled once per instance; He does not read from it.
		/// </summary>
		public WWN(WBK context)
		{
			T = "_about";
			this.context = context;
			
			K.Add("nodeid");
			K.Add("ec2nodeid");
			K.Add("ec2instanceid");
			K.Add("sno");
			K.Add("approot");
			K.Add("appbin");
			K.Add("env");
		}
		
		/// <summary>
		/// The copy shares the same context and records the requested name in p.
		/// </summary>
		override public WWu HL(string name, bool flag)
		{
			WWN copy = new WWN(context);
			copy.p = name;
			return copy;
		}
		
		override public string He(string name, bool flag)
		{
			if (WgZ.b(name, "nodeid")) {
				return EQ.Y() == null ? "" : EQ.Y();
			} else if (WgZ.b(name, "sno")) {
				return context.bll.P == null ? "" : context.bll.P;
			} else if (WgZ.b(name, "approot")) {
				return context.bll.R == null ? "" : context.bll.R;
			} else if (WgZ.b(name, "appbin")) {
				return context.bll.y == null ? "" : context.bll.y;
			} else if (WgZ.b(name, "env")) {
				return Wfg.M == null ? "" : Wfg.M;
			}
			return null;
		}
		
		/// <summary>
		/// The pattern is ignored and the same K instance is returned, so callers that change the
		/// list change it for this item.
		/// </summary>
		override public WgM HN(string pattern, bool flag)
		{
			return K;
		}

		/// <summary>
		/// Overrides the throwing base so that writes to this item are ignored.
		/// </summary>
		override public void  HR(string name, string value)
		{
		}
	}
}
