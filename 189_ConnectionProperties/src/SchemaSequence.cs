/*
 * A composite schema node (kind 2) that holds ordered child SchemaNode items and a separate list
 * of EdiQualifierValue fields. Element counts, equivalence checks and XML output recurse through
 * the children, and XML output adds the fields after them. AddNamedElement names each new child
 * from the sequence's own name and the child's position.
 */
using System;

namespace ConnectionProperties
{
	sealed class SchemaSequence : SchemaNode
	{
		private NodeList children = new NodeList();


		public override int GetNodeKind()
		{
			int elementTypeId = 2;
			return elementTypeId;
		}

		/// <summary>
		/// Sums each child's own count, so nested sequences add their leaves. An empty sequence
		/// counts 0, and the sequence itself is not counted.
		/// </summary>
		public override int CountElements()
		{
			int result = 0;
			int i = 0;
			while (i < children.Count)
			{
				SchemaNode element = (SchemaNode)children[i];
				result += element.CountElements();
				i++;
			}
			return result;
		}

		public int GetChildCount()
		{
			int result = children.Count;
			return result;
		}

		/// <summary>
		/// Indexes at or past the end give null.
		/// </summary>
		public SchemaNode GetChild(int i)
		{
			SchemaNode result = i < children.Count?(SchemaNode)children[i]:null;
			return result;
		}

		public void AddChild(SchemaNode element)
		{
			children.Add(element);
		}

		public void AddElement(int minOccurs, int maxOccurs, int length, bool useOpenFormat)
		{
			AddNamedElement(minOccurs, maxOccurs, length, useOpenFormat, "");
		}

		/// <summary>
		/// The child is named from this sequence's name plus a dot and its 1-based position: a
		/// sequence "N1" with two children names the next one "N1.3". SetMinOccurs(0) runs after X,
		/// e and y, so with useOpenFormat the new child is optional.
		/// </summary>
		public void AddNamedElement(int minOccurs, int maxOccurs, int length, bool useOpenFormat, string dataType)
		{
			Element value = new Element();
			value.SetElementName(new System.Text.StringBuilder(256).Append(GetElementName()).Append('.').Append((GetChildCount() + 1)).ToString());
			value.X(minOccurs);
			value.e(maxOccurs);
			value.y(length);
			value.SetDataType(dataType);
			if (useOpenFormat)
			{
				value.SetMinOccurs(0);
			}
			this.AddChild(value);
		}


		private NodeList fields = new NodeList();


		public void AddField(EdiQualifierValue att)
		{
			fields.Add(att);
		}

		/// <summary>
		/// Keeps the passed list itself, so later changes by the caller show up here, and AddField
		/// changes the caller's list.
		/// </summary>
		public void SetFields(NodeList list)
		{
			fields = list;
		}

		/// <summary>
		/// Forwards all arguments unchanged to U on each field, in list order; children are not
		/// visited.
		/// </summary>
		public void SetFieldValues(ValidatorBase mode, int depth, System.String prefix, int indentSize, int na, int level, IEdiSink vmode)
		{
			int i = 0;
			while (i < fields.Count)
			{
				EdiQualifierValue att = (EdiQualifierValue) fields[i];
				att.U(mode, depth, prefix, indentSize, na, level, vmode);
				i++;
			}
		}

		/// <summary>
		/// Two sequences match when the other is kind 2, the base fields match and the children
		/// match pairwise in the same order, by kind and by IsEquivalentTo. The fields list is not
		/// compared, and a null children list counts as empty.
		/// </summary>
		public override bool IsEquivalentTo(SchemaNode other)
		{
			bool result;
			if (other.GetNodeKind() != 2)
			{
				result = false;
			}
			else if (!base.IsEquivalentTo(other))
			{
				result = false;
			}
			else
			{
				SchemaSequence seq = (SchemaSequence)other;
				NodeList myElements = children;
				NodeList seqElements = seq.children;
				if (myElements == null)
				{
					myElements = new NodeList();
				}
				if (seqElements == null)
				{
					seqElements = new NodeList();
				}
				if (myElements.Count != seqElements.Count)
				{
					result = false;
				}
				else
				{
					result = true;
					int i = 0;
					while (i < myElements.Count)
					{
						SchemaNode myElem = (SchemaNode) myElements[i];
						SchemaNode seqElem = (SchemaNode) seqElements[i];
						if (myElem.GetNodeKind() != seqElem.GetNodeKind() || !myElem.IsEquivalentTo(seqElem))
						{
							result = false;
							break;
						}
						i++;
					}
				}
			}
			return result;
		}
		

		/// <summary>
		/// Builds a "cde" node with name, minOccurs and maxOccurs attributes. It then passes each
		/// child's BuildXmlElement result to C, followed by each field's S() result, so children
		/// always come before fields.
		/// </summary>
		public override ElementNode BuildXmlElement()
		{
			NodeList attrs = new NodeList();
			attrs.Add(XmlNodeFactory.CreateAttribute("name", GetElementName()));
			attrs.Add(XmlNodeFactory.CreateIntAttribute("minOccurs", GetMinOccurs()));
			attrs.Add(XmlNodeFactory.CreateIntAttribute("maxOccurs", GetMaxOccurs()));
			ElementNode node = XmlNodeFactory.CreateNode("cde", attrs, "");
			int i = 0;
			while (i < GetChildCount())
			{
				SchemaNode child = GetChild(i);
				node.C(child.BuildXmlElement());
				i++;
			}
			i = 0;
			while (i < fields.Count)
			{
				EdiQualifierValue att = (EdiQualifierValue) fields[i];
				node.C(att.S());
				i++;
			}
			ElementNode result = node;
			return result;
		}

		/// <summary>
		/// This is an overload, not an override, so a call through a SchemaNode reference copies
		/// only the base fields. Here children and fields are refilled with the same object
		/// references, so the two sequences share child and field objects.
		/// </summary>
		public void CopyFrom(SchemaSequence source)
		{
			base.CopyFrom(source);
			children.Clear();
			fields.Clear();
			int i = 0;
			while (i < source.children.Count)
			{
				children.Add(source.children[i]);
				i++;
			}
			i = 0;
			while (i < source.fields.Count)
			{
				fields.Add(source.fields[i]);
				i++;
			}
		}
	}
}
