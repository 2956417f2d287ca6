/*
 * Base for query handlers: q reads the connection, query and parameters from a CCw provider by
 * key, then builds the reader D, the path helper E and the flags o and d that subclasses use.
 */
using System;

namespace rcp240Y
{
	internal class Cis
	{
		/// <summary>The query</summary>
		protected internal Kzd P;

		/// <summary>Query parameters</summary>
		protected internal GCX C;

		protected internal CXN D;

		protected internal CsK E;

		protected internal void q (CCw provider)
		{
			A = provider;
			O = (Ow)provider.ot ("connection");
			P = (Kzd)provider.ot ("query");
			this.C = (GCX)provider.ot ("parameters");
			r = provider.yw ();
			HG.sM (provider.yp (), r, false);
			D = new CXN ((mV)O, provider.ov ("rows@next"), true);
			E = new CsK (COK.E (O).d ());
			o = HG.Ft (O.wp (CXd.I), false);
			d = HG.Ft (O.wp (CXd.D), true);

			// D.pH runs last, after every field is set; any exception is rethrown through CXs.X
			// with HG.Tk's text in the message.
			try {
				D.pH ();
			} catch (Exception ex) {
				string message = "The connection failed, Error is '{0}'.";
				object[] arguments = new object[1];
				arguments[0] = HG.Tk (ex);

				throw CXs.X (null, message, arguments);
			}
		}

		protected internal CCw A = null;

		protected internal CVy r = null;

		/// <summary>The connection</summary>
		protected internal Ow O = null;

		protected internal bool o = false;

		protected internal bool d = true;

		/// <summary>
		/// Ciy reads this metadata key for a column's path, and reads n below from r as a table
		/// name.
		/// </summary>
		public static readonly string f = "other:periodpath";

		public static readonly string n = "table";
	}
}
