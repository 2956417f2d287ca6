/*
 * Holds a column's fixed Name and Label and turns them into ExtendedDescriptor metadata.
 * AttachContext must run before CreateColumn, because CreateColumn reads the attached
 * MetadataOptions for every identifier it passes.
 */
namespace QueryEngine {
	internal sealed class ColumnDefinition {
		public readonly string Name;
		public readonly string Label;
		private MetadataOptions options;

		public ColumnDefinition(string name, string label) {
			Name = name;
			Label = label;
		}

		public void AttachContext(MetadataOptions context) {
			options = context;
		}

		/// <summary>
		/// When UpperCaseIdentifiers is set, all six identifier strings go through StringUtil.cI,
		/// the two fixed ones included; columnName fills two slots and Name two more.
		/// </summary>
		public ColumnMetadata CreateColumn(int ordinal, string columnName) {
			ColumnMetadata column = new ExtendedDescriptor(ordinal, options.UpperCaseIdentifiers ? StringUtil.cI("EvdeFen") : "EvdeFen", options.UpperCaseIdentifiers ? StringUtil.cI("Gmail") : "Gmail", options.UpperCaseIdentifiers ? StringUtil.cI(columnName) : columnName, options.UpperCaseIdentifiers ? StringUtil.cI(columnName) : columnName, options.UpperCaseIdentifiers ? StringUtil.cI(Name) : Name, options.UpperCaseIdentifiers ? StringUtil.cI(Name) : Name, 16, 0, 255, 0, 0, false, false, false, true, false, false, false, null, null, null);
			return column;
		}
	}
}
