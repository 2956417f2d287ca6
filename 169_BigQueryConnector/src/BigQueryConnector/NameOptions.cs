/*
 * Immutable holder for a name's text, its kind and the flags IsQuoted and IsRequired, all fixed by
 * the constructor, with no behaviour of its own.
 */
using System.CodeDom.Compiler;
using System.Configuration.Provider;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using BigQueryConnector;
using ZU;
using mj;
using rp;
using rq;
using z;

namespace BigQueryConnector
{
	internal sealed class NameOptions
	{
		public readonly string Text;

		public readonly string Kind;

		public readonly bool IsQuoted;

		public readonly bool IsRequired;
		public NameOptions(string text, string kind, bool isQuoted, bool isRequired)
		{
			this.Text = text;
			this.Kind = kind;
			this.IsQuoted = isQuoted;
			this.IsRequired = isRequired;
		}
	}
}
