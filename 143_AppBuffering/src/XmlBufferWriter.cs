/*
 * Collects the text of elements whose path appears in paths. MarkMatchingPath adds each start
 * tag's unprefixed name to PathBuilder and, on a match, sets SkipWrite. That flag turns capture
 * on: WriteBytes and WriteAttributeText add to ValueBuilder only while it is set. EndElement files
 * the collected text under the matched path in values, one list entry per occurrence, and then
 * takes the name back off PathBuilder.
 */
using System;
using System.Collections;

namespace App.Buffering
{
	internal class XmlBufferWriter : ISink
	{
		protected internal TextBuilder PathBuilder;
		protected internal TextBuilder ValueBuilder;
		protected internal bool SkipWrite;
		protected internal TextBuilder OutputBuilder;
		private ItemList<string> paths;
		private MessageMap<string, ItemList<string>> values;
		private string encoding;
		/// <summary>
		/// The first path that matched; matching elements nested inside it do not replace it, so
		/// capture ends only at its own end tag.
		/// </summary>
		private string matchedPath;
		public XmlBufferWriter()
		{
			this.PathBuilder = new TextBuilder();
			this.ValueBuilder = new TextBuilder();
			this.SkipWrite = false;
			this.OutputBuilder = new TextBuilder();
			this.paths = new ItemList<string>();
			this.values = new MessageMap<string, ItemList<string>>();
			this.encoding = "utf-8";
		}

		public virtual void MarkMatchingPath(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			localName = this.StripPrefix(localName);
			this.PathBuilder.ui("/").ui(localName);
			string currentPath = this.PathBuilder.ToString();
			IEnumerator enumerator = this.paths.GetEnumerator();
			bool j;
			try
			{
				while (enumerator.MoveNext())
				{
					string path = (string)enumerator.Current;
					j = !StringComparer.a(path, currentPath);
					if (!j)
					{
						this.SkipWrite = true;
						if (this.matchedPath == null)
						{
							this.matchedPath = currentPath;
						}
						break;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				j = disposable == null;
				if (!j)
				{
					disposable.Dispose();
				}
			}
		}

		public virtual void EndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			localName = this.StripPrefix(localName);
			// Only the end tag of the matched element stores the value; the finally block resets
			// the capture state even if storing fails.
			bool j = !(this.SkipWrite && this.PathBuilder.ToString() == this.matchedPath);
			if (!j)
			{
				try
				{
					string currentPath = this.PathBuilder.ToString();
					j = !this.values.ContainsKey(currentPath);
					if (!j)
					{
						this.values.C(currentPath).Add(this.ValueBuilder.ToString());
					}
					else
					{
						ItemList<string> list = new ItemList<string>();
						list.Add(this.ValueBuilder.ToString());
						this.values.C(currentPath, list);
					}
				}
				finally
				{
					this.SkipWrite = false;
					this.ValueBuilder = new TextBuilder();
					this.matchedPath = null;
				}
			}
			// The length given to PathBuilder.g leaves out the stripped name and its '/', the same
			// amount MarkMatchingPath added.
			int length = this.PathBuilder.U() - (localName.Length + 1);
			this.PathBuilder.g(length);
		}

		public void WriteBytes(byte[] data)
		{
			bool d = !this.SkipWrite;
			if (!d)
			{
				try
				{
					// An XPathException during conversion puts ValueHelper.kq(ex) into
					// OutputBuilder instead of stopping the writer.
					this.ValueBuilder.ui(ValueHelper.tu(ValueHelper.Vw(data, this.encoding)));
				}
				catch (XPathException ex)
				{
					this.OutputBuilder.ui(ValueHelper.kq(ex));
				}
			}
		}

		public void WriteEntityReference(string name)
		{
		}

		public void WriteFullEndElement(string name)
		{
		}

		public void WriteCharEntity(int code, string text)
		{
		}

		public void WriteNamespaceList(string prefix, string[] namespaces)
		{
		}

		public void WriteDocumentType(string text)
		{
		}

		public void WriteRawText(string text)
		{
		}

		public void WriteEndAttributeName(string name)
		{
		}

		public void WriteAttributeText(string name, string value)
		{
			bool d = !this.SkipWrite;
			if (!d)
			{
				this.ValueBuilder.ui(value);
			}
		}

		public void WriteProcessingInstruction(string target, string data)
		{
		}

		protected internal string StripPrefix(string name)
		{
			int index = name.IndexOf(':');
			string result;
			bool e = index <= -1;
			if (!e)
			{
				result = StringComparer.N(name, index + 1);
			}
			else
			{
				result = name;
			}
			return result;
		}
	}
}
