namespace ConnectionProperties {
/// <summary>
/// Encapsulates the definition of a structure -- table name and subordinate cells.
/// </summary>
internal sealed class RecordDefinition : CertificateItemBase {
	private string name;
	/// <summary>
	/// Fields are kept in file order, which is the order they become segment elements.
	/// </summary>
	private NodeList  cells = new NodeList();

	public RecordDefinition(string name) {
		this.name = name;
	}

	public string GetName() {
		return name;
	}

	public NodeList GetFields() {
		return cells;
	}

	/// <summary>
	/// Adds the specified cell to this table.
	/// </summary>
	/// <param name="cell"> Cell to be added. </param>
	public void AddField(ElementDefinition cell) {
		cells.Add(cell);
	}
}
}
