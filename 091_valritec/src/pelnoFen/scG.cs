/*
 * Same handler set as scF except fr, which returns swL instead of swi, plus an Ag that also checks
 * the _crmticket setting. Every factory creates a new handler per call, and fJ, fB and fe return
 * null.
 */
using rsbw;
using System.Security.Cryptography;
using System.Xml.XPath;
namespace pelnoFen
{
	internal sealed class scG: scx {
		/// <summary>
		/// The ticket check and base.Ag are both evaluated, because the ternary always calls
		/// base.Ag. The result is true only when base.Ag passes and sKn.cV(ticket) was false.
		/// </summary>
		public override bool Ag(sdn settings)
		{
			bool valid = true;
			string ticket = settings.GetAttr("_crmticket");
			bool result;
			bool hasTicket = !sKn.cV(ticket);
			if (!hasTicket) {
				valid = false;
			}
			// For example, base.Ag true with a ticket that cV flags gives false, and base.Ag false
			// gives false whatever the ticket.
			result = !base.Ag(settings) ? false : valid;
			return result;
		}
		public override iU fr()
		{
			 iU handler = new swL();
			 return handler;
		}
		public override iU fv()
		{
			 iU handler = new swh();
			 return handler;
		}
		public override iU fn()
		{
			 iU handler = new swJ();
			 return handler;
		}
		public override iU ff()
		{
			 iU handler = new swU();
			 return handler;
		}
		public override iU fA()
		{
			 iU handler = new sct();
			 return handler;
		}
		public override iU fg()
		{
			 iU handler = new snq();
			 return handler;
		}
		public override iU fJ()
		{
			 iU handler = null;
			 return handler;
		}
		public override iU fi()
		{
			 iU handler = new snh();
			 return handler;
		}
		public override iU fU()
		{
			 iU handler = new snK();
			 return handler;
		}
		public override iU fd()
		{
			 iU handler = new swv();
			 return handler;
		}
		public override iU fo()
		{
			 iU handler = new scp();
			 return handler;
		}
		public override iU fW()
		{
			 iU handler = new scs();
			 return handler;
		}
		public override iU fP()
		{
			 iU handler = new scr();
			 return handler;
		}
		public override iU fB()
		{
			 iU handler = null;
			 return handler;
		}
		public override iU fe()
		{
			 iU handler = null;
			 return handler;
		}
		public override iU fh()
		{
			 iU handler = new sca();
			 return handler;
		}
		public override iU fk()
		{
			 iU handler = new snF();
			 return handler;
		}
		public override iU fq()
		{
			 iU handler = new swb();
			 return handler;
		}
		public override iU fx()
		{
			 iU handler = new swd();
			 return handler;
		}
	};
}
