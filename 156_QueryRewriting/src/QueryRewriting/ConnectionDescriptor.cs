/*
 * Holds the descriptive fields of one connection entry and gives entries an ascending sort order:
 * lower Priority first, then lower Order, then Name.
 */
using System;

namespace QueryRewriting
{
	internal class ConnectionDescriptor : IComparable<ConnectionDescriptor>
	{
		public string Name;

		public string Source;

		public string Category;

		public string Kind;

		public string Owner;

		public string Address;

		public string Description;

		public string Reference;

		public string Location;

		public string Label;

		public bool IsEnabled;

		public int Priority;

		public int Order;

		public ConnectionDescriptor(string name, string source, string category, string kind, string owner, string address, string description, string location, string label, string reference, bool isEnabled, int priority, int order)
		{
			this.Name = name;
			this.Source = source;
			this.Category = category;
			this.Kind = kind;
			this.Owner = owner;
			this.Address = address;
			this.Description = description;
			this.IsEnabled = isEnabled;
			this.Priority = priority;
			this.Order = order;
			this.Location = location;
			this.Label = label;
			this.Reference = reference;
		}

		/// <summary>
		/// Each tie moves to the next key. For example, priorities 2 and 5 give -3, so this entry
		/// sorts first. If both Priority and Order are equal, the result is the string comparison
		/// of the two Names.
		/// </summary>
		public int CompareTo(ConnectionDescriptor e)
		{
			int num2;
			int num = this.Priority - e.Priority;
			bool flag = num == 0;
			if (flag)
			{
				num = this.Order - e.Order;
				flag = (num == 0);
				if (flag)
				{
					num2 = this.Name.CompareTo(e.Name);
					return num2;
				}
			}
			num2 = num;
			return num2;
		}

		/// <summary>
		/// Has the shape of a Comparison&lt;ConnectionDescriptor&gt;, so it can be passed to
		/// List.Sort or Array.Sort; it only forwards to e.CompareTo(g).
		/// </summary>
		public static int Compare(ConnectionDescriptor e, ConnectionDescriptor g)
		{
			return e.CompareTo(g);
		}
	}
}
