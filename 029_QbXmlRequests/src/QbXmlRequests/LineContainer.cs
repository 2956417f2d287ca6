/*
 * Keeps a list of line objects and serializes them as one request field. BuildXml walks the list
 * in order. A line's ready-made valueText is copied as it stands; otherwise the line gets the
 * container's Name, Type, listElement, parentElement and currentContext before it is built with
 * the owner. ReadXml replaces the list and routes each matching node through SetValue to AddLine,
 * which stores nothing here, so only subclasses such as LineGroup2 keep lines.
 */
using System;
using QbXmlRequests;

namespace QbXmlRequests
{

	#pragma warning disable 169
	internal class LineContainer : RequestField
	{
		protected internal ObjectList Lines;
		internal string Name;
		internal string Type;
		internal string listElement;
		internal string parentElement;
		public LineContainer(object owner, string name, string type, string listElement, string parentElement, int requirement, int occurrence, int kind) : base(owner, name, name, requirement, occurrence, kind)
		{
			this.Name = name;
			this.Type = type;
			this.listElement = listElement;
			this.parentElement = parentElement;
			this.Lines = new ObjectList();
		}
		
		internal override string BuildXml()
		{
			bool flag = this.Lines == null;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				string text = "";
				checked
				{
					int i = 0;
					for (;;)
					{
						int current = i;
						// The bound is re-read from Lines.m() on every pass.
						int last = this.Lines.m() - 1;
						if (current > last)
						{
							break;
						}
						// Each entry is cast to AddModField, so any other object in Lines throws
						// here. Lines with neither valueText nor any value add nothing.
						AddModField line = (AddModField)this.Lines.A(i);
						flag = (line.valueText.Length > 0);
						if (flag)
						{
							text += line.valueText;
						}
						else
						{
							flag = line.HasAnyValue();
							if (flag)
							{
								line.SetPrefix(this.Name);
								line.SetExtraVersion(this.Type);
								line.SetValueText(this.listElement);
								line.SetParentPrefix(this.parentElement);
								line.currentContext = this.currentContext;
								text += line.BuildXmlWithSession(this.GetOwner());
							}
						}
						i++;
					}
					result = text;
				}
			}
			return result;
		}
		
		/// <summary>
		/// True whenever Lines is non-null and Lines.m() is not 0, even if every line in it is
		/// empty.
		/// </summary>
		internal override bool HasAnyValue()
		{
			bool result;
			bool flag = this.Lines == null;
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = (this.Lines.m() == 0);
				if (flag)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
		
		internal override string GetSafeXml()
		{
			string result = this.BuildXml();
			return result;
		}
		
		internal override void SetValue(string value)
		{
			this.AddLine(value);
		}
		
		public virtual void AddLine(string xml)
		{
		}
		
		public ObjectList GetAdditionalNoteCount()
		{
			ObjectList result = this.Lines;
			return result;
		}
		
		internal void ReadXml(XmlMessageParser parser)
		{
			// Previously held lines are discarded first. Only nodes whose U() equals listElement
			// or parentElement are passed on.
			this.Lines = new ObjectList();
			parser.UD("/[1]");
			ObjectList nodes = parser.N();
			checked
			{
				int i = 0;
				while (i < nodes.m())
				{
					XmlNode node = (XmlNode)nodes.k(i);
					bool flag = node.U().Equals(this.listElement) || node.U().Equals(this.parentElement);
					if (flag)
					{
						this.SetValue(parser.GetBillAddress(node));
					}
					i++;
				}
			}
		}
		
		public void SetListElement(string value)
		{
			this.listElement = value;
		}
		
		/// <summary>
		/// Name is also the prefix BuildXml gives each line.
		/// </summary>
		public void SetElementName(string value)
		{
			this.Name = value;
		}
	}
	#pragma warning restore 169
	
	
	internal sealed class LineGroup2 : LineContainer
	{
		internal LineGroup2(object owner, string name, string type, string listElement, string parentElement, int requirement, int occurrence, int kind) : base(owner, name, type, listElement, parentElement, requirement, occurrence, kind)
		{
		}
		
		public override void AddLine(string xml)
		{
			// Each text passed in becomes a new AdjustmentLine.
			this.Lines.Add(new AdjustmentLine(xml));
		}
	}
}
