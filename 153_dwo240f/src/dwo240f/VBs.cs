/*
 * Keeps a process-wide table of opened reader and writer objects, each stored under a numeric
 * string handle. JW opens an object through Open and registers it under a handle from NextHandle.
 * ID calls p() on a VBD writer and then removes the entry. Lf and LI turn a handle back into a
 * reader or writer; when no handle is given, they open one from the context's "uri" input, which
 * is not registered. LX and Lh query a reader by XPath, and p writes a batch of names and values
 * through a writer. Every change to the table goes through the syncRoot lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.XPath;
using MelmeTro;
using dwofe7c;
using dwo730b;
using dwo7330;
using dwo73b0;
using ds9d7ae;
using ds9dca4;
namespace dwo240f
{
	internal class VBs
	{
		/// <summary>
		/// Grows by one for each generated handle and is never reset, so handles run "1", "2", "3"
		/// and so on for the life of the process.
		/// </summary>
		private static int handleCounter = 0;
		private static object syncRoot = new object();
		/// <summary>
		/// Maps handle strings to the objects returned by Open; it is shared by all callers and
		/// changed only under syncRoot.
		/// </summary>
		private static JAC handles = new JAC();

		/// <summary>
		/// mode selects what Open builds: 1 and 3 build a VBg reader, 2 builds a VBD writer. The
		/// third parameter is not read.
		/// </summary>
		public static string JW(int mode, string uri, string unused, RSBContext context)
		{
			// Open runs before the lock is taken, so if it fails nothing is registered and no
			// handle number is used up.
			object handler = Open(context, mode, uri);
			try {
				// Monitor locks are reentrant, so NextHandle taking syncRoot again on this thread
				// does not block. Holding the lock across both calls stops another thread from
				// claiming the same handle before it is stored.
				Monitor.Enter(syncRoot);
				string handle = NextHandle();
				handles.j(handle, handler);
				return handle;
			} finally {
				Monitor.Exit(syncRoot);
			}
		}

		public static void ID(string handle)
		{
			// A null or unknown handle throws EM instead of being ignored.
			if (handle != null && handles.ContainsKey(handle))
			{
				object handler = handles.S(handle);
				// Only VBD writers get p() before removal; other objects are dropped from the
				// table with no call.
				if (handler is VBD)
				{
					((VBD)handler).p();
				}
				try {
					Monitor.Enter(syncRoot);
					handles.Remove(handle);
				} finally {
					Monitor.Exit(syncRoot);
				}
			}
			else
			{
				throw new EM("The handle '" + handle + "' is invalid.");
			}
		}

		/// <summary>
		/// A handle that LA.Gh accepts must name a registered VuV, which a VBg from modes 1 and 3
		/// is; anything else throws. Otherwise a mode 1 reader is opened from the "uri" input and
		/// is not stored in handles.
		/// </summary>
		public static VuV Lf(RSBContext context, string handle)
		{
			VuV reader;
			if (!LA.Gh(handle))
			{
				object obj = GetHandler(handle);
				if (obj is VuV)
				{
					reader = (VuV)obj;
				}
				else
				{
					throw new EM("The mode is not matched. The handle is not a valid IXPathHandler handle.");
				}
			}
			else
			{
				reader = (VuV)OpenFromUri(context, 1);
			}
			return reader;
		}

		/// <summary>
		/// Works like Lf but for writers: either a registered VBD, or a new mode 2 writer opened
		/// from the "uri" input that is not stored in handles.
		/// </summary>
		public static VBD LI(RSBContext context, string handle)
		{
			VBD writer;
			if (!LA.Gh(handle))
			{
				object obj = GetHandler(handle);
				if (obj is VBD)
				{
					writer = (VBD)obj;
				}
				else
				{
					throw new EM("The mode is not matched. The handle is not a valid MyXMLWriter handle.");
				}
			}
			else
			{
				writer = (VBD)OpenFromUri(context, 2);
			}
			return writer;
		}

		private static object OpenFromUri(RSBContext context, int mode)
		{
			string uri = context.GetInput("uri");
			if (!LA.Gh(uri))
			{
				// An RSBException passes through unchanged; any other failure is wrapped in EM
				// with LA.hx's text appended.
				try
				{
					return Open(context, mode, uri);
				}
				catch (RSBException)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new EM("Opening the XML file failed. " + LA.hx(ex));
				}
			}
			else
			{
				throw new EM("The attribute handle or uri is required by the current operation.");
			}
		}

		/// <summary>
		/// Modes 1 and 3 both build a VBg for the uri but follow it with different calls (Io,
		/// versus ID then a). Mode 2 builds a VBD whose target comes from LA.o, and any other mode
		/// throws.
		/// </summary>
		private static object Open(RSBContext context, int mode, string uri)
		{
			if (mode == 1)
			{
				VBg reader = new VBg(uri);
				reader.Io(uri);
				return reader;
			}
			else if (mode == 2)
			{
				VBD writer = new VBD();
				writer.l(LA.o(context, uri, true));
				return writer;
			}
			else if (mode == 3)
			{
				VBg reader = new VBg(uri);
				reader.ID(uri);
				reader.a();
				return reader;
			}
			else
			{
				throw new EM("Unknown open mode");
			}
		}

		private static string NextHandle()
		{
			try {
				Monitor.Enter(syncRoot);
				string handle = null;
				// Starting at null forces at least one increment. The loop then keeps incrementing
				// past any number already in the table, so a new handle never collides with a live
				// entry.
				while (handle == null || handles.ContainsKey(handle))
				{
					handle = "" + ++handleCounter;
				}
				return handle;
			} finally {
				Monitor.Exit(syncRoot);
			}
		}

		private static object GetHandler(string handle)
		{
			try {
				Monitor.Enter(syncRoot);
				if (handle != null && handles.ContainsKey(handle))
				{
					return handles.S(handle);
				}
				else
				{
					throw new EM("The handle '" + handle + "' is invalid.");
				}
			} finally {
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// Rejects a null reader and any xpath that LA.Gh flags, then returns whatever VNA.y yields
		/// for the expression.
		/// </summary>
		public static string LX(VuV reader, string xpath)
		{
			if (reader == null)
			{
				throw new EM("Reader must be set");
			}
			if (LA.Gh(xpath))
			{
				throw new EM("Invalid XPath.");
			}
			string value = VNA.y(reader, xpath);
			return value;
		}

		/// <summary>
		/// Returns the indexed path of each sibling that matches xpath, for example "/a/b[1]",
		/// "/a/b[2]", "/a/b[3]" when three exist. An xpath flagged by LA.Gh yields an empty list
		/// without touching the reader.
		/// </summary>
		public static JAM<string> Lh(VuV reader, string xpath)
		{
			if (reader == null)
			{
				throw new EM("Reader must be set");
			}
			JAM<string> result = new JAM<string>();
			if (!LA.Gh(xpath))
			{
				// VNA.w and the probing below move the reader, so its position is saved here and
				// restored in finally, even when a step throws.
				string originalPath = reader.C();
				try
				{
					if (xpath.Length > 1 && xpath.EndsWith("/*"))
					{
						xpath = JqD.Q(xpath, 0, xpath.Length - 1);
					}
					if (VNA.w(reader, xpath))
					{
						string current = reader.C();
						char lastOfXPath = xpath[xpath.Length - 1];
						char lastOfCurrent = current[current.Length - 1];
						// Makes current's trailing '/' agree with the xpath's: it is removed when
						// only current has one and added when only the xpath has one, so the
						// candidates follow the caller's form.
						if (lastOfXPath != lastOfCurrent)
						{
							if (lastOfCurrent == '/')
							{
								current = JqD.Q(current, 0, current.Length - 1);
							}
							else if (lastOfXPath == '/')
							{
								current = current + '/';
							}
						}
						// A path ending in ']' already names a single element, so only that match
						// is returned.
						if (xpath.EndsWith("]"))
						{
							result.Add(current);
						}
						else
						{
							int index = 1;
							// Without a trailing slash the matched node itself counts as [1] and
							// probing starts at [2]; with one, probing starts at [1]. Probing
							// stops at the first index reader.T rejects.
							if (lastOfXPath != '/')
							{
								result.Add(current + "[1]");
								index = 2;
							}
							while (true)
							{
								string candidate = current + "[" + index + "]";
								index++;
								if (reader.T(candidate))
								{
									result.Add(candidate);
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
					reader.C(originalPath);
				}
			}
			return result;
		}

		/// <summary>
		/// mode 1 calls n or x for each name, depending on whether a value exists. Mode 3 calls c
		/// only for names that have a value. Mode 2 calls a() once per name, or once in total when
		/// names is empty. Modes 4 to 7 pass each values entry to m, G, v or a(value), and any
		/// other mode writes nothing.
		/// </summary>
		public static void p(VBD writer, int mode, JAM<string> names, JAM<string> values, JAM<string> namespaces)
		{
			if (writer == null)
			{
				throw new EM("Writer must be set");
			}
			if (names == null || values == null || namespaces == null)
			{
				throw new EM("names, values and namespaces should not be null");
			}
			if (mode == 1 || mode == 3 || mode == 2)
			{
				for (int index = 0; index < names.TA(); index++)
				{
					string name = names.Pk(index);
					// values and namespaces may be shorter than names; missing entries become
					// null. In mode 1 a null value picks n, and in mode 3 it skips the name.
					string value = (index < values.TA()) ? values.Pk(index) : null;
					string ns = (index < namespaces.TA()) ? namespaces.Pk(index) : null;
					if (mode == 1)
					{
						if (value == null)
						{
							writer.n(name, ns);
						}
						else
						{
							writer.x(name, ns, value);
						}
					}
					else if (mode == 3 && value != null)
					{
						writer.c(name, ns, value);
					}
					else if (mode == 2)
					{
						writer.a();
					}
				}
				if (mode == 2 && names.TA() <= 0)
				{
					writer.a();
				}
			}
			else
			{
				// The loop length comes from names, but only values is read, one entry per name
				// index.
				for (int index = 0; index < names.TA(); index++)
				{
					string value = values.Pk(index);
					if (mode == 4)
					{
						writer.m(value);
					}
					else if (mode == 5)
					{
						writer.G(value);
					}
					else if (mode == 6)
					{
						writer.v(value);
					}
					else if (mode == 7)
					{
						writer.a(value);
					}
				}
			}
		}
		public VBs()
		{
		}
	}

	/// <summary>
	/// A reader opened for one uri, which is kept in M so Ig can tell whether it already serves a
	/// given uri. The constructor calls y(true) and passes ResolveXPathOnSet=False to IP.
	/// </summary>
	internal sealed class VBg : VuJ, VuV
	{
		private string M = null;

		public VBg(string uri)
		{
			M = uri;
			y(true);
			this.IP("ResolveXPathOnSet=False");
		}

		/// <summary>
		/// Scans the i() entries in order and returns c(index) for the first entry whose m(index)
		/// matches prefix under JqD.t. A prefix flagged by LA.Gh, or no match, gives null.
		/// </summary>
		public string Is(string prefix)
		{
			if (LA.Gh(prefix))
			{
				return null;
			}
			int count = i();
			for (int index = 0; index < count; index++)
			{
				if (JqD.t(prefix, m(index)))
				{
					return c(index);
				}
			}
			return null;
		}

		public bool Ig(string uri)
		{
			// False when no uri was stored; otherwise an exact, case-sensitive string comparison.
			bool temp = M != null && M.Equals(uri);
			return temp;
		}
	}

	internal class VBD : VuM
	{
	}
}
