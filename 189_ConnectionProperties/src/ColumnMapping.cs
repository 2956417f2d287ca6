namespace ConnectionProperties {
	internal sealed class ColumnMapping {
		public ColumnInfo Source;
		public ColumnInfo Target;
		public int Flags;

		public ColumnMapping(ColumnInfo source, ColumnInfo target, int flags) {
			Source = source;
			Target = target;
			Flags = flags;
		}

		public bool HasFlag(int flag) {
			return (Flags & flag) > 0;
		}
	}
}
