using System;
namespace ODataConnector
{
	/// <summary>Reads an OData links document and hands every uri entry of it to the reader context.
	/// </summary>
	internal class AtomLinkReader : PayloadReaderBase, IXmlEventSink
	 {
		
		/// <summary>The context that receives the link entries. </summary>
		internal ReaderContext Context;
		
		/// <summary>The parser that reads the XML document and calls the corresponding methods in this object. </summary>
		internal XmlStreamParser XmlParser = new XmlStreamParser();
		
		private System.String _value ="";
		private System.String currentXPath ="";
		private System.String entityType ="";
		
		/// <summary>This is used to hold an exception that occurs while parsing XML documents.
		/// </summary>
		private System.Exception exception = null;
		private bool ignore = false;
		
		/// <summary>Create a new <code>AtomLinkReader</code> instance.
		/// </summary>
		/// <param name="_otdAdapter">The context that receives the link entries
		/// </param>
		public AtomLinkReader(ReaderContext _otdAdapter)
		{
			this.Context = _otdAdapter;
		}
		
		/// <summary>Submit an XML document to the processor.
		/// </summary>
		/// <param name="xml">The XML document
		/// </param>
		public virtual void  ReadDocument(System.String xml)
		{
			XmlParser.L(this);
			XmlParser.P(false);
			XmlParser.E(false);
			XmlParser.sr(xml);
			bool test = (this.exception == null);
			if (!test)
			{
				test = !(this.exception is PayloadException);
				if (!test)
				{
					throw (PayloadException) this.exception;
				}
				throw new PayloadException("xml", DelimitedListParser.dq(this.exception));
			}
		}
		
		/// <summary>Receives a chunk of character data.
		/// </summary>
		/// <param name="data">data
		/// </param>
		public virtual void  AppendChunk(byte[] data)
		{
			try
			{
				bool test = !(this.exception == null);
				if (!test)
				{
					test = !ignore;
					if (!test)
					{
						this.entityType += DelimitedListParser.yu(DelimitedListParser.qA(data, base.c));
					}
					else
					{
						test = this._value == null;
						if (!test)
						{
							this._value += DelimitedListParser.yu(DelimitedListParser.qA(data, base.c));
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				this._value = "";
				this.exception = ex;
			}
		}
		
		public virtual void  OnComment(System.String cmtText)
		{
		}
		
		public virtual void  OnEntityRef(System.String name)
		{
		}
		
		public virtual void  OnCharRef(int code, System.String text)
		{
		}
		
		public virtual void  OnAttributeList(System.String name, System.String[] args)
		{
		}
		
		public virtual void  OnWhitespace(System.String text)
		{
		}
		
		public virtual void  OnEvdefen(System.String text)
		{
		}
		
		public virtual void  OnText(System.String text)
		{
		}
		
		public virtual void  OnNamespaceDeclared(System.String prefix, System.String uri)
		{
		}
		
		public virtual void  OnAttributeDeclared(System.String name, System.String value)
		{
		}
		
		/// <summary>Called at the start of an element.
		/// </summary>
		/// <param name="ns">the namespace
		/// </param>
		/// <param name="prefix">The prefix in the prefix:localname of an element
		/// </param>
		/// <param name="localName">The name of the XML element
		/// </param>
		/// <param name="isEmpty">indicates if the element has no terminating tag
		/// </param>
		public virtual void  StartElement(System.String ns, System.String prefix, System.String localName, bool isEmpty)
		{
			this.currentXPath = this.currentXPath + "/" + getNameWOPrefix(localName);
			_value = "";
		}
		
		/// <summary>Called at the end of an element.
		/// </summary>
		/// <param name="ns">the namespace
		/// </param>
		/// <param name="prefix">The prefix in the prefix:localname of an element
		/// </param>
		/// <param name="localName">The name of the XML element
		/// </param>
		/// <param name="isEmpty">indicates if the element has no terminating tag
		/// </param>
		public virtual void  EndElement(System.String ns, System.String prefix, System.String localName, bool isEmpty)
		{
			this.currentXPath = StringHelper.n(this.currentXPath, 0, this.currentXPath.LastIndexOf('/')); //remove the localname
			if (this.currentXPath.Equals("/links") && localName.Equals("uri"))
			{
				saveMetadataURIEntry("links", localName, _value);
				operationComplete();
			}
		}
		
		private void  saveMetadataURIEntry(System.String ns, System.String localName, System.String _value)
		{
			try
			{
				bool test = !(this.exception == null);
				if (!test)
				{
					localName = getNameWOPrefix(localName);
					localName = DelimitedListParser.ys(localName);
					test = !DelimitedListParser.yA(ns);
					if (!test)
					{
						Context.uT(localName + "#", _value);
					}
					else
					{
						Context.uT(ns + ":" + localName + "#", _value);
					}
				}
			}
			catch (System.Exception ex)
			{
				this.exception = ex;
			}
		}
		
		private void  operationComplete()
		{
			try
			{
				bool test = !(this.exception == null);
				if (!test)
				{
					Context.Ve();
				}
			}
			catch (System.Exception ex)
			{
				this.exception = ex;
			}
		}
		
		private System.String getNameWOPrefix(System.String origName)
		{
			System.String nameWOPrefix;
			bool test = origName.IndexOf(':') == - 1;
			if (!test)
			{
				nameWOPrefix = StringHelper.k(origName, origName.IndexOf(':') + 1);
			}
			else
			{
				nameWOPrefix = origName;
			}
			return nameWOPrefix;
		}
	}
}
