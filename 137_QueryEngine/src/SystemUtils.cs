/*
 * Collects static helpers for time, array copying, monitor signalling, DNS lookup, locked
 * dictionary access, socket endpoint details and text readers. The methods do not depend on each
 * other, except that the address-text helper calls ResolveAddress. The Sync* methods all lock the
 * dictionary's SyncRoot using the Monitor.Enter overload with a ref flag, so the finally block
 * releases only a lock that was actually taken.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.IO;

namespace QueryEngine
{
	internal sealed class SystemUtils
	{
		public static long UnixTimeMillis()
		{
			long l;
			// DateTime ticks are 100 ns long, so dividing by 10000 converts to milliseconds.
			l = (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
			return l;
		}

		public static void CopyBytes(byte[] byteSource, int iSourceIndex, 
			byte[] byteDestination, int iDestinationIndex, int iLenght)
		{
			System.Array.Copy(byteSource, iSourceIndex, byteDestination, iDestinationIndex, iLenght);
		}



		public static System.Threading.Thread CurrentThread()
		{
			System.Threading.Thread thread;
			thread = System.Threading.Thread.CurrentThread;
			return thread;
		}

		public static void PulseAll(object objOwner)
		{
			// Monitor.PulseAll and Monitor.Wait require the caller to hold the lock on the object,
			// or they throw SynchronizationLockException.
			System.Threading.Monitor.PulseAll(objOwner);
		}

		public static void WaitMonitor(object monOwner, int iMilliseconds)
		{
			System.Threading.Monitor.Wait(monOwner, iMilliseconds);
		}



		public static string GetHostName()
		{
			string str;
			str = Dns.GetHostName();
			return str;
		}

		public static bool IsIPv6(System.Net.IPAddress ip)
		{
			bool bResult;
			bResult = ip.AddressFamily == AddressFamily.InterNetworkV6;
			return bResult;
		}

		public static System.Net.IPAddress ResolveAddress(string hostname, bool resolveFirstIPv6ElseIPv4) 
		{
			IPAddress[] addrs = null;
			try {
				addrs = Dns.GetHostAddresses(hostname);
			} catch (Exception e) {
				// Any DNS failure is rethrown wrapped in a CertificateException.
				throw new CertificateException(e);
			}
			int index = 0;
			// Returns the first address of the requested family in resolver order; if there is
			// none, this throws with a message naming the host.
			while (index < addrs.Length) 
			{
				if (resolveFirstIPv6ElseIPv4 && IsIPv6(addrs[index])) 
				{
					return addrs[index];
				} else if (!resolveFirstIPv6ElseIPv4 && !IsIPv6(addrs[index])) 
				{
					return addrs[index];
				}
				index++;
			}
			throw new CertificateException(0,
				"Could not detect an IPv" + (resolveFirstIPv6ElseIPv4?"6":"4") + " address for hostname \"" + hostname + "\".");
		}

		public static string ResolveAddressText(string hostname, bool resolveFirstIPv6ElseIPv4)
		{
			string address;
			address = ResolveAddress(hostname, resolveFirstIPv6ElseIPv4).ToString();
			return address;
		}

		//out: String[]
		public static string[] ResolveAllAddresses(string hostname)
		{
			// Both an empty result and a failed lookup yield the one-element array {""}, never
			// null.
			string[] result, empty = { "" };
			result = empty;

			try {
				IPAddress[] addresses = null;
				addresses = Dns.GetHostAddresses(hostname);
				if (addresses.Length > 0)
				{
					result = new string[addresses.Length];
				}
				for (int index = 0; index < addresses.Length; index++)
				{
					result[index] = addresses[index].ToString();
				}
			} catch (Exception) 
			{
				string[] fallback = { "" };
				result = fallback;
			}
			return result;
		}


		public static object SyncGet(IDictionary id, object o)
		{
			bool bLock = false;
			object objSynchronized = null, result;

			try 
			{
				// The assignment inside the call records which object was locked, so the finally
				// block exits that same object.
				System.Threading.Monitor.Enter(objSynchronized = id.SyncRoot, ref bLock);
				result = id[o];
			}
			finally
			{
				if (bLock)
				{
					System.Threading.Monitor.Exit(objSynchronized);
				}
			}

			return result;
		}

		public static void SyncSet(IDictionary id, object k, object v)
		{
			bool bLock = false;
			object objSynchronized = null;

			try 
			{
				System.Threading.Monitor.Enter(objSynchronized = id.SyncRoot, ref bLock);
				id[k] = v;
			}
			finally
			{
				if (bLock)
				{
					System.Threading.Monitor.Exit(objSynchronized);
				}
			}
		}

		public static bool SyncContains(IDictionary id, object o)
		{
			bool bLock = false;
			bool bResult;
			object objSynchronized = null;

			try 
			{
				System.Threading.Monitor.Enter(objSynchronized = id.SyncRoot, ref bLock);
				bResult = id.Contains(o);
			}
			finally
			{
				if (bLock)
				{
					System.Threading.Monitor.Exit(objSynchronized);
				}
			}

			return bResult;
		}

		public static IEnumerator EnumerateKeys(IDictionary dictionary)
		{
			IEnumerator result;
			if (dictionary is Hashtable)
			{ //Lo clono solo si es tipo Hashtable
				// Only Hashtable keys are taken from a clone, so later writes to the original do
				// not disturb this enumerator; other dictionary types are enumerated live.
				dictionary = (IDictionary)((Hashtable)dictionary).Clone();
			}
			result = CollectionEnumerator(dictionary.Keys);
			return result;
		}

		public static IEnumerator CollectionEnumerator(ICollection collection)
		{
			IEnumerator result;
			result = collection.GetEnumerator();
			return result;
		}

		public static int GetCount(IDictionary id)
		{
			int result;
			result = id.Count;
			return result;
		}

		public static int LocalPort(System.Net.Sockets.Socket socket)
		{
			int Result;
			if (socket == null)
			{
				Result = 0;
			}
			else if (socket.LocalEndPoint == null)
			{
            Result = 0;
			}
         else
         {
            // The cast assumes an IP endpoint; any other endpoint type throws
            // InvalidCastException.
            Result = ((IPEndPoint)socket.LocalEndPoint).Port;
         }
         return Result;
		}

		public static string LocalAddress(System.Net.Sockets.Socket socket)
		{
			string Result;
			if (socket == null)
			{
            Result = "";
			}
			else if (socket.LocalEndPoint == null)
			{
            Result = "";
			}
         else
         {
            Result = ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
         }
         return Result;
		}

		public static string RemoteAddress(System.Net.Sockets.Socket socket)
		{
			string d_Result;
			if (socket == null || socket.RemoteEndPoint == null)
			{
	         d_Result = "";
	  		}
	  		else
	   		{
	   			d_Result = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
	   		}
	   		return d_Result;
		}

		public static int RemotePort(System.Net.Sockets.Socket s)
		{
			int iResult;
			if (s == null || s.RemoteEndPoint == null)
			{
	         iResult = 0;
	  		}
	  		else
	   		{
	   			iResult = ((IPEndPoint)s.RemoteEndPoint).Port;
	   		}
	   		return iResult;
		}
		
		public static TextReader CreateReader(DataStream aInput, string charset)
		{
			TextReader tr;
			try 
			{
				tr = new StreamReader((Stream)
					aInput, 
					Encoding.GetEncoding(charset)
					);
			} 
			catch 
			{
				// An unknown or invalid charset name falls back to the StreamReader default of
				// UTF-8 with byte-order-mark detection.
				tr = new StreamReader(
					(Stream)aInput
					);
			}
			return tr;
		}
	}
}
