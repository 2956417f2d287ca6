/*
 * Forwards callbacks from a Wqu instance to the owning WVY and shares the owner's q lock object.
 * ExecuteBaseReceive runs base.BR with nestPublish set, and during that time LX calls are not
 * passed on to the parent.
 */
namespace NetSuiteConnector {
	internal sealed class SessionForwarder : Wqu {

		private WVY parent = null;

		private bool nestPublish = false;

		public SessionForwarder (WVY owner) : base (null, ((Buffers)owner).q) {
			parent = owner;
			this.Configure();
		}

		public void ExecuteBaseReceive() {
			this.nestPublish = true;
			try {
				base.BR();
			} finally {
				// Reset in finally so that an exception from BR does not leave LX forwarding
				// switched off.
				this.nestPublish = false;
			}
		}

		public override void cB (int code, string text)
		{
			parent.cB(code, text);
		}

		public override void gY (int code, string text)
		{
			// Unlike the other overrides, gY runs the base handler before notifying the parent.
			base.gY(code, text);
			parent.gY(code, text);
		}

		public override void R (int code, string text)
		{
			parent.R (code, text);
		}

		public override void BP () {
			parent.BP ();
		}

		public override void j (string text) {
			parent.j(text);
		}

		protected internal override void LX(int id, byte[] data, bool flag, bool extra) {
			bool nested = this.nestPublish;
			if (!nested) {
				parent.cU(data, flag);
			}
		}

		public override void WE(string name, int value, string text1, string text2) {
			parent.WE(name, value, text1, text2);
		}

		public override void Y(byte[] data, string text1, string text2, string text3, bool[] result) {
			parent.Y(data, text1, text2, text3, result);
		}

		private void Configure() {
			kkc("mqtt");
			this.kkq (2);
			p(false);
		}
	}
}
