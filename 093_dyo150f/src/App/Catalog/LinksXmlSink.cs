/*
 * Collects the text of each uri element whose parent is a top-level links element and passes it to
 * the feed builder, calling builder.fw() after each one. The XmlPullParser delivers element events
 * and text chunks to this sink. EnterElement extends a slash-joined path and resets the text, and
 * AppendChunk adds chunk text. LeaveElement pops the path and, on a matching uri, calls builder.pX
 * and then builder.fw(). A failure inside a callback is stored in error rather than thrown, later
 * callbacks then do nothing, and Complete rethrows the stored error once parsing returns.
 */
using System;

namespace App.Catalog
{
	internal class LinksXmlSink : ValueFormatterBase, IXmlEventSink
	{
		internal IFeedBuilder builder;

		internal XmlPullParser parser = new XmlPullParser();

		private string currentText = "";

		private string path = "";

		private string bufferedText = "";

		private Exception error = null;

		private bool buffering = false;

		public LinksXmlSink(IFeedBuilder builder)
		{
			this.builder = builder;
		}

		public void Complete(string data)
		{
			// The sink is registered before the parser is given data, so every callback raised
			// while the data is processed reaches this object.
			this.parser.W(this);
			this.parser.x(false);
			this.parser.Y(false);
			this.parser.Wa(data);
			// A ConnectorException raised in a callback is rethrown unchanged; any other exception
			// is wrapped with the code "xml".
			if (error != null)
			{
				if (error is ConnectorException)
				{
					throw ((ConnectorException)error);
				}
				throw new ConnectorException("xml", ApiHelper.@or(error));
			}
		}

		public void AppendChunk(byte[] data)
		{
			try
			{
				if (error == null)
				{
					if (this.buffering)
					{
						bufferedText += ApiHelper.dp(ApiHelper.dN(data, csk));
					}
					else if (currentText != null)
					{
						currentText += ApiHelper.dp(ApiHelper.dN(data, csk));
					}
				}
			}
			catch (Exception ex)
			{
				// The partial text is dropped, and the exception is kept for Complete to rethrow.
				currentText = "";
				error = ex;
			}
		}

		public void OnComment(string text)
		{
		}

		public void OnProcessingInstruction(string text)
		{
		}

		public void OnNumber(int value, string text)
		{
		}

		public void OnArray(string name, string[] values)
		{
		}

		public void OnDocumentStart(string text)
		{
		}

		public void OnDocumentEnd(string text)
		{
		}

		public void OnNull(string text)
		{
		}

		public void OnAttribute(string name, string value)
		{
		}

		public void OnEntity(string name, string value)
		{
		}

		public void EnterElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Entering "links" and then "uri" builds "/links/uri"; the text is reset so it holds
			// only what arrives after the latest element start.
			this.path = this.path + "/" + LocalName(qualifiedName);
			currentText = "";
		}

		public void LeaveElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			this.path = StringSlicer.P(this.path, 0, this.path.LastIndexOf('/'));
			// The qualified name is compared with its prefix intact, so a prefixed "x:uri" does
			// not match.
			if (this.path.Equals("/links") && qualifiedName.Equals("uri"))
			{
				AddValue("links", qualifiedName, currentText);
				FinishRow();
			}
		}

		private void AddValue(string prefix, string name, string value)
		{
			try
			{
				if (error == null)
				{
					name = LocalName(name);
					name = ApiHelper.ds(name);
					if (ApiHelper.dg(prefix))
					{
						this.builder.pX(name + "#", value);
					}
					else
					{
						this.builder.pX(prefix + ":" + name + "#", value);
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		private void FinishRow()
		{
			try
			{
				if (error == null)
				{
					this.builder.fw();
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		private string LocalName(string name)
		{
			string result;
			// Names without a colon pass through unchanged.
			if (name.IndexOf(':') != -1)
			{
				result = StringSlicer.L(name, name.IndexOf(':') + 1);
			}
			else
			{
				result = name;
			}
			return result;
		}
	}
}
