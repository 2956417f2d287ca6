/*
 * Supplies the settings check and handler set that ASB.j returns for the "CRM2011IFD" and
 * "CRM2013IFD" keys. gD demands three stored settings on top of the shared expiry test. The
 * handlers match ASD and ASi in every method except Vw, which returns AWA here, and no factory
 * method returns null.
 */
namespace valritec
{
	internal sealed class ASm : ASB
	{
		public override bool gD(Ayy settings)
		{
			bool valid = true;
			string securityData = settings.GetAttr("_securitydata");
			string assertionId = settings.GetAttr("_assertionid");
			string proofToken = settings.GetAttr("_proofToken");
			// If Any.Rx holds for any one of "_securitydata", "_assertionid" or "_proofToken", the
			// settings are rejected.
			if (Any.Rx(securityData) || Any.Rx(assertionId) || Any.Rx(proofToken))
			{
				valid = false;
			}
			// valid is tested first, so the base expiry check is skipped whenever a token fails.
			// The other overrides that add tests evaluate base.gD first.
			bool result = valid && base.gD(settings);
			return result;
		}
		public override VV Vw()
		{
			VV handler = new AWA();
			return handler;
		}
		public override VV Vf()
		{
			VV handler = new AFg();
			return handler;
		}
		public override VV VN()
		{
			VV handler = new AFF();
			return handler;
		}
		public override VV VV()
		{
			VV handler = new AWl();
			return handler;
		}
		public override VV Vg()
		{
			// Vg and VV both yield an AWl.
			VV handler = new AWl();
			return handler;
		}
		public override VV VD()
		{
			VV handler = new Aee();
			return handler;
		}
		public override VV Vr()
		{
			VV handler = new AWh();
			return handler;
		}
		public override VV Vu()
		{
			VV handler = new Aeg();
			return handler;
		}
		public override VV VP()
		{
			VV handler = new AeS();
			return handler;
		}
		public override VV VT()
		{
			VV handler = new AFk();
			return handler;
		}
		public override VV VO()
		{
			VV handler = new AWo();
			return handler;
		}
		public override VV Vb()
		{
			VV handler = new AWc();
			return handler;
		}
		public override VV VA()
		{
			VV handler = new AWe();
			return handler;
		}
		public override VV Vh()
		{
			VV handler = new AWk();
			return handler;
		}
		public override VV Vi()
		{
			VV handler = new AWU();
			return handler;
		}
		public override VV Vq()
		{
			VV handler = new AWV();
			return handler;
		}
		public override VV VK()
		{
			VV handler = new AFA();
			return handler;
		}
		public override VV VS()
		{
			VV handler = new AFn();
			return handler;
		}
		public override VV Vy()
		{
			VV handler = new AFQ();
			return handler;
		}
	}
}
