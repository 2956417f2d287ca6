namespace App.Interop
{
	// Parent table information for generating tables in the company-based model.
	class ParentTableInfo
	{
		public string EntityName;

		public string ParentFieldName;

		public string ParentSetName;

		public string SelectColumns;

		public string InsertColumns;

		public string UpdateColumns;

		public string DeleteColumns;
	}
}
