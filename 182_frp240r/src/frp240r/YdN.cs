/*
 * A backend message whose payload is left as it is. It only records whether it was built with type
 * byte 83, which s reports.
 */
using frp240r;

namespace frp240r {
	sealed class YdN : OGr
	{
		// Fields
		bool startFlag;

		// Constructors
		public YdN(byte messageType)
		{
			if (messageType == 83)
				startFlag = true;

		}

		// Methods
		public override MessageType AK() {
			MessageType a = BackendMessageType.N;
			return a;
		}

		protected internal override byte[] TH(byte[] buf, YJS rowResHandlerParam) {
			return buf;
		}

		public bool s()
		{
			bool result = this.startFlag;
			return result;
		}
	}
} // namespace
