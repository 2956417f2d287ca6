/*
 * Holds a defined name with its scope, prefix and value, all starting as empty strings. Two
 * instances are equal when scope and name match. A plain string is compared instead against
 * prefix:name or the bare name. GetHashCode mixes the same two fields, so equal instances hash
 * alike. ToString writes an optional prefix followed by name=value in quotes.
 */
using System;

namespace ExcelCore.Internal
{
	/// <summary>
	/// Represents a defined name and its value.
	/// </summary>
	internal class DefinedName : CloneableBase
	{
		private string name;
		private string scope;
		private string prefix;
		private string value;

		public DefinedName()
		{
			name = "";
			scope = "";
			prefix = "";
			value = "";
		}

		/// <summary>
		/// There're two types of format: prefix:name or name.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public bool MatchesReference(string s)
		{
			if (s.IndexOf(":") > 0)
				return s.Equals(prefix + ":" + name);
			return s.Equals(name);
		}

		public override bool Equals(object obj)
		{
            if (obj is string)
                return MatchesReference((string)obj);
            else if (!(obj is DefinedName))
                return base.Equals(obj);
			DefinedName other = (DefinedName)obj;
			return scope.Equals(other.scope) && name.Equals(other.name);
		}

		public override int GetHashCode()
		{
			return (scope == null ? 0 : scope.GetHashCode()) * 31 + (name == null ? 0 : name.GetHashCode());
		}

		public override string ToString()
		{
            StringJoiner builder = new StringJoiner();
			if (prefix.Length > 0)
				builder.Mg(prefix + ":");
			// A value with a double quote after its first character is wrapped in single quotes;
			// any other value gets double quotes.
			char quote = (value.IndexOf("\"") > 0) ? '\'' : '"';
			builder.Mg(name + "=" + quote + value + quote);
			return builder.ToString();
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
