/*
 * Static helpers for time, array copying, monitor wait and pulse, DNS lookups, socket endpoints,
 * file moves, path joining and locked IDictionary access. The Sync methods lock the dictionary's
 * SyncRoot, act and release in finally, so callers locking the same SyncRoot see consistent state.
 * Failed lookups either become ArchiveException or an empty result, depending on the method.
 */
namespace DataProvider;

using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;


internal sealed class SystemUtils
{
  public static long UnixTimeMillis ()
  {
    // Ticks are 100 ns units, so dividing the difference from the fixed tick offset by 10000 gives
    // milliseconds.
    long millis = (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
    return millis;
  }

  public static void CopyBytes (byte[] source, int sourceIndex, byte[] target, int targetIndex, int count)
  {
    Array.Copy(source, sourceIndex, target, targetIndex, count);
  }

  public static Thread CurrentThread ()
  {
    Thread thread = Thread.CurrentThread;
    return thread;
  }

  public static void PulseAll (Object target)
  {
    Monitor.PulseAll(target);
  }

  public static void WaitMonitor (Object target, int timeout)
  {
    Monitor.Wait(target, timeout);
  }

  public static String GetHostName ()
  {
    String name = Dns.GetHostName();
    return name;
  }

  public static bool IsIPv6 (IPAddress address)
  {
    bool result = address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
    return result;
  }

  /// <summary>
  /// Returns the first address of the requested family in DNS order; a failed lookup is rethrown as
  /// ArchiveException, and so is a result lacking that family.
  /// </summary>
  public static IPAddress ResolveAddress(string host, bool ipv6)
  {
    IPAddress[] addresses = null;
    try
    {
      addresses = Dns.GetHostAddresses(host);
    }
    catch (Exception ex)
    {
      throw new ArchiveException(ex);
    }

    int index = 0;
    for (; index < addresses.Length; index++)
    {
      if (ipv6 && IsIPv6(addresses[index]))
        return addresses[index];
      if (!ipv6 && !IsIPv6(addresses[index]))
        return addresses[index];
    }

    throw new ArchiveException(0, "Could not detect an IPv" + (ipv6 ? "6" : "4") +
      " address for hostname \"" + host + "\".");
  }

  public static String ResolveAddressText(string host, bool ipv6)
  {
    String text = ResolveAddress(host, ipv6).ToString();
    return text;
  }

  /// <summary>
  /// A throwing lookup and an empty one both give a single empty string, so callers always get at
  /// least one element.
  /// </summary>
  public static String[] ResolveAllAddresses (String host)
  {
    String[] result = new String[] {""};
    try
    {
      IPAddress[] addresses = null;
      addresses = Dns.GetHostAddresses(host);
      if (addresses.Length > 0)
        result = new String[addresses.Length];

      for (int index = 0; index < addresses.Length; index ++)
        result[index] = addresses[index].ToString();
    }
    catch (Exception) { result = new String[] {""}; }
    return result;
  }

  public static String GetLocalAddress (bool ipv6)
  {
    String text = ResolveAddressText(GetHostName(), ipv6);
    return text;
  }

  public static String GetLocalIPv4 ()
  {
    String text = GetLocalAddress(false);
    return text;
  }

  public static Object SyncGet (IDictionary dictionary, Object key)
  {
    bool locked = false;
    Object value, syncRoot = null;
    try
    {
      // Passing locked by ref lets finally release the monitor only if Enter took it.
      Monitor.Enter(syncRoot = dictionary.SyncRoot, ref locked);
      value = dictionary[key];
    }
    finally
    {
      if (locked)
        Monitor.Exit(syncRoot);
    }
    return value;
  }

  public static void SyncSet (IDictionary dictionary, Object key, Object value)
  {
    bool locked = false;
    Object syncRoot = null;
    try
    {
      Monitor.Enter(syncRoot = dictionary.SyncRoot, ref locked);
      dictionary[key] = value;
    }
    finally
    {
      if (locked)
        Monitor.Exit(syncRoot);
    }
  }

  public static void SyncRemove (IDictionary dictionary, Object key)
  {
    bool locked = false;
    Object syncRoot = null;
    try
    {
      Monitor.Enter(syncRoot = dictionary.SyncRoot, ref locked);
      dictionary.Remove(key);
    }
    finally
    {
      if (locked)
        Monitor.Exit(syncRoot);
    }
  }

  public static bool SyncContains (IDictionary dictionary, Object key)
  {
    bool locked = false, contains;
    Object syncRoot = null;
    try
    {
      Monitor.Enter(syncRoot = dictionary.SyncRoot, ref locked);
      contains = dictionary.Contains(key);
    }
    finally
    {
      if (locked)
        Monitor.Exit(syncRoot);
    }
    return contains;
  }

  public static IEnumerator GetSafeKeyEnumerator (IDictionary dictionary)
  {
    // A Hashtable is cloned so its keys can be enumerated while the original changes; other
    // dictionaries are enumerated directly.
    if (dictionary is Hashtable)
      dictionary = (IDictionary) ((Hashtable) dictionary).Clone();

    IEnumerator enumerator = EnumerateCollection(dictionary.Keys);
    return enumerator;
  }

  public static IEnumerator EnumerateCollection (ICollection collection)
  {
    IEnumerator enumerator = collection.GetEnumerator();
    return enumerator;
  }

  public static int GetCount (IDictionary dictionary)
  {
    int count = dictionary.Count;
    return count;
  }

  /// <summary>
  /// A null socket or one with no local endpoint gives 0 here and "" in GetLocalAddressText.
  /// </summary>
  public static int GetLocalPort (System.Net.Sockets.Socket socket)
  {
    int port;
    if (socket == null)
      port = 0;
    else
    {
      if (socket.LocalEndPoint == null)
        port = 0;
      else
        port = ((IPEndPoint) socket.LocalEndPoint).Port;
    }
    return port;
  }

  public static string GetLocalAddressText (System.Net.Sockets.Socket socket)
  {
    string address;
    if (socket == null)
      address = "";
    else
    {
      if (socket.LocalEndPoint == null)
        address = "";
      else
        address = ((IPEndPoint) socket.LocalEndPoint).Address.ToString();
    }
    return address;
  }

  /// <summary>
  /// Hands the rP() paths of both handles to MoveEntry and returns its result.
  /// </summary>
  public static bool SamePath (FileHandle source, FileHandle target)
  {
    bool result = SystemUtils.MoveEntry(source.rP(), target.rP());
    return result;
  }

  /// <summary>
  /// When source.rd() holds, Directory.Move sends the source to Path.Combine(targetPath,
  /// source.U()) and true is returned; otherwise source.U gets that combined path if target.rd()
  /// holds, or target itself, and its result is returned.
  /// </summary>
  public static bool MoveEntry(string sourcePath, string targetPath)
  {
    FileHandle target = new FileHandle(targetPath);
    FileHandle source = new FileHandle(sourcePath);
    if (source.rd())
      System.IO.Directory.Move(sourcePath, System.IO.Path.Combine(targetPath, source.U()));
    else if (target.rd())
      return source.U(new FileHandle(System.IO.Path.Combine(targetPath, source.U())));
    else
      return source.U(target);
    return true;
  }

  /// <summary>
  /// An empty part returns the other, and a relative part starting with a slash or backslash is
  /// returned as is. Otherwise backslash pairs become slashes, the parts join with one slash, and
  /// each slash is replaced by FileHandle.rr() with its backslash pairs doubled.
  /// </summary>
  public static string CombinePath (string basePath, string relativePath)
  {
    if (basePath == null || basePath.Length == 0)
      return relativePath;
    if (relativePath == null || relativePath.Length == 0)
      return basePath;
    if (relativePath.StartsWith("\\", StringComparison.Ordinal) || relativePath.StartsWith("/", StringComparison.Ordinal))
      return relativePath;

    basePath = basePath.Replace("\\\\", "/");
    relativePath = relativePath.Replace("\\\\", "/");
    string combined = basePath;
    if (!combined.EndsWith("/", StringComparison.Ordinal))
      combined += "/";
    combined += relativePath;

    return combined.Replace("/", FileHandle.rr().Replace("\\\\", "\\\\\\\\"));
  }

  public static string GetRemoteAddressText (System.Net.Sockets.Socket socket)
  {
    string address;
    if (socket == null || socket.RemoteEndPoint == null)
      address = "";
    else
      address = ((IPEndPoint) socket.RemoteEndPoint).Address.ToString();
    return address;
  }

  /// <summary>
  /// A null socket or missing remote endpoint gives 0 here and "" in GetRemoteAddressText.
  /// </summary>
  public static int GetRemotePort (System.Net.Sockets.Socket socket)
  {
    int port;
    if (socket == null || socket.RemoteEndPoint == null)
      port = 0;
    else
      port = ((IPEndPoint) socket.RemoteEndPoint).Port;
    return port;
  }

  /// <summary>
  /// Any exception from building the handle or from H() gives false.
  /// </summary>
  public static bool IsValidPath (string path)
  {
    try
    {
      return new FileHandle(path).H();
    }
    catch (Exception) { return false; }
  }

  /// <summary>
  /// If the named encoding cannot be obtained or the reader fails to build with it, a reader with
  /// StreamReader's default encoding is returned.
  /// </summary>
  public static System.IO.TextReader OpenReader (StreamWrapper stream, string encoding)
  {
		try {
			return new System.IO.StreamReader (stream, Encoding.GetEncoding (encoding));
		} catch {
			return new System.IO.StreamReader (stream);
    }
  }
}
