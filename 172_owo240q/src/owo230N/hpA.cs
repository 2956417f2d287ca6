/*
 * Overrides aU so that every column yields a null string.
 */
namespace owo230N {
internal class hpA : gwe {
	public override string aU(gZS column) {
		string result = null;
		
		return result;
	}
}
}
