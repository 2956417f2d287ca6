/*
 * Holds one node of the segment structure tree read from a grammar: a tag, minimum and maximum
 * occurrence counts and nested child nodes.
 */
using System;

namespace ConnectionProperties {
/// <summary>
/// Encapsulates the definition of a block of related record formats.
/// </summary>
internal sealed class SegmentNode : CertificateItemBase {

	private string w1Name;


	public string GetTag() {
		return w1Name;
	}

	public void SetTag(string w1Name) {
		this.w1Name = w1Name;
	}


	private Int32 minOccurs;


	public int GetMinOccurs() {
		return minOccurs;
	}

	public void SetMinOccurs(Int32 minOccurs) {
		this.minOccurs = minOccurs;
	}


	private Int32 maxOccurs;


	public int GetMaxOccurs() {
		return maxOccurs;
	}

	public void SetMaxOccurs(Int32 maxOccurs) {
		this.maxOccurs = maxOccurs;
	}
 

	/// <summary>
	/// Created on the first AddChild, so GetChildren returns null for a node without children;
	/// HasChildren covers both null and empty.
	/// </summary>
	private NodeList  levels;

	public NodeList GetChildren() {
		return levels;
	}

	public void AddChild(SegmentNode level) {
		if (levels == null) {
			levels = new NodeList();
		}
		levels.Add(level);
	}

	public bool HasChildren() {
		return (levels != null) && (levels.Count > 0);
	}
}
}
