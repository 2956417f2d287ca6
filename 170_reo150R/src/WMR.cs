/*
 * Runs one mail operation after preparing its input. Cv stores the context and takes an item from
 * u.uM(). It passes that item with u.uC() to WRo.Z, then adds connection settings with WMD.S. It
 * maps the Operation input to a handler in P and reads Action and the required protocol. Next it
 * calls the QF hook, so a subclass can choose or replace the operation, and only then gives P, the
 * item and this object to u.ht. CY runs the Qs hook on a result item, adjusts popGetPart part
 * fields and calls u.uQ.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Core.Internal;
using EvdeFen.Core.Internal.Protocols.IMAP;
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;

namespace reo150R
{
	internal class WMR : se, ko
	{
		public string U;

		public se P;

		public string O;

		public string E;

		public WYz u;

		public string DF()
		{
			WIt info = new WIt();
			info.MX("<rsb:info                     desc='Performs the desired Email ADO operation, after first setting up the connection.'>");
			info.MX("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.MX("<output name='id'             desc='Id of the returned entity.' />");
			info.MX("<output name='*'              desc='Entities may be returned with many values.' />");
			info.MX("</rsb:info>");
			string result = info.ToString();
			return result;
		}

		public void Cv(WYz context)
		{
			u = context;
			Wht item = u.uM();
			WRo.Z(u.uC(), item, false);
			WMD.S(u, item);
			U = WRo.e(item.Mu("Operation"), "");
			if (Wcz.q(U, "imapGetPart"))
			{
				P = new Wba();
			}
			else if (Wcz.q(U, "popGetPart"))
			{
				P = new Wbx();
			}
			else if (Wcz.q(U, "imapConnect"))
			{
				P = new WbQ();
			}
			else if (Wcz.q(U, "imapDisconnect"))
			{
				P = new Wbp();
			}
			else if (Wcz.q(U, "popConnect"))
			{
				P = new Wbj();
			}
			else if (Wcz.q(U, "popDisconnect"))
			{
				P = new Wbo();
			}
			else if (!U.Equals(""))
			{
				string category = "AdoCore";
				string message = "The operation {0} has not been mapped.";
				object[] arguments = new object[1]
				{
					U
				};
				throw Wbz.d(category, message, arguments);
			}
			O = WRo.e(item.Mu("Action"), "");
			if (!WRo.lY(item.Mu("protocol")))
			{
				E = item.Mu("protocol");
			}
			else
			{
				throw Wbz.d("AdoCore", "You must specify the protocol to be used, either IMAP or POP.", new object[0]);
			}
			// QF runs after U, P, O and E are set, so an override can read them and replace U and
			// P before the null check below.
			QF(item);
			if (P != null)
			{
				u.ht(P, item, this);
			}
		}

		public void CY(Wht item)
		{
			Qs(item);
			// For popGetPart, the part:size and part:filename values are passed to DK under size
			// and filename. Each guarded part: key is then passed to MQ.
			if (U.Equals("popGetPart"))
			{
				if (!WRo.lY(item.Mu("part:id")))
				{
					item.MQ("part:id");
				}
				if (!WRo.lY(item.Mu("part:contenttype")))
				{
					item.MQ("part:contenttype");
				}
				if (!WRo.lY(item.Mu("part:size")))
				{
					item.DK("size", item.Mu("part:size"));
					item.MQ("part:size");
				}
				if (!WRo.lY(item.Mu("part:filename")))
				{
					item.DK("filename", item.Mu("part:filename"));
					item.MQ("part:filename");
				}
				if (!WRo.lY("body"))
				{
					item.MQ("pop:body");
				}
			}
			u.uQ();
		}

		protected internal virtual void Qs(Wht item)
		{
		}

		protected internal virtual void QF(Wht item)
		{
		}
	}
}
