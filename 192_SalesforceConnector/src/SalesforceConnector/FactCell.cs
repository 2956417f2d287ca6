/*
 * One report grouping cell: raw value, lookup value, target column and type code.
 */
namespace SalesforceConnector {

	internal sealed class FactCell {
		public string Value;
		public string LookupValue;
		public string Name;
		public string Column;
		public int DataType;
	}
}
