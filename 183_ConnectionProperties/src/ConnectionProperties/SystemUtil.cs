namespace ConnectionProperties 
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Collections;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Platform helpers for time, threading, name service queries, synchronized dictionaries,
	/// sockets and paths.
	/// </summary>
	internal sealed class SystemUtil
	{

		/// <summary>
		/// Gets milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long GetUnixTime()
		{
			// 621355968000000000 is the number of .NET ticks from 0001-01-01 to 1970-01-01.
			// Dividing by 10000 turns 100 ns ticks into milliseconds.
			long ret = ((DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L);
			return ret;
		}

		/// <summary>
		/// Copies bytes between arrays.
		/// </summary>
		/// <param name="src">The source array.</param>
		/// <param name="srcOff">The offset of source array.</param>
		/// <param name="dst">The target array.</param>
		/// <param name="dstOff">The offset of target array to copy.</param>
		/// <param name="len">The number of bytes to copy.</param>
		public static void CopyBytes(byte[] src, int srcOff, byte[] dst, int dstOff, int len)
		{
			Array.Copy(src, srcOff, dst, dstOff, len);
		}


		/// <summary>
		/// Returns the current thread.
		/// </summary>
		/// <returns>the thread running the code.</returns>
		public static System.Threading.Thread GetCurrentThread()
		{
			System.Threading.Thread ret = System.Threading.Thread.CurrentThread;
			return ret;
		}


		/// <summary>
		/// Wakes all threads waiting on the object.
		/// </summary>
		/// <param name="lockObject">The object to signal.</param>
		public static void PulseAll(Object lockObject)
		{
			System.Threading.Monitor.PulseAll(lockObject);
		}


		/// <summary>
		/// Waits on the object.
		/// </summary>
		/// <param name="lockObject">The object to wait on.</param>
		/// <param name="millis">The maximum wait time.</param>
		public static void WaitMonitor(Object lockObject, int millis)
		{
			System.Threading.Monitor.Wait(lockObject, millis);
		}


		// ----------------------------------------------------------
		// NAME SERVICE QUERIES
		/// <summary>
		/// Gets the name of this host.
		/// </summary>
		/// <returns>The name of this host.</returns>
		public static String GetHostName()
		{
			String name = Dns.GetHostName();
			
			return name;
		}


		/// <summary>
		/// Tests whether the address is an IP version 6 one.
		/// </summary>
		/// <param name="addr">An IP address.</param>
		/// <returns>true if given addr is an IP version 6 address.</returns>
		public static bool IsIPv6(IPAddress addr)
		{
			bool ret = addr.AddressFamily == AddressFamily.InterNetworkV6;

			return ret;
		}


		/// <summary>
		/// Resolves a host to its first IP version 6 or version 4 address.
		/// </summary>
		/// <param name="host">An IP address or host name to query.</param>
		/// <param name="ipv6">when <tt>true</tt>, returns an IP version 6 address, otherwise an IP version 4 one.</param>
		/// <returns>The address.</returns>
		public static IPAddress ResolveAddress(String host, bool ipv6)
		{
			IPAddress[] hosts = null;
			try 
			{
				// Resolver failures are wrapped in PgpException so callers see one exception type.
				hosts = Dns.GetHostAddresses(host);
			}
			catch (Exception e)
			{
				throw new PgpException(e);
			}
			
			// The first address of the requested family wins, in the order the resolver returned
			// them.
			for (int h = 0;h < hosts.Length;h++)
			{
				if (ipv6 && IsIPv6(hosts[h]))
				{
					return hosts[h];
				}
				else if (!ipv6 && !IsIPv6(hosts[h]))
				{
					return hosts[h];
				}
			}
			
			// An empty result or no address of the requested family throws; null is never
			// returned.
			throw new PgpException(0, "Could not detect an IPv" + (ipv6 ? "6" : "4") + " address for hostname \"" + host + "\".");
		}


		/// <summary>
		/// Resolves a host to its first IP version 6 or version 4 address as text.
		/// </summary>
		/// <param name="host">a hostname.</param>
		/// <param name="ipv6">IP version.</param>
		/// <returns>The address as text.</returns>
		public static String ResolveAddressString(String host, bool ipv6)
		{
			String ret = ResolveAddress(host, ipv6).ToString();
			
			return ret;
		}


		/// <summary>
		/// Gets all addresses of a host as text.
		/// </summary>
		/// <param name="host">a hostname.</param>
		/// <returns>The addresses, or a single empty string on failure.</returns>
		public static String[] GetHostAddresses(String host)
		{
			// An empty array or a resolver failure both give a one-element array holding "", never
			// an empty or null array.
			string [] ret = { "" };
			IPAddress[] hosts = null;
			try 
			{
				hosts = null;
				hosts = Dns.GetHostAddresses(host);
				if (hosts.Length > 0)
				{
					ret = new String[hosts.Length];
				}
			
				for (int h = 0;h < hosts.Length;h++)
				{
					ret[h] = hosts[h].ToString();
				}
			}
			catch (Exception)
			{
				ret = new string[] { "" };
			}

			return ret;
		}


		/// <summary>
		/// Gets an address of this host as text.
		/// </summary>
		/// <param name="ipv6">version of IP.</param>
		/// <returns>The address.</returns>
		public static String GetLocalHostAddress(bool ipv6)
		{
			String ret = ResolveAddressString(GetHostName(), ipv6);
			return ret;
		}


		/// <summary>
		/// Gets the IP version 4 address of this host as text.
		/// </summary>
		/// <returns>The address.</returns>
		public static String GetLocalHostName()
		{
			String ret = GetLocalHostAddress(false);
			return ret;
		}


		// ----------------------------------------------------------
		// SYNCHRONIZED DICTIONARY ACCESS
		/// <summary>
		/// Gets a value under the dictionary's lock.
		/// </summary>
		/// <param name="dict">The dictionary.</param>
		/// <param name="key">The key of object to get.</param>
		/// <returns>The value or null.</returns>
		public static Object SyncGet(IDictionary dict, Object key)
		{
			Object ret;
			// Every access goes through SyncRoot, so these helpers only exclude each other and
			// other code that locks the same object.
			lock(dict.SyncRoot)
			{
				ret = dict[key];
			}
			return ret;
		}


		/// <summary>
		/// Sets a value under the dictionary's lock.
		/// </summary>
		/// <param name="dict">The dictionary.</param>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		public static void SyncSet(IDictionary dict, Object key, Object value)
		{
			lock(dict.SyncRoot)
			{
				dict[key] = value;
			}
		}


		/// <summary>
		/// Removes a key under the dictionary's lock.
		/// </summary>
		/// <param name="dict">The dictionary.</param>
		/// <param name="key">The key of object to remove.</param>
		public static void SyncRemove(IDictionary dict, Object key)
		{
			lock(dict.SyncRoot)
			{
				dict.Remove(key);
			}
		}


		/// <summary>
		/// Tests under the dictionary's lock whether it holds the key. 
		/// </summary>
		/// <param name="dict">The dictionary.</param>
		/// <param name="key">The key of object to query.</param>
		/// <returns>True if the key is present.</returns>
		public static bool SyncContains(IDictionary dict, Object key)
		{
			bool ret;
			lock(dict.SyncRoot)
			{
				ret = dict.Contains(key);
			}
			return ret;
		}


		/// <summary>
		/// Enumerates the keys of the dictionary; a Hashtable is copied first.
		/// </summary>
		/// <param name="dict">The dictionary.</param>
		/// <returns>An enumerator over the keys.</returns>
		public static IEnumerator GetDictionaryEnumerator(IDictionary dict)
		{
			// Hashtables are cloned so the key enumeration keeps working if the original changes.
			// Other dictionaries are enumerated live.
			if (dict is Hashtable)
			{
				dict = (IDictionary) ((Hashtable) dict).Clone();
			}

			IEnumerator itr = GetCollectionEnumerator(dict.Keys);
			return itr;
		}


		/// <summary>
		/// Enumerates the collection.
		/// </summary>
		/// <param name="collection">Any Collection.</param>
		/// <returns>An enumerator over the collection.</returns>
		public static IEnumerator GetCollectionEnumerator(ICollection collection)
		{
			IEnumerator itr = collection.GetEnumerator();

			return itr;
		}


		/// <summary>
		/// Gets the number of entries.
		/// </summary>
		/// <param name="dict">The dictionary.</param>
		/// <returns>number of entries.</returns>
		public static int GetCount(IDictionary dict)
		{
			int ret = dict.Count;
			
			return ret;
		}


		/// <summary>
		/// Queries the local port of the socket.
		/// </summary>
		/// <param name="sock">A socket.</param>
		/// <returns>local port number, or 0.</returns>
		public static int GetLocalPort(Socket sock)
		{
			int ret;
			if (sock == null)
			{
				ret = 0;
			}
			else if (sock.LocalEndPoint == null)
			{
				ret = 0;
			}
			else
			{
				// The cast assumes an IP endpoint; other endpoint types throw
				// InvalidCastException.
				ret = ((IPEndPoint) sock.LocalEndPoint).Port;
			}

			return ret;
		}


		/// <summary>
		/// Queries the local address of the socket.
		/// </summary>
		/// <param name="sock">A socket.</param>
		/// <returns>local address, or an empty string.</returns>
		public static String GetLocalIpAddress(Socket sock)
		{
			String ret;
			if (sock == null)
			{
				ret = "";
			}
			else if (sock.LocalEndPoint == null)
			{
				ret = "";
			}
			else
			{
				ret = ((IPEndPoint) sock.LocalEndPoint).Address.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Applies <see cref="MovePath"/> to the two paths.
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool IsSamePath(FilePath left, FilePath right)
		{
			bool ret = MovePath(left.GK(), right.GK());
			return ret;
		}


		/// <summary>
		/// Moves a directory into the target directory, or compares a file with the target.
		/// </summary>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <returns></returns>
		public static bool MovePath(String left, String right)
		{
			FilePath rightURI = new FilePath(right);
			FilePath leftURI = new FilePath(left);
			bool ret;
			// For a directory, it is moved into the right-hand directory under its own name, and
			// the method always returns true.
			if (leftURI.GN())
			{
				System.IO.Directory.Move(left, System.IO.Path.Combine(right, leftURI.y()));
			}
			else
			{
				//if target is a directory, compare with the file of the same name in it
				if (rightURI.GN())
				{
					ret = leftURI.E(new FilePath(System.IO.Path.Combine(right, leftURI.y())));
				}
				else
				{
					ret = leftURI.E(rightURI);
				}
				return ret;
			}
			ret = true;
			return ret;
		}


		/// <summary>
		/// Combines two paths.
		/// </summary>
		/// <param name="s1"></param>
		/// <param name="s2"></param>
		/// <returns></returns>
		public static String CombinePath(String s1, String s2)
		{
			String ret;
			// An empty or null side returns the other side unchanged, which can be null.
			if (s1 == null || s1.Length == 0)
			{
				ret = s2;
			}
			else if (s2 == null || s2.Length == 0)
			{
				ret = s1;
			}
			//an absolute second path wins
			else if (s2.StartsWith("\\", StringComparison.Ordinal) || s2.StartsWith("/", StringComparison.Ordinal))
			{
				ret = s2;
			}
			else
			{
				// The literal two-backslash sequence becomes a forward slash before joining.
				s1 = s1.Replace("\\\\", "/");
				s2 = s2.Replace("\\\\", "/");

				String tmp = s1;
				if (!tmp.EndsWith("/", StringComparison.Ordinal))
				{
					tmp += "/";
				}
				tmp += s2;
				
				// Every forward slash is replaced with the separator from FilePath.U(), with its
				// double backslashes doubled.
				ret = tmp.Replace("/", FilePath.U().Replace("\\\\", "\\\\\\\\"));
			}

			return ret;
		}

		/// <summary>
		/// Gets the remote address of the socket.
		/// </summary>
		/// <param name="sock">client Socket</param>
		/// <returns>remote address, or an empty string.</returns>
		public static String GetRemoteIpAddress(Socket sock)
		{
			String ret;
			if (sock == null || sock.RemoteEndPoint == null)
			{
				ret = "";
			}
			else
			{
				ret = ((IPEndPoint) sock.RemoteEndPoint).Address.ToString();
			}
			return ret;
		}


		/// <summary>
		/// Gets the remote port of the socket.
		/// </summary>
		/// <param name="sock">The socket.</param>
		/// <returns>The remote port, or 0.</returns>
		public static int GetRemotePort(Socket sock)
		{
			int ret;
			if (sock == null || sock.RemoteEndPoint == null)
			{
				ret = 0;
			}
			else
			{
				ret = ((IPEndPoint) sock.RemoteEndPoint).Port;
			}
			return ret;
		}


		// ----------------------------------------------------------
		// IO SERVICES
		/// <summary>
		/// Tests the given path.
		/// </summary>
		/// <param name="full">The path to test.</param>
		/// <returns>the path's test result, false on error.</returns>
		public static bool IsValidPath(String full)
		{
			try
			{
				return new FilePath(full).L();
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Opens a reader over the stream.
		/// </summary>
		/// <param name="input">The input to wrap.</param>
		/// <param name="encoding">An encoding name e.g. Windows-1252; the default is used when unknown.</param>
		/// <returns>A reader.</returns>
		public static TextReader OpenReader(BodyStream input, String encoding)
		{
			try
			{
				// Unknown or null encoding names fall back to the reader's default encoding
				// instead of throwing.
				return new System.IO.StreamReader(input, System.Text.Encoding.GetEncoding(encoding));
			}
			catch
			{
				return new System.IO.StreamReader(input);
			}
		}

	}
}
