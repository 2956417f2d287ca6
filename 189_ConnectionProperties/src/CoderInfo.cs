/*
 * Describes one coder by method id, display name, stream counts and properties; new instances
 * default to the LZMA id with one primary and one secondary stream, and FromId overrides only the
 * id and the name.
 */
namespace ConnectionProperties
{
internal sealed class CoderInfo {
	internal string Name;
	internal int PrimaryBits;
	internal int SecondaryBits;
	internal long MethodId;
	internal byte[] Properties;

	internal CoderInfo() {
		Name = "LZMA";
		PrimaryBits = 1;
		SecondaryBits = 1;
		MethodId = 196865L;
		Properties = EmptyBytes.f;
	}

	internal bool IsSimple() {
		bool result = (PrimaryBits == 1 && SecondaryBits == 1);

		return result;
	}

	public static CoderInfo FromId(long id) {
		CoderInfo info = new CoderInfo();
		info.MethodId = id;
		info.Name = CoderNames.GetMethodName(id);
		CoderInfo result = info;

		return result;
	}
}
}
