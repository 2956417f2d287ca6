/*
 * Writes an AtomPub service document that lists entity sets as collections and, from V4,
 * singletons. The first WriteItem or WriteStart call resolves the base URI, then writes and
 * flushes the opening service and workspace. Each item adds one element and is flushed at once,
 * and WriteStart closes the workspace and service. An empty result therefore still yields a
 * complete document.
 */
using App.Records;
using System;

namespace App.Records
{
	internal class ServiceDocumentWriter: ResultWriter
	{
        public override void WriteStart(IRequestSettings a)
        {
			bool bIII = Started;
			if(!bIII)
			{
				LoadBaseUri(a);
			}
            
			WriteServiceClose();

			FlushBuffer(a);
		}
		
		public override void WriteItem(IRequestSettings a, DataItem i)
		{
			bool bIII = Started;
			if(!bIII)
			{
				LoadBaseUri(a);
			}
            
			// Only items with a non-empty odata:name and an odata:kind of entityset, or from V4
			// singleton, produce output; other items are skipped but still trigger a flush.
			bIII = i == null || DataHelper.IsNullOrEmpty(i.Get("odata:kind")) || DataHelper.IsNullOrEmpty(i.Get("odata:name")) || !i.Get("odata:kind").ToLower().Equals("entityset");
			if(!bIII)
			{
				WriteCollection(i.Get("odata:name"));
			}
			else
			{
				bIII = i == null || DataHelper.IsNullOrEmpty(i.Get("odata:kind")) || DataHelper.IsNullOrEmpty(i.Get("odata:name")) || !i.Get("odata:kind").ToLower().Equals("singleton") || !(ProtocolVersion >= ResultWriter.VersionV4);
				if(!bIII)
				{
					WriteElement("metadata:singleton", i.Get("odata:name"));
				}
			}
			
			FlushBuffer(a);
		}

				

		protected internal string ServiceBaseUri = "";
		
		protected internal virtual void WriteServiceOpen(string a)
		{
			this.Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
			this.Output.Append("<service xml:base=\"");
			
			// A null title falls back to Default.
			bool bIII = (a != null);
			if(!bIII)
			{
				a = "Default";
			}
			this.Output.Append(ServiceBaseUri);
			this.Output.Append("\" ");
			this.Output.Append("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
			this.Output.Append("xmlns:app=\"http://www.w3.org/2007/app\" ");
			
			// V4 documents also declare the metadata namespace and a context pointing at
			// $metadata.
			bIII = !(ProtocolVersion >= ResultWriter.VersionV4);
			if(!bIII)
			{
				this.Output.Append("xmlns:metadata=\"")
					.Append("http://docs.oasis-open.org/odata/ns/metadata")
					.Append("\" ");
				this.Output.Append("metadata:context=\"$metadata\" ");
			}
			this.Output.Append("xmlns=\"http://www.w3.org/2007/app\">\r\n");
			this.Output.Append(ResultWriter.Indent1 + "<workspace>\r\n");
			this.Output.Append(ResultWriter.Indent2 + "<atom:title>" + a + "</atom:title>\r\n");
		}

		protected internal virtual void WriteCollection(string a)
		{
			WriteElement("collection", a);
		}
		
		/// <summary>
		/// The href and the title both use the escaped name.
		/// </summary>
		protected internal virtual void WriteElement(string a, string i)
		{
			this.Output.Append(ResultWriter.Indent2 + "<" + a + " href=\"");
			this.Output.Append(TextUtil.Escape(i));
			this.Output.Append("\">\r\n");
			this.Output.Append(ResultWriter.Indent3 + "<atom:title>");
			this.Output.Append(TextUtil.Escape(i));
			this.Output.Append("</atom:title>\r\n");
			this.Output.Append(ResultWriter.Indent2 + "</" + a + ">\r\n");
		}
		
		protected internal virtual void WriteServiceClose()
		{
			this.Output.Append(ResultWriter.Indent1 + "</workspace>\r\n</service>\r\n");
		}
		
		protected internal void LoadBaseUri(IRequestSettings a)
		{
			Started = true;
			DataItem i = a.GetInput();
			ServiceBaseUri = i.Get("rss:link");
			bool bIII = i == null || i.Get("odata:link") == null;
			if(!bIII)
			{
				ServiceBaseUri = i.Get("odata:link");
				bIII = ServiceBaseUri != null;
				if (!bIII)
				{
					ServiceBaseUri = "";
				}
				int j = ServiceBaseUri.IndexOf(".rsc");
				bIII = j <= -1;
				if(!bIII)
				{
					ServiceBaseUri = StringHelper.Substring(ServiceBaseUri, 0, j+4)+"/";
				}
				string v = ContextHelper.GetScope(RequestContext.Current());
				bIII = DataHelper.IsNullOrEmpty(v);
				if(!bIII)
				{
					ServiceBaseUri = ServiceBaseUri + "@"+v+"/";
				}
			}
			
			WriteServiceOpen(EntityName);
			FlushBuffer(a);
		}

		/// <summary>
		/// An odata:format value ending in xml selects application/xml. Without a format, an Accept
		/// header naming application/xml or application/atom+xml does the same. Anything else gives
		/// application/atomsvc+xml.
		/// </summary>
		protected internal override string GetContentType(IRequestSettings a)
		{
			bool bIII;
			DataItem i = a.GetInput();
			string j = i.Get("odata:format");
			string v;
			bool z = !(TextUtil.IsEmpty(j));
			if(!z)
			{
				string aa = a.GetItem("").Get("Accept");
				bIII = TextUtil.IsEmpty(aa);
				if(!bIII)
				{
					bIII = aa.IndexOf("application/xml") <= -1 && !(aa.IndexOf("application/atom+xml") > -1);
					if(!bIII)
					{
						v = "application/xml;charset=utf-8";
					}
					else
					{
						v = "application/atomsvc+xml;charset=utf-8";
					}
				}
				else
				{
					v = "application/atomsvc+xml;charset=utf-8";
				}
			}
			else
			{
				bIII = !StringHelper.EndsWith(j, "xml") && !StringHelper.EndsWith(j, "application/atom+xml");
				if(!bIII)
				{
					v = "application/xml;charset=utf-8";
				}
				else
				{
					v = "application/atomsvc+xml;charset=utf-8";
				}
			}
			return v;
		}	
    }
}
