namespace SharePointConnector
{
	/// <summary>
	/// Immutable description of one lookup column: the display name the value is written to, the
	/// internal name it is read from, and the navigation link it comes from.
	/// </summary>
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
			string result = displayName;
			return result;
		}

		public string GetInternalName()
		{
			string result = internalName;
			return result;
		}

		public string GetNavigationProperty()
		{
			string result = navigationProperty;
			return result;
		}

		public bool IsMultiValue()
		{
			bool result = isMultiValue;
			return result;
		}
	}
}
