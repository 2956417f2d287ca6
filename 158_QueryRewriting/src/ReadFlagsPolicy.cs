namespace QueryRewriting {
	/// <summary>
	/// Resolves the read flags used for paging.
	/// </summary>
	internal class ReadFlagsPolicy {

		/// <summary>
		/// No flags.
		/// </summary>
		public static int None = 0;

		/// <summary>
		/// Pages are read in order.
		/// </summary>
		public static int Ordered = 1;

		/// <summary>
		/// Pages are read backward.
		/// </summary>
		public static int Backward = 2;

		/// <summary>
		/// Pages are prefetched.
		/// </summary>
		public static int Prefetch = 4;

		/// <summary>
		/// Final flag.
		/// </summary>
		public static int Final = 8;

		/// <summary>
		/// Shared instances; ResolveFlags resets currentFlags to baseFlags, so per-call changes
		/// never persist between statements.
		/// </summary>
		public static ReadFlagsPolicy OrderedInstance = new ReadFlagsPolicy(Ordered);

		public static ReadFlagsPolicy NoneInstance = new ReadFlagsPolicy(None);

		public static ReadFlagsPolicy BackwardInstance = new ReadFlagsPolicy(Backward);

		public static ReadFlagsPolicy FinalInstance = new ReadFlagsPolicy(Final);

		/// <summary>
		/// The configured flags.
		/// </summary>
		private int baseFlags;

		/// <summary>
		/// The flags in use.
		/// </summary>
		private int currentFlags;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="flags">the flags for this policy.</param>
		public ReadFlagsPolicy(int flags) {
			currentFlags = baseFlags = flags;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected internal ReadFlagsPolicy() : this(None) {
		}

		/// <summary>
		/// Resolves the flags for a statement.
		/// </summary>
		/// <param name="reader">the configuration.</param>
		/// <param name="sqlContext">the execution context.</param>
		/// <returns>the resolved flags.</returns>
		public virtual int ResolveFlags(ConfigReader reader, ISqlContext sqlContext) {
			IOptions statement = sqlContext.GetStatement();
			OperationType operation = statement.GetQuery().GetOperationType();

			int flags = currentFlags;
			// Ordered stays only for multi-threaded, non-sequential Select or Union statements;
			// otherwise it is cleared to None.
			if(currentFlags == Ordered) {
				if(!(sqlContext.GetStatementConfig().GetMaxThreads() > 1 && (!DataTypeConverter.IsSequential(reader) && (operation == OperationType.Select || operation == OperationType.Union)))) {
					flags = flags &= None;
				}
			}
			if(reader is DataConnection && ((DataConnection)reader).GetBoolPropertyDefault(ConnectionFlag.PrefetchPages)) {
				SourceItem source = statement.GetQuery().GetSource();
				// Prefetch is added only when the PrefetchPages property is set and the source has
				// a count of zero or less.
				if(source != null && source.GetCount() <= 0) {
					flags = flags |= Prefetch;
				}
			}
			currentFlags = baseFlags;
			return flags;
		}

		/// <summary>
		/// Creates the rule set.
		/// </summary>
		/// <param name="reader">the connection.</param>
		/// <param name="sqlContext">the executor.</param>
		/// <returns>the rule set, null by default.</returns>
		protected internal virtual IRuleSet CreateRuleSet(ConfigReader reader, ISqlContext sqlContext) {
			return null;
		}
	}
}
