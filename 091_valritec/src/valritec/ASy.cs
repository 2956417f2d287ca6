/*
 * Provider that ASB.j returns for the "CRMOnlineWLID" key. Its gD requires "_securitydata" just as
 * ASD and ASi do. Its handlers match theirs except that Vw returns AWy and Vr returns null.
 */
namespace valritec
{
	internal sealed class ASy : ASB
	{
		public override bool gD(Ayy settings)
		{
			// Rejects the settings when Any.Rx holds for "_securitydata"; base.gD still runs
			// first.
			bool valid = true;
			string securityData = settings.GetAttr("_securitydata");
			if (Any.Rx(securityData))
			{
				valid = false;
			}
			bool result = base.gD(settings) && valid;
			return result;
		}
		public override VV Vw()
		{
			VV handler = new AWy();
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
			// Unlike ASD, ASi and ASm, this key has no Vr handler, so callers get null.
			VV handler = null;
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
