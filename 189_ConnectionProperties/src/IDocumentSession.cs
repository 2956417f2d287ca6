namespace ConnectionProperties
{
	/// <summary>
	/// Holds filters per level. GetFilters and SetFilters both take the level as their first
	/// argument.
	/// </summary>
	interface IDocumentSession
	{
		bool IsOpen();

		ElementList<FilterBuilder> GetFilters(int level);

		ElementList<IParent> GetParents();

		ElementList<IParent> GetSources();

		ElementList<IParent> GetInputs();

		ElementList<ElementList<IParent>> GetGroups();

		int GetLevel();

		IBinder GetBinder();

		ElementList<IElementNode> FindElements(string name);

		/// <summary>
		/// SetRange takes a start and an end, not a start and a length.
		/// </summary>
		void SetRange(int start, int end);

		NodeGroup GetGroup(FilterBuilder filter, int level);

		IScanResult Scan(bool first, bool second, FilterBuilder filter);

		NativeCommand Prepare(NativeCommand command, FilterBuilder filter, string[] names);

		void SetFilters(int level, ElementList<FilterBuilder> filters);

		void SetReadOnly(bool readOnly);

		void SetAttributes(KeyedMap<string, IAttributeSink> attributes, bool replace);

		void Configure(bool first, bool second, ElementList<FilterBuilder> filters, ConnectionProperties2<string, ElementList<ColumnInfo>> columnsByName, ColumnInfo[] columns, int mode);

		void SetPageSize(int size);

		int GetPageSize();

		void SetOffset(int offset);

		int GetOffset();

		void AddFilter(FilterBuilder filter);

		bool HasFilter(FilterBuilder filter);

		/// <summary>
		/// SetRows and GetRows are keyed by a NativeCommand, so the same command instance is passed
		/// to both.
		/// </summary>
		void SetRows(NativeCommand command, RowCollection rows);

		RowCollection GetRows(NativeCommand command);

		void SetAlias(FilterBuilder filter, string alias);

		bool RemoveFilter(FilterBuilder filter);

		void SetColumns(ColumnCollection<ColumnEntry> columns);

		void SetItems(ElementList<IDocumentItem> items);

		void Commit();

		int GetTypeIndex(DataType type);

		void Rollback();

		NodeDescriptor GetDescriptor(FilterBuilder filter);
	}
}
