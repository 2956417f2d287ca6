/*
 * Routine reference that also carries an option string given at construction, which IsIgnore
 * compares with "IGNORE" ignoring case.
 */
namespace QueryRewriting {
	internal class IgnorableRoutineReference : RoutineReference {
		private readonly string ignoreOption;

		public IgnorableRoutineReference(string name, ColumnCollection<SchemaNode> arguments, ColumnSource2 source, string ignoreOption) : base(name, arguments, source) {
			this.ignoreOption = ignoreOption;
		}

		public IgnorableRoutineReference(string name, string alias, ColumnCollection<SchemaNode> arguments, bool delimited, ColumnSource2 source, string ignoreOption) : base(name, alias, arguments, delimited, source) {
			this.ignoreOption = ignoreOption;
		}

		/// <summary>
		/// GetName here is RoutineReference's hiding overload that returns the column source, so
		/// the clone keeps the same source; CopyNodeFrom then carries the metadata over.
		/// </summary>
		public override object Clone() {
			IgnorableRoutineReference copy = new IgnorableRoutineReference(((NamedReference)this).GetName(), this.GetAlias(), this.GetArguments(), this.IsDelimited(), this.GetName(), this.ignoreOption);
			copy.CopyNodeFrom(this);
			return copy;
		}

		public string GetIgnoreOption() {
			string result = this.ignoreOption;
			return result;
		}

		public bool IsIgnore() {
			bool result = StringUtil.EqualsIgnoreCase("IGNORE", this.ignoreOption);
			return result;
		}
	}
}
