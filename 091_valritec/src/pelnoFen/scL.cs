/*
 * Handler set for an scx variant whose Ag requires three security settings. Every factory returns
 * a new instance and none returns null; ff and fA both create scU. Its handler types differ from
 * those of scF and scG in every slot.
 */
using rsbw;
using System.Security.Cryptography;
using System.Xml.XPath;


namespace pelnoFen
{
	internal sealed class scL: scx {
		public override bool Ag(sdn settings)
		{
			bool valid = true;
			string securityData = settings.GetAttr("_securitydata");
			string assertionId = settings.GetAttr("_assertionid");
			string proofToken = settings.GetAttr("_proofToken");
			bool result;
			// All three of _securitydata, _assertionid and _proofToken must give false from
			// sKn.cV; a single flagged value makes valid false.
			bool hasTokens = !sKn.cV(securityData) && !sKn.cV(assertionId) && !sKn.cV(proofToken);
			if (!hasTokens) {
				valid = false;
			}
			// The && short-circuits, so base.Ag is not called at all when a token is missing,
			// unlike scG, which always calls it.
			result = valid && base.Ag(settings);
			return result;
		}
		public override iU fr()
		{
			 iU handler = new swG();
			 return handler;
		}
		public override iU fv()
		{
			 iU handler = new swO();
			 return handler;
		}
		public override iU fn()
		{
			 iU handler = new swr();
			 return handler;
		}
		/// <summary>
		/// ff and fA both return scU, so two slots share one handler type while each call still
		/// gets its own instance.
		/// </summary>
		public override iU ff()
		{
			 iU handler = new scU();
			 return handler;
		}
		public override iU fA()
		{
			 iU handler = new scU();
			 return handler;
		}
		public override iU fg()
		{
			 iU handler = new snY();
			 return handler;
		}
		public override iU fJ()
		{
			 iU handler = new swE();
			 return handler;
		}
		public override iU fi()
		{
			 iU handler = new snO();
			 return handler;
		}
		public override iU fU()
		{
			 iU handler = new snJ();
			 return handler;
		}
		public override iU fd()
		{
			 iU handler = new snZ();
			 return handler;
		}
		public override iU fo()
		{
			 iU handler = new scb();
			 return handler;
		}
		public override iU fW()
		{
			 iU handler = new scv();
			 return handler;
		}
		public override iU fP()
		{
			 iU handler = new scY();
			 return handler;
		}
		public override iU fB()
		{
			 iU handler = new swZ();
			 return handler;
		}
		public override iU fe()
		{
			 iU handler = new swm();
			 return handler;
		}
		public override iU fh()
		{
			 iU handler = new scd();
			 return handler;
		}
		public override iU fk()
		{
			 iU handler = new snG();
			 return handler;
		}
		public override iU fq()
		{
			 iU handler = new sws();
			 return handler;
		}
		public override iU fx()
		{
			 iU handler = new swt();
			 return handler;
		}

	};
}
