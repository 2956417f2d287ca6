/*
 * Base for schema items with an element name, a default value, a data type and minOccurs/maxOccurs
 * counts, both 1 by default. Subclasses report a node kind, count elements and may build an XML
 * element. IsOptional, IsComposite, IsEquivalentTo, ResetState and CopyFrom all rest on these
 * shared fields.
 */
using System;

namespace ConnectionProperties
{
	abstract class SchemaNode : CertificateItemBase
	{
		public int GetMinOccurs()
		{
			int minOccurs = minimum;
			return minOccurs;
		}

		public void SetMinOccurs(int minOccurs)
		{
			minimum = minOccurs;
		}

		private int minimum = 1;


		public int GetMaxOccurs()
		{
			int maxOccurs = maximum;
			return maxOccurs;
		}

		public void SetMaxOccurs(int maxOccurs)
		{
			maximum = maxOccurs;
		}

		private int maximum = 1;


		public string GetElementName()
		{
			string name = elementName;
			return name;
		}

		public void SetElementName(string name)
		{
			elementName = name;
		}

		private string elementName = "";


		public string GetDefaultValue()
		{
			string value = this.defaultValue;
			return value;
		}

		public void SetDefaultValue(string value)
		{
			this.defaultValue = value;
		}

		private string defaultValue = "";
		private string dataType = "";


		public string GetDataType()
		{
			string type = dataType;
			return type;
		}

		public void SetDataType(string type)
		{
			dataType = type;
		}

		/// <summary>
		/// A minOccurs of 0 or below makes the node optional; maxOccurs plays no part.
		/// </summary>
		public bool IsOptional()
		{
			bool result = GetMinOccurs() <= 0;
			return result;
		}

		/// <summary>
		/// Compares name, default value, data type and both counts. The node kind is not checked
		/// here, and a null other throws NullReferenceException.
		/// </summary>
		public virtual bool IsEquivalentTo(SchemaNode other)
		{
			bool result = elementName.Equals(other.elementName) && this.defaultValue.Equals(other.defaultValue) && minimum == other.minimum && maximum == other.maximum && 
				dataType.Equals(other.dataType);
			return result;
		}

		public bool IsComposite()
		{
			bool result = GetNodeKind() == 2;
			return result;
		}

		public abstract int GetNodeKind();

		public abstract int CountElements();

		/// <summary>
		/// Returns null unless a subclass overrides it.
		/// </summary>
		public virtual ElementNode BuildXmlElement()
		{
			ElementNode result = null;
			return result;
		}

		public SchemaNode()
		{
			minimum = 1;
			maximum = 1;
		}

		public virtual void ResetState()
		{
			minimum = 1;
			maximum = 1;
			dataType = "";
			elementName = "";
			this.defaultValue = "";
		}

		/// <summary>
		/// Calls base.EA(source) first, then copies the five schema fields.
		/// </summary>
		public virtual void CopyFrom(SchemaNode source)
		{
			base.EA(source);
			elementName = source.elementName;
			this.defaultValue = source.defaultValue;
			dataType = source.dataType;
			minimum = source.GetMinOccurs();
			maximum = source.GetMaxOccurs();
		}
	}
}
