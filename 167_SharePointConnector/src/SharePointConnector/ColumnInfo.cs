/*
 * Holds a lookup column's display name, internal name, navigation property and multi-value flag,
 * all fixed at construction. SharePointListQuery.LoadColumnInfo creates these from table metadata,
 * and WriteRowFields uses them to copy expanded lookup values into rows.
 */
namespace SharePointConnector
{
	internal class ColumnInfo
	{
		private readonly string displayName;
		private readonly string internalName;
		private readonly string navigationProperty;
		private readonly bool isMultiValue;
		public ColumnInfo(string displayName, string internalName, string navigationProperty,  bool isMultiValue)
		{
			this.displayName = displayName;
			this.internalName = internalName;
			this.navigationProperty = navigationProperty;
			this.isMultiValue = isMultiValue;
		}

		public string GetDisplayName()
		{
			return displayName;
		}

		public string GetInternalName()
		{
			return internalName;
		}

		public string GetNavigationProperty()
		{
			return navigationProperty;
		}

		public bool IsMultiValue()
		{
			return isMultiValue;
		}
	}
}
