/*
 * Maps a numeric method id to its display name through a chain of equality tests; CoderInfo.FromId
 * stores the result as Name.
 */
namespace ConnectionProperties
{
internal sealed class CoderNames {
	public static string GetMethodName(long id) {
		string name;

		if (3L == id) {
			name = "Delta";
		}
		else if (196865L == id) {
			name = "Lzma";
		}
		else if (50528515L == id) {
			name = "BCJ";
		}
		else if (50528539L == id) {
			name = "BCJ2";
		}
		else if (50528773L == id) {
			name = "PPC";
		}
		else if (50529025L == id) {
			name = "Alpha";
		}
		else if (50529281L == id) {
			name = "IA64";
		}
		else if (50529537L == id) {
			name = "ARM";
		}
		else if (50529797L == id) {
			name = "M68";
		}
		else if (50530049L == id) {
			name = "ARMT";
		}
		else if (50530309L == id) {
			name = "Sparc";
		}
		else if (197633L == id) {
			name = "PPMD";
		}
		else if (229121L == id) {
			name = "Experimental";
		}
		else if (262658L == id) {
			name = "BZip2";
		}
		else if (0L == id) {
			name = "Copy";
		}
		else if (262408L == id) {
			name = "Deflate";
		}
		else if (116459265L == id) {
			name = "AES256";
		}
		else if (33L == id) {
			name = "Lzma2";
		}
		else {
			// Any id not listed yields an empty name rather than an exception, so FromId still
			// succeeds for unknown ids.
			name = "";
		}

		return name;
	}
}
}
