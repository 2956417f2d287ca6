/*
 * Runs an XPath query and pushes one output item for each matched value, under the xpath output.
 * With a handle, the query runs directly against that object. Otherwise the _xml context object is
 * reused, or a new object is loaded from the uri or text input. That object is stored under _xml
 * while items are pushed, the prior object is restored afterwards, and any loaded source is
 * released with Qds.k.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class QdI : RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}
		
		public void Exec(RSBContext context)
		{
			string handle = context.GetInput("handle");
			string xpath = context.GetInput("xpath");
			// check for the XPath required variable
			if (KK.aG(xpath))
			{
				throw new RSBException("DOMSearch", "XPath required by DOMSearch operation");
			}
			// create an XML object from the stream
			if (!KK.aG(handle)) 
			{
				// With a handle, no base path is applied, and nothing is stored in _xml or
				// restored.
				jNB<string> values = Qds.H(Qds.p(context, handle), xpath);
				for (int iVal = 0; iVal < values.F(); iVal++)
				{
					context.SetOutput("xpath", values.D(iVal));
					context.PushItem();
				}
			}
			else
			{
				object priorXML = context.GetObject("_xml");
				QTp xml = (QTp) priorXML;
				
				// First, if an XML file either a URI or TEXT is specified
				// it SHOULD override any XML object that was already loaded.
				// This allows the user/application to reload on every request.
				string _uri = context.GetInput("uri");
				string _xmlTEXT = context.GetInput("text");
				string schemaFile = null;
				if (!KK.aG(_uri))
				{
					// The source is loaded again only when the cached object's cj check fails for
					// this uri, so the same uri on a later call reuses the existing object.
					if (! (xml != null && xml.cj(_uri))) 
					{
						schemaFile = Qds.g(1, _uri, context.GetInput("schemafile"), context);
						xml = Qds.p(context, schemaFile);
					}
				}
				else if (!KK.aG(_xmlTEXT))
				{
					if (! (xml != null && xml.cj(_xmlTEXT))) 
					{
						schemaFile = Qds.g(3, _xmlTEXT, context.GetInput("schemafile"), context);
						xml = Qds.p(context, schemaFile);
					}
				}
				else if (xml == null)
				{
					throw new RSBException("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
				}
				
				try
				{
					// A reused object supplies its current xml.s() value as the base path. A
					// freshly loaded one uses "/", so a relative xpath "b" becomes "/b".
					string nsprefix = (schemaFile == null) ? xml.s() : "/";
					jNB<string> values = Qds.H(xml, GetXPath(nsprefix, xpath));
					// While items are pushed, _xml holds the object being queried. The inner
					// finally puts priorXML back, even after a failed push.
					context.SetObject("_xml", xml);
					try
					{
						for (int iVal = 0; iVal < values.F(); iVal++)
						{
							// Each match is set on xml through s() before its item is pushed. The
							// base path is then put back so the next match and the caller see the
							// original value.
							xml.s(values.D(iVal));
							context.SetOutput("xpath", values.D(iVal));
							context.PushItem();
							if(nsprefix != null)
							{
								xml.s(nsprefix);
							}		
						}
					}
					finally
					{
						if(nsprefix != null)
						{
							xml.s(nsprefix);
					   }
						
						context.SetObject("_xml", priorXML);
					}
				} 
				finally
				{
					// schemaFile is non-null only when this call loaded the source, so an object
					// reused from _xml is never released here.
					if (schemaFile != null)
				 	{
						Qds.k(schemaFile);
				 	}	
				}
			}
		}
		
		/// <summary>
		/// Joins a relative xpath onto the base path and leaves absolute ones unchanged. For
		/// example, "/a" with "b" gives "/a/b", "/a/" with "b" gives "/a/b", and any xpath starting
		/// with "/" such as "/c" is returned as is.
		/// </summary>
		private string GetXPath(string assumedPrefix, string xpath) 
		{
			if(KK.aG(assumedPrefix)) 
			{
				return xpath;
			}
			else if (KK.aG(xpath))
			{
				return assumedPrefix;
			}
			else if (xpath.StartsWith("/"))
			{
				// absolute path override
				return xpath;
			}
			else if (!assumedPrefix.EndsWith("/"))
			{
				return (assumedPrefix + "/" + xpath);
			}
			else 
			{
				return (assumedPrefix + xpath);
			}
		}
	}
}
