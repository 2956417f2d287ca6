/*
 * Supplies a factory whose CreateNameProvider returns a new ReaderNameAdapter on each call, and
 * FilterEntry, which holds one criterion's column, operator and two value strings.
 */
using SapConnector;

namespace SapConnector{
	sealed class SapQueryHandlerFactory : NameProviderFactory{
		public override NameProviderBase CreateNameProvider(){
			NameProviderBase lm = new ReaderNameAdapter();

			return lm;
		}
	}

	/*
	This is used to store sap data source column info
	*/
	sealed class FilterEntry{
		public string Column = "";
		public string Operator = "";
		public string Value = "";
		public string OtherValue = "";

		public FilterEntry(){
		}

		public FilterEntry(string fieldname, string jco_compare_operator, string lowvalue, string lowvaluealias){
			Column = fieldname;
			this.Operator = jco_compare_operator;
			Value = lowvalue;
			this.OtherValue = lowvaluealias;
		}
	}
}
