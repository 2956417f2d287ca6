/*
 * A backend message that reads two 32-bit integers at offsets 0 and 4 of its payload, exposes them
 * through d and O, and returns the payload unchanged.
 */
namespace frp240r {
	sealed class YdP : OGr
	{
		// Fields
		int firstValue;
		int secondValue;
		
		// Methods
		public override MessageType AK() {
			MessageType a = BackendMessageType.l;
			return a;		
		}

		protected internal override byte[] TH(byte[] arg, YJS rowResHandlerParam) {						
			firstValue = OGc.t(arg, 0);
			this.secondValue = OGc.t(arg, 4);
			byte[] result = arg;
			return result;
		}

		public int d()
		{
			int ret = firstValue;
			return ret;
		}

		public int O()
		{
			int ret = this.secondValue;
			return ret;
		}
	}
} // namespace
