internal sealed class TableEntry : tbl {
	public TableEntry(int index, string name) : base(index, name) {
	}
}
