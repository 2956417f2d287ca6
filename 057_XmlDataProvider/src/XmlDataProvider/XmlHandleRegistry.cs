/*
 * Keeps a process-wide table of open XML readers and writers under generated string ids, so later
 * operations can refer to a document by handle. OpenHandle opens by mode through Open and stores
 * the result. GetReaderHandle and GetWriterHandle check the stored object's type, or open from the
 * "uri" setting when no id is given. CloseHandle runs G on writers before removing them. The other
 * helpers read XPath values, list indexed node paths and write nodes through a writer.
 */
using System;

namespace XmlDataProvider
{
	internal class XmlHandleRegistry
	{
		/// <summary>
		/// Only rises; ids are its decimal text, starting at "1".
		/// </summary>
		private static int handleCounter = 0;
		
		private static SeenSet handles = new SeenSet();
		
		/// <summary>
		/// Guards handleCounter and handles; the documents themselves are opened outside it.
		/// </summary>
		private static Object syncRoot = new Object();
		
		public static string OpenHandle(int mode, string uri, string name, IExecutionContext context)
		{
			// Opening before the lock means a failed open registers nothing.
			Object handle = XmlHandleRegistry.Open(context, mode, uri);
			lock (syncRoot)
			{
				string id = XmlHandleRegistry.NextHandleId();
				XmlHandleRegistry.handles.G(id, handle);
				return id;
			}
		}
		
		public static void CloseHandle(string id)
		{
			if (id == null || !XmlHandleRegistry.handles.ContainsKey(id))
			{
				throw new ConnectorException("The handle '" + id + "' is invalid.");
			}
			Object handle = XmlHandleRegistry.handles.H(id);
			// Writers get G() before removal; readers are just dropped from the table.
			if (handle is XmlWriterHandle)
			{
				((XmlWriterHandle)handle).G();
			}
			lock (syncRoot)
			{
				XmlHandleRegistry.handles.Remove(id);
			}
		}
		
		public static IXmlDocument GetReaderHandle(IExecutionContext context, string id)
		{
			if (!StringHelper.LJ(id))
			{
				Object handle = XmlHandleRegistry.GetHandle(id);
				if (handle is IXmlDocument)
				{
					return ((IXmlDocument)handle);
				}
				else
				{
					throw new ConnectorException("The mode is not matched. The handle is not a valid IXPathHandler handle.");
				}
			}
			// Without an id, a reader is opened from "uri" and returned unregistered, so it has no
			// handle id.
			return ((IXmlDocument)XmlHandleRegistry.OpenFromUri(context, 1));
		}
		
		public static XmlWriterHandle GetWriterHandle(IExecutionContext context, string id)
		{
			if (!StringHelper.LJ(id))
			{
				Object handle = XmlHandleRegistry.GetHandle(id);
				if (handle is XmlWriterHandle)
				{
					return ((XmlWriterHandle)handle);
				}
				else
				{
					throw new ConnectorException("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
				}
			}
			return ((XmlWriterHandle)XmlHandleRegistry.OpenFromUri(context, 2));
		}
		
		private static Object OpenFromUri(IExecutionContext context, int mode)
		{
			// A missing uri or a non-ProviderException failure becomes a ConnectorException; a
			// ProviderException passes through.
			string uri = context.Ys("uri");
			if (!StringHelper.LJ(uri))
			{
				try
				{
					return XmlHandleRegistry.Open(context, mode, uri);
				}
				catch (ProviderException ex)
				{
					throw ex;
				}
				catch (Exception ex)
				{
					throw new ConnectorException("Opening the XML file failed. " + StringHelper.VV(ex));
				}
			}
			else
			{
				throw new ConnectorException("The attribute handle or uri is required by the current operation.");
			}
		}
		
		private static Object Open(IExecutionContext context, int mode, string uri)
		{
			// Mode 1 opens with im(uri), and mode 3 with z(uri) then c(). Mode 2 creates a writer
			// on StringHelper.w(context, uri, true). Other modes throw.
			if (mode == 1)
			{
				XPathDocumentHandle document = new XPathDocumentHandle(uri);
				document.im(uri);
				return document;
			}
			else if (mode == 2)
			{
				XmlWriterHandle writer = new XmlWriterHandle();
				writer.H(StringHelper.w(context, uri, true));
				return writer;
			}
			else if (mode == 3)
			{
				XPathDocumentHandle document = new XPathDocumentHandle(uri);
				document.z(uri);
				document.c();
				return document;
			}
			else
			{
				throw new ConnectorException("Unknown open mode");
			}
		}
		
		private static string NextHandleId()
		{
			lock (syncRoot)
			{
				string id = null;
				// Since the counter never goes back, closing "1" while "2" is open still makes the
				// next id "3"; the loop also skips any id still registered.
				while (id == null || XmlHandleRegistry.handles.ContainsKey(id))
				{
					id = Convert.ToString(++XmlHandleRegistry.handleCounter);
				}
				return id;
			}
		}
		
		private static Object GetHandle(string id)
		{
			lock (syncRoot)
			{
				if (id == null || !XmlHandleRegistry.handles.ContainsKey(id))
				{
					throw new ConnectorException("The handle '" + id + "' is invalid.");
				}
				return XmlHandleRegistry.handles.H(id);
			}
		}
		
		public static string ReadXPathValue(IXmlDocument reader, string xpath)
		{
			// A null reader, or an xpath for which LJ holds, throws ConnectorException.
			if (reader == null)
			{
				throw new ConnectorException("Reader must be set");
			}
			if (StringHelper.LJ(xpath))
			{
				throw new ConnectorException("Invalid XPath.");
			}
			return XmlPathQuery.j(reader, xpath);
		}
		
		public static ObservableList<string> GetXPathNodePaths(IXmlDocument reader, string xpath)
		{
			if (reader == null)
			{
				throw new ConnectorException("Reader must be set");
			}
			ObservableList<string> paths = new ObservableList<string>();
			if (!StringHelper.LJ(xpath))
			{
				// Save the current element so we have the same state when exiting this function.
				string savedElement = reader.vm();
				try
				{
					// Strip off wildcards
					if (xpath.Length > 1 && xpath.EndsWith("/*"))
					{
						xpath = PathComparer.P(xpath, 0, xpath.Length - 1);
					}
					if (XmlPathQuery.a(reader, xpath))
					{
						string current = reader.vm();
						// The found path is made to end like the query: a trailing '/' on current
						// is cut when the query has none, or added when it has one.
						char xpathEnd = xpath[xpath.Length - 1];
						char currentEnd = current[current.Length - 1];
						if (xpathEnd != currentEnd)
						{
							if (currentEnd == '/')
							{
								current = PathComparer.P(current, 0, current.Length - 1);
							}
							else if (xpathEnd == '/')
							{
								current = current + '/';
							}
						}
						// A query ending in ']' already names one node, so only that path is
						// returned.
						if (xpath.EndsWith("]"))
						{
							paths.Add(current);
						}
						else
						{
							// Indexed paths are probed with JN upward until one is missing, e.g.
							// "/a/b[1]" and "/a/b[2]" when no third exists. When the query doesn't
							// end in '/', [1] is added unprobed because the query already matched.
							int index = 1;
							if (xpathEnd != '/')
							{
								paths.Add(current + "[1]");
								index = 2;
							}
							while (true)
							{
								string candidate = current + "[" + (index++) + "]";
								if (reader.JN(candidate))
								{
									paths.Add(candidate);
								}
								else
								{
									break;
								}
							}
						}
					}
				}
				finally
				{
					// In finally, so the element is restored even when a lookup throws.
					reader.Jt(savedElement);
				}
			}
			return paths;
		}
		
		public static void WriteNodes(XmlWriterHandle writer, int mode, ObservableList<string> names, ObservableList<string> values, ObservableList<string> namespaces)
		{
			if (writer == null)
			{
				throw new ConnectorException("Writer must be set");
			}
			if (names == null || values == null || namespaces == null)
			{
				throw new ConnectorException("names, values and namespaces should not be null");
			}
			// Values and namespaces are matched to names by position, and are null past their
			// ends. Mode 1 writes each name, with its value when that isn't null. Mode 3 writes
			// only entries with a value. Mode 2 calls a() once per name, or once when names is
			// empty.
			if (mode == 1 || mode == 3 || mode == 2)
			{
				for (int index = 0; index < names.H(); index++)
				{
					string name = names.P(index);
					string value = (index < values.H()) ? values.P(index) : null;
					string ns = (index < namespaces.H()) ? namespaces.P(index) : null;
					if (mode == 1)
					{
						if (value == null)
						{
							writer.S(name, ns);
						}
						else
						{
							writer.S(name, ns, value);
						}
					}
					else if (mode == 3 && value != null)
					{
						writer.x(name, ns, value);
					}
					else if (mode == 2)
					{
						writer.a();
					}
				}
				if (mode == 2 && names.H() <= 0)
				{
					writer.a();
				}
			}
			else
			{
				// Modes 4 to 7 pass values by names' index to T, n, c or V, so values must be at
				// least as long as names; other modes write nothing.
				for (int index = 0; index < names.H(); index++)
				{
					string value = values.P(index);
					if (mode == 4)
					{
						writer.T(value);
					}
					else if (mode == 5)
					{
						writer.n(value);
					}
					else if (mode == 6)
					{
						writer.c(value);
					}
					else if (mode == 7)
					{
						writer.V(value);
					}
				}
			}
		}
	}
	
	
}
