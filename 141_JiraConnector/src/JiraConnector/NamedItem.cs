using System;
using System.Collections.Generic;

namespace JiraConnector
{
	/// <summary>
	/// Immutable class to store a single name with optional attributes.
	/// </summary>
	public sealed class NamedItem : MetadataItem
	{
		/// <summary>
		/// Setting the names list is optional.
		/// </summary>
		public NamedItem(string name, IList<string> names)
		{
			// The names list is kept as given, so null is allowed and is passed on to the
			// attribute helper.
			this.name = name;
			this.names = names;
		}

		/// <summary>
		/// Convert an array of Strings to an array of NamedItems.
		/// </summary>
		public static NamedItem[] FromNames(string[] values)
		{
			// A null array gives back null, not an empty array; an empty array gives an empty
			// result.
			if (values != null)
			{
				NamedItem[] items = new NamedItem[values.Length];
				for (int i = 0; i < values.Length; i++)
				{
					items[i] = new NamedItem(values[i], null);
				}
				return items;
			}

			return null;
		}

		//' Public Methods ' 
		public string GetName()
		{
			return this.name;
		}
		public string GetAlias(string key)
		{
			return AttributeHelper.K(this.names, key);
		}
		public string[] GetAliases()
		{
			return AttributeHelper.i(this.names);
		}

		//' Overrides ' 
		public override bool Equals(object other)
		{
			if (other is NamedItem)
			{
				NamedItem item = (NamedItem)other;
				return this.NamesEqual(this.GetName(), item.GetName());
			}
			return false;
		}
		private bool NamesEqual(string first, string second)
		{
			// Two null names count as equal, and a null name never equals a non-null one.
			if (first == null)
			{
				return (second == null);
			}
			return StringHelper.C(first, second);
		}
		/// <summary>
		/// The hash code comes from the name, ignoring case, so items that are equal hash alike
		/// in hashed collections.
		/// </summary>
		public override int GetHashCode()
		{
			return (this.name == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.name);
		}


		//' Fields ' 
		private readonly string name; private readonly IList<string> names;
	}
}
