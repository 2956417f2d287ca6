/*
 * Tree node for a parsed XML element. It holds a name, a text value, attributes as parallel name
 * and value lists, and a parent link. Its children come with a matching list of same-name
 * occurrence numbers that flattening uses to tell repeated siblings apart.
 */
using System;

namespace Aggregates
{
	internal class ResultNode
	{
		internal DigestCollection
			FieldNames;
		internal DigestCollection FieldValues;
		internal ResultNode Parent = null;
		internal DigestCollection
			Children = null;
		internal DigestCollection
			ChildCounts = null;
		internal String
			Name = "";
		internal string
			Value = "";
		public ResultNode(string name)
		{
			Children = new DigestCollection();
			this.ChildCounts = new DigestCollection();
			Name = name;
			FieldNames = new DigestCollection();
			this.FieldValues = new DigestCollection();
		}

		internal void SetValue(string value)
		{
			Value = value;
		}

		/// <summary>
		/// Records how many earlier children share the new child's name, so adding Line, Line, Tax
		/// stores 0, 1, 0; the scan is linear in the child count.
		/// </summary>
		internal void AddChild(ResultNode
			child)
		{
			int
				sameNameCount = 0;
			int
				index = 0;
			while (index < Children.Size())
			{
				ResultNode
					existing = (ResultNode)Children.Get(index);
				if (existing.Name.Equals(child.Name))
				{
					sameNameCount++;
				}
				index++;
			}
			Children.Add(child);
			this.ChildCounts.Add(sameNameCount);
		}

		internal ResultNode GetChild(int
			index)
		{
			return (ResultNode)Children.Get(index);
		}

		internal DigestCollection GetChildren()
		{
			return Children;
		}

		internal void SetParent(ResultNode
			parent)
		{
			Parent = parent;
		}

		internal ResultNode GetParent()
		{
			return Parent;
		}

		internal void AddField(string name, string
			value)
		{
			FieldNames.Add(name);
			this.FieldValues.Add(value);
		}

		internal DigestCollection GetFieldNames()
		{
			return FieldNames;
		}

		internal DigestCollection GetFieldValues()
		{
			return this.FieldValues;
		}

		internal int GetChildCount(int
			index)
		{
			// The occurrence number is read back by parsing the stored value's text.
			int
				count = int.Parse(this.ChildCounts.Get(index).ToString());
			return count;
		}
	}
}
