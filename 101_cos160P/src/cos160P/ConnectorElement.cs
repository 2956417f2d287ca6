/*
 * Parses the root rsb:connector element. Each attribute is matched by exact name or by prefix and
 * stored in Metadata, or in Language for lang* names. Any other attribute fails construction, and
 * so does any parent node. Execute always throws. AddChild collects nested ScriptElement tags into
 * Children and, when the connector has a language, overwrites each script's own Language with it.
 */
using System;

namespace cos160P {
internal sealed class ConnectorElement : ScriptElement, IExecutable, IScriptElement
{
	private XmlNode connectorElement;

	/// <summary>
	/// Connector description attributes
	/// </summary>
	public AttributeMap Metadata = new AttributeMap();

	/// <summary>
	/// Reads the attributes of the rsb:connector element
	/// </summary>
	public ConnectorElement( XmlNode node)
	{
		this.connectorElement = node;
		NodeEnumerator attributes;
		XmlAttribute attribute;
		String name;
		String value;
		// Only a root node is accepted. Any parent at all is an error, even another connector.
		if (this.connectorElement.GetParent() != null)
		{
			throw new MelmeTroScriptException("rsb:connector", "rsb:connector should be the root CXMLElement.", this.connectorElement);
		} 

		attributes = this.connectorElement.Namespaces.OK();
		while (attributes.OC())
		{
			attribute = (XmlAttribute)attributes.Or();
			name = attribute.GetLocalName();
			value = attribute.GetValue();
			if (TextUtil.e(name, "version"))
			{
				this.Metadata.N("version", value);
			}
			else if (name.StartsWith("lang"))
			{
				this.Language = value;
			}
			else if (name.Equals("company"))
			{
				this.Metadata.N("company", value);
			}
			else if (name.StartsWith("copy"))
			{
				this.Metadata.N("copyright", value);
			}
			else if (name.StartsWith("trade"))
			{
				this.Metadata.N("trademark", value);
			}
			else if (name.Equals("title"))
			{
				this.Metadata.N("title", value);
			}
			else if (name.StartsWith("key"))
			{
				this.Metadata.N("keywords", value);
			}
			else if (name.StartsWith("desc"))
			{
				this.Metadata.N("description", value);
			}
			else if (name.Equals("url"))
			{
				this.Metadata.N("url", value);
			}
			else
			{
				// Any unmatched attribute name aborts construction, so a new metadata key needs
				// its own branch above.
				throw new MelmeTroScriptException("rsb:connector", "Unknown attribute \"" + name + "\".", this.connectorElement);
			} 
		}
	}

	/// <summary>
	/// A connector cannot be executed by itself
	/// </summary>
	public override void Execute( ExecutionContext context )
	{
		MelmeTroException error = new MelmeTroException("rsb:script_connector", "MelmeTro connectors cannot be executed by themselves, execute the operation inside.");
		throw error;
	}

	/// <summary>
	/// Registers the operations of the connector
	/// </summary>
	/// <param name="child">Child element</param>
	public override void AddChild( XmlNode child )
	{
		// Child tags that are not scripts are ignored rather than rejected.
		if (child.Tag is ScriptElement)
		{
			ScriptElement script = (ScriptElement)(child.Tag);
			this.Children.e(script);
			// Without a connector-level language, each script keeps the language its own
			// attributes set.
			if (this.Language != null)
			{
				script.Language = this.Language;
			} 
		} 
	}
}
}
