/*
 * Represents one attribute as local name, namespace URI, prefix and value, read by
 * NavigatorNode.HasAttribute when testing "@name=value" predicates. Equality works against a
 * string by qualified name, or against another attribute by namespace URI and local name.
 */
using System;

namespace QueryEngine
{
	internal sealed class QualifiedAttribute : CloneableBase
	{
		public QualifiedAttribute(string sName, string sNamespaceURI, string sPrefix, string sValue)
		{
			this.LocalName = sName;
			this.NamespaceUri = sNamespaceURI;
			this.Prefix = sPrefix;
			this.Value = sValue;
		}

		public QualifiedAttribute()
		{
			this.LocalName = "";
			this.NamespaceUri = "";
			this.Prefix = "";
			this.Value = "";
		}

		public string GetLocalName()
		{
			return this.LocalName;
		}

		public string GetPrefix()
		{
			return this.Prefix;
		}

		public string GetValue()
		{
			return this.Value;
		}

		/// <summary>
		/// A colon after the first character means a prefixed name, so "p:id" matches only prefix p
		/// with local name id; otherwise just the local name is compared.
		/// </summary>
		public bool MatchesQualifiedName(string sName)
		{
			bool b;
			if (sName.IndexOf(':') > 0)
			{
				string value = this.Prefix + ":" + this.LocalName;
				b = sName.Equals(value);
			}
			else
			{
				b = sName.Equals(this.LocalName);
			}
			return b;
		}

		public override bool Equals(object t)
		{
			bool result;
			if (t is string)
			{
				result = this.MatchesQualifiedName((string)t);
			}
			else if (t is QualifiedAttribute)
			{
				// Prefix and value play no part, so two attributes with the same URI and local
				// name are equal whatever their values.
				QualifiedAttribute xmlAttr = (QualifiedAttribute)t;
				result = (this.NamespaceUri.Equals(xmlAttr.NamespaceUri) && this.LocalName.Equals(xmlAttr.LocalName));
			}
			else
			{
				result = base.Equals(t);
			}
			return result;
		}

		public override int GetHashCode()
		{
			return (this.NamespaceUri == null ? 0 : this.NamespaceUri.GetHashCode()) * 31 + (this.LocalName == null ? 0 : this.LocalName.GetHashCode());
		}

		public override string ToString()
		{
			TextBuilder cstring = new TextBuilder();
			if (this.Prefix.Length > 0)
			{
				cstring.Ys(this.Prefix + ":");
			}
			// A value containing a double quote is wrapped in single quotes instead: value a"b
			// prints as name='a"b'.
			char c = (this.Value.IndexOf('"') < 0) ? '"' : '\'';
			cstring.Ys(this.LocalName + "=" + c.ToString() + this.Value + c);
			return cstring.ToString();
		}

		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		internal string LocalName;

		internal string NamespaceUri;

		internal string Prefix;

		internal string Value;
	}
}
