/*
 * Supplies the settings check and handler set that ASB.j returns for the "CRM4.0IFD" key. gD
 * accepts settings only when the shared expiry check passes and Any.Rx does not hold for
 * "_crmticket". Each factory method builds a new VV on every call, and Vr, Vh and Vi return null
 * here.
 */
namespace valritec
{
	internal sealed class ASA : ASB
	{
		internal static char[] vK;
		public override bool gD(Ayy settings)
		{
			bool valid = true;
			string ticket = settings.GetAttr("_crmticket");
			if (Any.Rx(ticket))
			{
				valid = false;
			}
			// base.gD is evaluated first and always runs, even when the ticket test has already
			// failed; both results must be true.
			bool result = base.gD(settings) && valid;
			return result;
		}
		public override VV Vw()
		{
			// Vw is the only handler that differs from ASj, which returns AWi in its place.
			VV handler = new AWm();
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
		/// <summary>
		/// Null means this key has no handler for Vr, so a caller must test the result before using
		/// it.
		/// </summary>
		public override VV Vr()
		{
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
			VV handler = new AFV();
			return handler;
		}
	}
}
