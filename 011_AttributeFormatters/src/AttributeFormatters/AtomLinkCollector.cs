/*
 * Reads an XML payload to pull link URIs out of it. FormatTime passes this object and the input
 * string to Reader. BeginElement and EndElement keep an element path, and ReceiveBytes collects
 * the current element's text. A uri element that closes while the path equals "/links" is written
 * to Sink, followed by Sink.Nv(). Exceptions in these steps are held in error, and FormatTime
 * throws them once Reader returns.
 */
using System;
namespace AttributeFormatters
{
	internal class AtomLinkCollector : ODataService, IXmlWriterBase
	{
		internal IExecutionContext Sink;
		internal IXmlSource Reader;
		private string currentText;
		private string currentPath;
		private string alternateText;
		private Exception error;
		private bool useAlternateText;
		public AtomLinkCollector(IExecutionContext d)
		{
			Reader = new IXmlSource();
			currentText = "";
			currentPath = "";
			alternateText = "";
			error = null;
			useAlternateText = false;
			Sink = d;
		}
		public void FormatTime(string d)
		{
			Reader.C(this);
			Reader.J(false);
			Reader.y(false);
			Reader.XL(d);
			if (error != null)
			{
				if (error is OperationException)
				{
					throw (OperationException)error;
				}
				throw new OperationException("xml", ParseHelper.kg(error));
			}
		}
		public void ReceiveBytes(byte[] d)
		{
			try
			{
				if (error == null)
				{
					if (!useAlternateText)
					{
						if (currentText != null)
						{
							currentText += ParseHelper.aT(ParseHelper.Im(d, base.charset));
						}
					}
					else
					{
						alternateText += ParseHelper.aT(ParseHelper.Im(d, base.charset));
					}
				}
			}
			catch (Exception ex)
			{
				currentText = "";
				error = ex;
			}
		}
		public void OnText(string d)
		{
		}
		public void OnWhitespace(string d)
		{
		}
		public void OnEntityReference(int d, string f)
		{
		}
		public void OnDeclaration(string d, string[] f)
		{
		}
		public void OnEvdefen(string d)
		{
		}
		public void OnDocType(string d)
		{
		}
		public void OnComment(string d)
		{
		}
		public void OnNamespace(string d, string f)
		{
		}
		public void OnProcessing(string d, string f)
		{
		}
		public void BeginElement(string d, string f, string m, bool s)
		{
			currentPath = currentPath + "/" + LocalName(m);
			// Text is reset at every start tag, so only text that follows the innermost opened
			// element reaches EndElement.
			currentText = "";
		}
		public void EndElement(string d, string f, string m, bool s)
		{
			currentPath = NameMatcher.J(currentPath, 0, currentPath.LastIndexOf('/'));
			if (currentPath.Equals("/links"))
			{
				// The raw element name is compared, so a prefixed name such as "d:uri" does not
				// match.
				if (m.Equals("uri"))
				{
					SetProperty("links", "uri", currentText);
					FlushRecord();
				}
			}
		}
		private void SetProperty(string d, string f, string m)
		{
			try
			{
				if (error == null)
				{
					string text = LocalName(f);
					text = ParseHelper.ac(text);
					// Keys have the form prefix:name#, for example "links:uri#"; the other branch
					// leaves the prefix out.
					if (ParseHelper.ak(d))
					{
						Sink.RE(text + "#", m);
					}
					else
					{
						Sink.RE(d + ":" + text + "#", m);
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}
		private void FlushRecord()
		{
			try
			{
				if (error == null)
				{
					Sink.Nv();
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}
		/// <summary>
		/// Passes the index after the first ':' to NameMatcher.l; a name without a colon is
		/// returned as it is.
		/// </summary>
		private string LocalName(string d)
		{
			if (d.IndexOf(':') != -1)
			{
				return NameMatcher.l(d, d.IndexOf(':') + 1);
			}
			return d;
		}
	}
}
