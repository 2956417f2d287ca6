/*
 * Provider for the plain "CRM4.0" key. Its gD adds nothing to the shared expiry check, and its
 * handlers are those of ASA apart from Vw, which returns AWi. Vr, Vh and Vi return null, so
 * callers must test those results before use.
 */
namespace valritec
{
	internal sealed class ASj : ASB
	{
		public override bool gD(Ayy settings)
		{
			// Only the shared expiry test applies here; unlike ASA, this key requires no ticket
			// setting.
			bool result = base.gD(settings);
			return result;
		}
		public override VV Vw()
		{
			VV handler = new AWi();
			return handler;
		}
		public override VV Vf()
		{
			VV handler = new AFZ();
			return handler;
		}
		public override VV VN()
		{
			VV handler = new AFS();
			return handler;
		}
		public override VV VV()
		{
			VV handler = new AFl();
			return handler;
		}
		public override VV Vg()
		{
			VV handler = new AWQ();
			return handler;
		}
		public override VV VD()
		{
			VV handler = new AeW();
			return handler;
		}
		public override VV Vr()
		{
			// No Vr handler exists for this key, so a caller receives null.
			VV handler = null;
			return handler;
		}
		public override VV Vu()
		{
			VV handler = new AeZ();
			return handler;
		}
		public override VV VP()
		{
			VV handler = new Aex();
			return handler;
		}
		public override VV VT()
		{
			VV handler = new AFc();
			return handler;
		}
		public override VV VO()
		{
			VV handler = new AWR();
			return handler;
		}
		public override VV Vb()
		{
			VV handler = new AWn();
			return handler;
		}
		public override VV VA()
		{
			VV handler = new AWF();
			return handler;
		}
		public override VV Vh()
		{
			VV handler = null;
			return handler;
		}
		public override VV Vi()
		{
			VV handler = null;
			return handler;
		}
		public override VV Vq()
		{
			VV handler = new AWT();
			return handler;
		}
		public override VV VK()
		{
			VV handler = new AFj();
			return handler;
		}
		public override VV VS()
		{
			VV handler = new AFo();
			return handler;
		}
		public override VV Vy()
		{
			// AFV is the handler that ASh and AWx pass to Xg when this key is selected.
			VV handler = new AFV();
			return handler;
		}
	}
}
