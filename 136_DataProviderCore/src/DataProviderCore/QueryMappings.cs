/*
 * Holds two public ValueList fields, Elements and Attributes.
 */
using System.Data.SqlTypes;
using System.Data.OleDb;

namespace DataProviderCore {
    internal class QueryMappings
	{
		public ValueList Elements = new ValueList();
		public ValueList Attributes = new ValueList();
    }
}
