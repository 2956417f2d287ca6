/*
 * Base for RNIF header segments that are built as XML text and also read from a parsed document.
 * Subclasses supply BuildHeaderXml and ValidateHeader. ParseDocument drives a read: it hands the
 * serial text to ZA and then calls ValidateHeader, which pulls fields through TryReadField,
 * WriteFieldValue and WriteFieldWithPath. The Write* tag helpers produce markup indented by two
 * spaces and ending in CRLF. WriteText records pending changes in isWritten, which a parse that
 * does not throw clears.
 */
using System;

namespace ConnectionProperties
{
	
	abstract class RnifSegmentBase : AtomXmlWriter
	{
		protected internal abstract string BuildHeaderXml();

		protected internal abstract void ValidateHeader();

		protected internal string messageId = "";
		/// <summary>
		/// Set by every WriteText call, including those from defaults and from BuildHeaderXml.
		/// Cleared only at the end of a ParseDocument that did not throw.
		/// </summary>
		protected internal bool isWritten = false;
		/// <summary>
		/// Checks the range before returning, so only 0 and 1 come back; any other stored version
		/// throws EdiException 3004.
		/// </summary>
		protected internal int GetVersion()
		{
			ValidateVersion();
			int result = version;
			return result;
		}

		private void ValidateVersion()
		{
			if (version < 0 || version >= 2)
			{
				throw new EdiException(3004, "Invalid RNIF version value.");
			}
		}

		private string headerName = "";
		private int version = 1;


		public RnifSegmentBase(object document, string headerName):base(null, document)
		{
			this.headerName = headerName;
		}

		protected internal virtual void OnReset()
		{
		}

		/// <summary>
		/// Runs under the dxr lock in this order: YYb, Hf(true), then the serial is stored as
		/// messageId and passed to ZA before ValidateHeader reads the fields. With monitor true,
		/// base.YYW runs after a successful read. If ValidateHeader throws, YYW is skipped and
		/// isWritten keeps its value.
		/// </summary>
		public void ParseDocument(System.String serial, bool monitor)
		{
			lock (dxr)
			{
				YYb();
				Hf(true);
				messageId = serial;
				ZA(serial);
				ValidateHeader();
				if (monitor)
				{
					base.YYW();
				}
				isWritten = false;
			}
		}
		
		/// <summary>
		/// When Hv(name) holds, calls HU(name) and returns true. Otherwise it returns false for an
		/// optional field, or throws EdiException 3007 naming headerName and the field for a
		/// required one.
		/// </summary>
		protected internal bool TryReadField(System.String name, bool required)
		{
			lock (dxr)
			{
				if (this.Hv(name))
				{
					this.HU(name);
					return true;
				}
				if (!required)
				{
					return false;
				}
				System.String message = headerName + " header is missing the required field \"" + name + "\".";
				throw new EdiException(3007, message);
			}
		}
		
		/// <summary>
		/// An optional field that is missing passes "" to writer.B instead of a read value.
		/// </summary>
		protected internal void WriteFieldValue(TextBuilder writer, System.String name, bool required)
		{
			writer.B(this.TryReadField(name, required) ? this.Lw() : "");
		}
		
		/// <summary>
		/// text is the field path and name is the path that must follow it. The second read is
		/// always required, so a missing one throws 3007 even when the field itself was optional.
		/// </summary>
		protected internal void WriteFieldWithPath(TextBuilder writer, System.String text, System.String name, bool required)
		{
			WriteFieldValue(writer, text, required);
			this.TryReadField(name, true);
		}
		
		protected internal void WriteText(TextBuilder writer, System.String value)
		{
			writer.B(value);
			isWritten = true;
		}
		
		protected internal void WriteYesNo(TextBuilder writer, bool value)
		{
			this.WriteText(writer, value?"Yes":"No");
		}
		
		protected internal void WriteOpenTag(TextBuilder writer, System.String name, int depth, bool writeAttrs)
		{
			this.WriteOpenTagWithAttribute(writer, name, "", depth, writeAttrs);
		}
		
		/// <summary>
		/// Indents two spaces per depth level, so depth 3 gives six spaces. Attribute text follows
		/// the name after one space only when V(attrs) is positive. last decides whether CRLF
		/// follows '&gt;'.
		/// </summary>
		protected internal void WriteOpenTagWithAttribute(TextBuilder writer, System.String name, System.String attrs, int depth, bool last)
		{
			int i = 0;
			while (i < depth)
			{
				writer.G("  ");
				i++;
			}
			writer.G("<" + name);
			if (V(attrs) > 0)
			{
				writer.G(" " + attrs);
			}
			writer.G(">" + (last?"\r\n":""));
		}
		
		/// <summary>
		/// CRLF is added only when depth is above 0, so a root element closed at depth 0 ends
		/// without a line break.
		/// </summary>
		protected internal void WriteCloseTag(TextBuilder writer, System.String name, int depth)
		{
			WriteCloseTagWithIndent(writer, name, depth, (depth > 0));
		}
		
		protected internal void WriteCloseTagWithIndent(TextBuilder writer, System.String name, int depth, bool last)
		{
			int i = 0;
			while (i < depth)
			{
				writer.G("  ");
				i++;
			}
			writer.G("</" + name + ">");
			if (last)
			{
				writer.G("\r\n");
			}
		}

		protected internal void WriteNestedElement(TextBuilder writer, System.String name, TextBuilder valuePart, int depth)
		{
			WriteTextElement(writer, name, valuePart.w(), depth);
		}

		protected internal void WriteTextElement(TextBuilder writer, System.String name, System.String value, int depth)
		{
			WriteElementWithContent(writer, name, "", value, depth);
		}
		
		/// <summary>
		/// The open tag goes out without CRLF and the close tag with depth 0, so the whole element
		/// is one indented line. At depth 2 that is "    &lt;name&gt;value&lt;/name&gt;" plus CRLF.
		/// </summary>
		protected internal void WriteElementWithContent(TextBuilder writer, System.String name, System.String attrs, System.String value, int depth)
		{
			this.WriteOpenTagWithAttribute(writer, name, attrs, depth, false);
			writer.G(value);
			WriteCloseTagWithIndent(writer, name, 0, true);
		}

		protected internal void WriteWrappedElement(TextBuilder writer, System.String name, System.String subName, TextBuilder valuePart, int depth)
		{
			WriteWrappedElementWithContent(writer, name, subName, "", valuePart, depth);
		}
		
		/// <summary>
		/// Puts subName one level deeper inside name. At depth 1 the lines are "  &lt;name&gt;", "
		/// &lt;subName&gt;value&lt;/subName&gt;" and "  &lt;/name&gt;", each ending in CRLF.
		/// </summary>
		protected internal void WriteWrappedElementWithContent(TextBuilder writer, System.String name, System.String subName, System.String attrs, TextBuilder valuePart, int depth)
		{
			this.WriteOpenTag(writer, name, depth, true);
			WriteElementWithContent(writer, subName, attrs, valuePart.w(), depth + 1);
			WriteCloseTag(writer, name, depth);
		}
	}
}
