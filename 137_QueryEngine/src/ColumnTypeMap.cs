/*
 * Keeps two views of each column: the source type code it was first added with, and a detector
 * that infers a type from the sample values it is given. AddColumn feeds values in, GetColumnType
 * reads the inferred type back with fallbacks, and SetColumnType overrides both views.
 */
namespace QueryEngine
{
	internal class ColumnTypeMap
	{
		public ColumnTypeMap(DataConnection connection)
		{
			this.sourceTypes = new ConnectionContext3();
			string ignoredTypes = connection.GetOptionString("ignoretypes");
			ParseOptions options = new ParseOptions();
			options.DisableTypesNamed(ignoredTypes);
			// The match on None ignores case. It runs after the ignored types have been switched
			// off, so None disables every kind of detection.
			if (StringUtil.EqualsIgnoreCase(connection.GetOptionString("TypeDetectionScheme"), "None"))
			{
				options.DisableAll();
			}
			this.detector = new TypeDetector(options);
		}

		public ItemList<string> GetDetectedColumns()
		{
			return this.detector.GetColumnNames();
		}

		public void AddColumn(string name, string value, int typeCode)
		{
			// Only the first value seen for a name records its type code and adds the column to
			// the detector. Later values for the same name only feed the detector.
			if (!this.sourceTypes.ContainsKey(name))
			{
				this.sourceTypes.Put(name, typeCode);
				this.detector.GetColumnNames().Add(name);
			}
			this.detector.AddValue(name, value);
		}

		public string GetColumnType(string name)
		{
			string type = this.detector.GetDetectedType(name);
			if (type.Equals("unknown"))
			{
				type = "string";
			}
			// A source code of 2 keeps only a date, time or datetime detection. Any other detected
			// type becomes string.
			if ((int)this.sourceTypes.Get(name) == 2 && !"date".Equals(type) && !"time".Equals(type) && !"datetime".Equals(type))
			{
				type = "string";
				this.detector.AddValue(name, type);
			}
			return type;
		}

		public void SetColumnType(string name, string type, int typeCode)
		{
			this.detector.SetType(name, type);
			this.sourceTypes.Put(name, typeCode);
		}

		public string GetColumnTypeName(string name)
		{
			return DynamoTypeMapper.GetDynamoTypeName((int)this.sourceTypes.Get(name));
		}

		private readonly TypeDetector detector;

		private readonly ConnectionContext3 sourceTypes;
	}
}
