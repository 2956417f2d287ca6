/*
 * Plain classes with fields only, holding connection names, a schema tree node, and column name,
 * XPath and type data; none has methods, and ColumnMapping is the one TableColumnsOperation fills
 * while merging sampled columns.
 */
using System;
using System.Windows.Forms;

namespace App.Errors
{
    internal sealed class ConnectionInfo
    {
        public string DisplayName;
        public string SchemaName;
        public string InternalName;
    }

    internal sealed class SchemaNode
    {
        public ItemList<SchemaNode> Children = new ItemList<SchemaNode>();
        public KeyedMap<object, SchemaNode> Attributes = new KeyedMap<object, SchemaNode>();
        public int Index = -1;
        public string Value = "";
        public bool IsSelected = false;
    }

    internal sealed class ColumnDefinition
	{
		public string ColumnName = "";
		
		public string XPath = "";
		
		public string DataType = "UNKNOWN";
	}

    internal sealed class ColumnMapping
    {
        public string ColumnName = "";
        public string XPath = "";
        /// <summary>
        /// Starts at -1; TableColumnsOperation.BuildColumns sets it from ColumnTypeMapper.y and
        /// later keeps the smallest rank seen for the column.
        /// </summary>
        public int TypeRank = -1;
    }
}
