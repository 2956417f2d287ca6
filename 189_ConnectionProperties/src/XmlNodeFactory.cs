using System;

namespace ConnectionProperties {
/// <summary>
/// Factory methods for XML attribute and element nodes.
/// </summary>
internal sealed class XmlNodeFactory {
 
 
	/// <summary>
	/// Creates an attribute node with a text value.
	/// </summary>
	/// <param name="name"> Name of the attribute. </param>
	/// <param name="info"> Value of the attribute. </param>
	public static AttributeNode CreateAttribute(string name, string info) {
		// The two empty strings leave the attribute without a namespace or prefix.
		AttributeNode result = new AttributeNode(name, "", "", info);
		return result;
	}


	/// <summary>
	/// Creates an attribute node with an integer value.
	/// </summary>
	/// <param name="name"> Name of the attribute. </param>
	/// <param name="minLength"> Value of the attribute. </param>
	public static AttributeNode CreateIntAttribute(string name, int minLength) {
		// The integer is stored as its decimal text; for example 5 becomes "5".
		AttributeNode result = new AttributeNode(name, "", "", System.Convert.ToString(minLength));
		return result;
	}


	/// <summary>
	/// Creates an element node with the specified attributes.
	/// </summary>
	/// <param name="name"> Tag name of the element. </param>
	/// <param name="children"> Attributes of the element. </param>
	/// <param name="info"> Description of the element. </param>
	public static ElementNode CreateNode(string name, NodeList children, string info) {
		// The node has no parent. The name is given as both local and qualified name, and the
		// supplied list is passed where the attributes go.
		ElementNode result = new ElementNode((ElementNode) null, "", name, "", name, children, new NodeList(), 0, 0);
		result.setInfo(info);
		return result;
	}
}
}
