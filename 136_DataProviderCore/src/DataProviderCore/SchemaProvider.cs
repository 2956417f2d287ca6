/*
 * Reads schema names and definitions through an optional ISchemaDefinition. With no definition
 * present, listing gives an empty list and lookup gives null, so callers must handle both.
 */
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Transactions;
#pragma warning disable 0618, 0628

using System.Data.CData.ExcelServices;
using ZenraRa;

namespace DataProviderCore
{
    internal class SchemaProvider : SchemaProviderBase
    {
        private ISchemaDefinition schemaDefinition;

        public ItemList<string> ListSchemaNames()
        {
            return (this.schemaDefinition == null) ? new ItemList<string>() : (ItemList<string>)schemaDefinition.ListSchemas();
        }

        public string GetSchemaDefinition(string schemaName)
        {
            return (this.schemaDefinition == null) ? null : schemaDefinition.GetSchema(schemaName);
        }

    }
}
