/*
 * Mutable node of the schema tree that SchemaFileReader builds and SchemaBuilder reads. It holds
 * three names (node, ref and type), occurrence limits, size and depth, a repeat count, a code list
 * name and a child list created on first use. GetEffectiveName and GetElementName pick among the
 * names in different orders for loop, segment and element naming.
 */
namespace QueryRewriting
{
	internal sealed class SchemaNode2 : KeyBase
	{
		private string nodeName;
		private string refName;
		private string typeName;
		private string valueText;
		/// <summary>
		/// children stays null until the first AddChild, so GetChildren can return null for a leaf.
		/// </summary>
		private ObjectList children;
		private string codeListName;
		private int minOccurs = 1;
		/// <summary>
		/// maxOccurs is -1 when the schema says "unbounded".
		/// </summary>
		private int maxOccurs = 1;
		private int count = 0;
		private int depth = 1;
		private int repeatCount = 1;

		public string GetNodeName()
		{
			string result = this.nodeName;
			return result;
		}

		public void SetNodeName(string value)
		{
			this.nodeName = value;
		}

		public string GetRefName()
		{
			string result = this.refName;
			return result;
		}

		public void SetRefName(string value)
		{
			this.refName = value;
		}

		public string GetTypeName()
		{
			string result = this.typeName;
			return result;
		}

		public void SetTypeName(string value)
		{
			this.typeName = value;
		}

		public int GetMinOccurs()
		{
			int result = this.minOccurs;
			return result;
		}

		public void SetMinOccurs(int value)
		{
			this.minOccurs = value;
		}

		public int GetMaxOccurs()
		{
			int result = this.maxOccurs;
			return result;
		}

		public void SetMaxOccurs(int value)
		{
			this.maxOccurs = value;
		}

		public int GetCount()
		{
			int result = this.count;
			return result;
		}

		public void SetCount(int value)
		{
			this.count = value;
		}

		public int GetDepth()
		{
			int result = this.depth;
			return result;
		}

		public void SetDepth(int value)
		{
			this.depth = value;
		}

		public string GetValueText()
		{
			string result = this.valueText;
			return result;
		}

		public void SetValueText(string value)
		{
			this.valueText = value;
		}

		public int GetRepeatCount()
		{
			int result = this.repeatCount;
			return result;
		}

		public void SetRepeatCount(int value)
		{
			this.repeatCount = value;
		}

		public ObjectList GetChildren()
		{
			ObjectList result = this.children;
			return result;
		}

		public string GetCodeListName()
		{
			string result = this.codeListName;
			return result;
		}

		public void SetCodeListName(string value)
		{
			this.codeListName = value;
		}

		public void AddChild(SchemaNode2 child)
		{
			if (this.children == null)
			{
				this.children = new ObjectList();
			}
			this.children.Add((object) child);
		}

		public bool HasChildren()
		{
			bool result = this.children != null && this.children.Count > 0;
			return result;
		}

		/// <summary>
		/// Follows first children down to a leaf. For example, a loop whose first child is an LS
		/// segment named "LS" returns "LS". A leaf prefers its node name and falls back to its ref
		/// name.
		/// </summary>
		public string GetEffectiveName()
		{
			string result;
			if (this.HasChildren())
			{
				result = ((SchemaNode2) this.children[0]).GetEffectiveName();
			}
			else if (this.GetNodeName() != null)
			{
				result = this.GetNodeName();
			}
			else
			{
				result = this.GetRefName();
			}
			return result;
		}

		/// <summary>
		/// Priority is type name, then ref name, then node name, checked only for null.
		/// </summary>
		public string GetElementName()
		{
			string result;
			if (this.GetTypeName() != null)
			{
				result = this.GetTypeName();
			}
			else if (this.GetRefName() != null)
			{
				result = this.GetRefName();
			}
			else
			{
				result = this.GetNodeName();
			}
			return result;
		}

		public override string ToString()
		{
			string result;
			// Unlike GetEffectiveName, this prefers the ref name over the node name and skips
			// empty strings as well as nulls.
			if (!StringHelper2.IsNullOrEmpty(this.GetRefName()))
			{
				result = this.GetRefName();
			}
			else if (!StringHelper2.IsNullOrEmpty(this.GetNodeName()))
			{
				result = this.GetNodeName();
			}
			else
			{
				result = base.ToString();
			}
			return result;
		}
	}
}
