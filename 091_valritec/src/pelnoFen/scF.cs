/*
 * Supplies the handler set for one scx variant, and Ag adds no checks beyond the base class. Each
 * override returns a new instance of a fixed iU type on every call. fJ, fB and fe return null, so
 * their callers must allow for a missing handler.
 */
using rsbw;
using System.Security.Cryptography;
using System.Xml.XPath;

namespace pelnoFen
{
	internal sealed class scF: scx {
		/// <summary>
		/// Returns base.Ag unchanged, so no settings key is required here, unlike the variants that
		/// demand tokens or a ticket.
		/// </summary>
		public override bool Ag(sdn settings)
		{
			bool result = base.Ag(settings);
			return result;
		}
		public override iU fr()
		{
			 iU handler = new swi();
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
		/// <summary>
		/// The associate and disassociate code in this document passes whatever fx returns to lA;
		/// here it is a new swd.
		/// </summary>
		public override iU fx()
		{
			 iU handler = new swd();
			 return handler;
		}
	};
}
