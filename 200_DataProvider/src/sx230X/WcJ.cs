using sz282X;

namespace sx230X {
internal class WcJ : ToK {
	/// <summary>
	/// Retrieves the value to be displayed when a row is inserted using the Metadata APIs.
	/// <returns> The value to display. </returns>
	/// </summary>
	public override string KO() {
		string result = "";
		return result;
	}
	
	internal string j() {
		TFx criteria = dkf.v("bucket");
		bool notEqual = criteria == null || !(criteria.r() == EJg.Equal);
		string value;
		if (!notEqual) {
			value = criteria.C();
		} else {
			value = null;
		}
		return value;
	}
	
	internal string a() {
		TFx criteria = dkf.v("object");
		bool notEqual = criteria == null || !(criteria.r() == EJg.Equal);
		string value;
		if (!notEqual) {
			value = criteria.C();
		} else {
			value = null;
		}
		return value;
	}
}
}
