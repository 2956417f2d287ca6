/*
 * Holds one namespace binding, a URI with its prefix, which NavigatorNode scans by prefix or URI
 * when resolving qualified names.
 */
using System;

namespace QueryEngine
{
	internal sealed class NamespaceDeclaration : CloneableBase
	{
		public NamespaceDeclaration() : this("", "")
		{
		}

		public NamespaceDeclaration(string uri, string prefix)
		{
			this.uri = uri;
			this.prefix = prefix;
		}

		public string GetUri()
		{
			return this.uri;
		}

		public string GetPrefix()
		{
			return this.prefix;
		}

		/// <summary>
		/// Against a string, both branches come down to comparing the text with the URI; any other
		/// argument falls back to the base comparison.
		/// </summary>
		public override bool Equals(object t)
		{
			bool result;
			if (t is string)
			{
				string text = (string)t;
				if (text.IndexOf(':') > 0)
				{
					result = (this.prefix + ":" + text).Equals(this.prefix + ":" + this.uri);
				}
				else
				{
					result = text.Equals(this.uri);
				}
			}
			else
			{
				result = base.Equals(t);
			}
			return result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Prefix "a" with URI "u" gives :a="u"; for the prefix xmlns only ="u" is written.
		/// </summary>
		public override string ToString()
		{
			TextBuilder cstring = new TextBuilder();
			cstring.Ys("");
			if (!this.prefix.Equals("xmlns"))
			{
				cstring.Ys(":" + this.prefix);
			}
			cstring.Ys("=\"" + this.uri + "\"");
			return cstring.ToString();
		}

		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		private string uri;

		private string prefix;
	}
}
