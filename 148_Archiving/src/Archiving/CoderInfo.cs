/*
 * Describes one coder by method name, id, stream counts and property bytes. FromMethodId replaces
 * only the id and name, keeping one input, one output and the default properties.
 */
namespace Archiving {
	internal sealed class CoderInfo {
		internal string methodName;

		internal int numInStreams;

		internal int numOutStreams;

		internal long methodId;

		internal byte[] properties;

		internal CoderInfo() {
			methodName = "LZMA";
			numInStreams = 1;
			numOutStreams = 1;
			methodId = 196865L;
			properties = ByteConstants.Default;
		}

		internal bool IsSimple() {
			return ((numInStreams == 1) && (numOutStreams == 1));
		}

		public static CoderInfo FromMethodId(long coderId) {
			CoderInfo info = new CoderInfo();
			info.methodId = coderId;
			info.methodName = MethodNames.GetName(coderId);
			return info;
		}
	}
}
