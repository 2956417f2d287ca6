using System;

namespace ConnectionProperties {
/// <summary>
/// Definition of a field in a record definition. A field that holds child fields is a
/// composite.
/// </summary>
internal sealed class ElementDefinition : CertificateItemBase {
	private string name;

	private string dataType;

	public string GetName() {
		return name;
	}

	public void SetName(string value) {
		this.name = value;
	}

	public char GetUsage() {
		return usage;
	}

	public void SetUsage(char value) {
		usage = value;
	}

	public int GetMinLength() {
		return minLength;
	}

	public void SetMinLength(Int32 value) {
		minLength = value;
	}

	public int GetMaxLength() {
		return maxLength;
	}

	public void SetMaxLength(Int32 value) {
		this.maxLength = value;
	}

	public string GetDataType() {
		return dataType;
	}

	public void SetDataType(string dataType) {
		this.dataType = dataType;
	}

	/// <summary>
	/// Is this data element a composite (holder for a set of elements)?
	/// </summary>
	/// <returns> True if the object is a composite; false otherwise </returns>
	public bool HasChildren() {
		// A field counts as a composite only when it has at least one child, not merely a list.
		return (children != null) && (children.Count > 0);
	}


	/// <summary>
	/// For composites, returns the collection of data elements within the composite.
	/// </summary>
	/// <returns> The collection of data elements within a composite. </returns>
	public NodeList GetChildren() {
		return children;
	}


	/// <summary>
	/// For composites, adds a data element to the collection of data elements.
	/// </summary>
	/// <param name="child">
	/// A element representation to be added to a composite element.
	/// </param>
	public void AddChild(ElementDefinition child) {
		if (children == null) {
			children = new NodeList();
		}
		children.Add(child);
		// Adding a child clears the data type, because a composite holds no value of its own.
		dataType = "";
	}


	/// <summary>
	/// A usage of 0 means none was read; only 'M' later maps to mandatory.
	/// </summary>
	private char usage = (char) 0;


	/// <summary>
	/// Both lengths default to 1 when the definition gives only a max length or nothing.
	/// </summary>
	private Int32 minLength = 1;


	private Int32 maxLength = 1;


	private NodeList children = null;
}
}
