/*
 * Returns one of two caller-chosen strings depending on three Uni checks of the attribute value.
 */
namespace dorvaTor 
{
internal class USM : Unr, Al {
	public string YB() {
		string instruction = "<rsb:info title='[rss:attr | " 
			+ "direxists" + 
			"([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
		return instruction;
	}

	public override string Ge(string value, string[] args) {
		// Unlike the comparison formatters, the optional results start at args[0] here, because
		// the tested path is the value itself.
		string sTrue = (args != null && args.Length > 0 ? args[0] : "true");
		string sFalse = (args != null && args.Length > 1 ? args[1] : "false");

		// The three checks run in order and short-circuit. If any one fails, sFalse is returned,
		// so sTrue needs all three to pass.
		if (Uni.MB(value) || !Uni.MJ(value) || !Uni.Ml(value)) {
			return sFalse;
		} else {
			return sTrue;
		}
	}
}
}
