/*
 * Holds internal helpers, each standing alone apart from calls into Job and a few small buffer and
 * list types. Joe keeps a charset mode with decode and encode charset names, routes byte/string
 * conversions through them, and its static p decodes header text built from "=?charset?enc?text?="
 * words plus ISO-2022-JP escape runs. JoZ wraps clock, array copy, monitor, DNS, socket endpoint
 * and dictionary calls, with locking done on SyncRoot. JqJ walks a regex MatchCollection built
 * elsewhere to produce replaced text, JqM fronts a Jqk byte buffer, Jqq holds one non-null string,
 * and JqS matches shell-style wildcard patterns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading;

using EvdeFen.Raldebex.AmazonDynamoDB;
using lanmeTia;

namespace lanmeTia
{
  internal sealed class Joe : Job
  {
    /// <summary>
    /// Filled by the static constructor with an empty name and US-ASCII, the same two entries S
    /// puts first in the per-instance list.
    /// </summary>
    private static US defaultCharsets;
    /// <summary>
    /// Either 0 or 1; S folds any other value to 0.
    /// </summary>
    private int mode;
    /// <summary>
    /// A null or empty decode or encode name makes j, R and l use Job's default conversions instead
    /// of a named charset.
    /// </summary>
    private string decodeCharset;
    private string encodeCharset;
    static Joe()
    {
      defaultCharsets = new US();
      defaultCharsets.Add("");
      defaultCharsets.Add("US-ASCII");
    }
    private US charsets = new US();
    /// <summary>
    /// With initialize false no mode is applied: mode stays 0, charsets is an empty list and both
    /// charset fields stay null.
    /// </summary>
    public Joe(bool initialize)
    {
      if (initialize)
      {
        // A code page of 932 reported by Job.v() selects mode 1; any other code page selects mode
        // 0.
        if (Job.v().CodePage == 932)
          S(1);
        else
          S(0);
      }
    }
    public Joe() : this(true)
    {
    }
    internal void S(int value)
    {
      // Out-of-range input is not rejected but becomes mode 0, so S(-1) and S(5) both act like
      // S(0).
      mode = (value < 0 || value >= 2) ? 0 : value;
      // A fresh list replaces the old one, so entries from an earlier call do not carry over.
      charsets = new US();
      switch (mode)
      {
        case 0:
          encodeCharset = decodeCharset = null;
          charsets.Add("");
          charsets.Add("US-ASCII");
          break;
        case 1:
          // Mode 1 encodes to ISO-2022-JP but leaves decoding on the default path, since an empty
          // decode name is treated like null.
          encodeCharset = "ISO-2022-JP";
          decodeCharset = "";
          charsets.Add("");
          charsets.Add("US-ASCII");
          charsets.Add("ISO-2022-JP");
          break;
      }
    }
    internal int l()
    {
      int result = mode;
      return result;
    }
    internal string U()
    {
      // Joins the two names as "decode/encode" only when they differ; for example decode "" with
      // encode "ISO-2022-JP" gives "ISO-2022-JP", while "UTF-8" with "ISO-2022-JP" gives
      // "UTF-8/ISO-2022-JP".
      string result = (decodeCharset == null) ? "" : decodeCharset;
      if (encodeCharset != null && encodeCharset.Length > 0 && !result.Equals(encodeCharset))
      {
        if (result.Length > 0)
          result += "/";
        result += encodeCharset;
      }
      return result;
    }
    /// <summary>
    /// Reverses U: a value without "/" sets both names to it, "A/B" splits at the first slash, and
    /// null clears both to "".
    /// </summary>
    internal void K(string value)
    {
      if (value == null)
        value = "";
      int slash = value.IndexOf("/", StringComparison.Ordinal);
      decodeCharset = (slash == -1) ? value : Job.S(value, 0, slash);
      encodeCharset = (slash == -1) ? value : Job.oQ(value, slash + 1);
    }
    internal string W()
    {
      string result = (decodeCharset == null) ? "" : decodeCharset;
      return result;
    }
    internal void t(string value)
    {
      decodeCharset = value;
    }
    /// <summary>
    /// Unlike t, which keeps null, this stores "" for null; l treats both the same way.
    /// </summary>
    internal void B(string value)
    {
      encodeCharset = value == null ? "" : value;
    }
    /// <summary>
    /// Decodes each "=?charset?encoding?text?=" word in turn, keeping the plain text between words,
    /// which is trimmed once anything has been appended, then converts raw ISO-2022-JP escape runs
    /// in the result and trims the final string.
    /// </summary>
    public static string p(string input)
    {
      string decoded = "";
      int start, charsetEnd, encodingEnd;
      int pos = 0;
      tS decoder = new tS(null, new object());
      while (true)
      {
        start = input.IndexOf("=?", pos, StringComparison.Ordinal);
        if (start == -1)
          break;
        start += 2;
        // Only checks that a closing marker exists somewhere; the real end of the word is found
        // after the encoding field below.
        int close = input.IndexOf("?=", start, StringComparison.Ordinal);
        if (close == -1)
          break;
        string plain = Job.S(input, pos, start - 2);
        decoded += decoded.Length > 0 ? plain.Trim() : plain;
        charsetEnd = input.IndexOf("?", start, StringComparison.Ordinal);
        if (charsetEnd == -1)
          break;
        string charset = Job.S(input, start, charsetEnd);
        charsetEnd++;
        encodingEnd = input.IndexOf("?", charsetEnd, StringComparison.Ordinal);
        if (encodingEnd == -1)
          break;
        string encoding = Job.S(input, charsetEnd, encodingEnd);
        encodingEnd++;
        // If no "?=" follows the encoding field, pos goes back to the "=?" so the unfinished word
        // is appended unchanged after the loop.
        pos = input.IndexOf("?=", encodingEnd, StringComparison.Ordinal);
        if (pos == -1)
        {
          pos = start - 2;
          break;
        }
        string text = Job.S(input, encodingEnd, pos);
        try
        {
          // Mode 1 is used when Job.ov matches the encoding letter with "b"; every other letter
          // takes mode 2, which first turns underscores into spaces.
          int encodingMode = Job.ov(encoding, "b") ? 1 : 2;
          if (encodingMode == 2)
            text = text.Replace('_', ' ');
          decoder.A(Job.oU(text));
          decoder.N(encodingMode);
          decoder.UR(1);
          decoded += Job.oF(decoder.f(), charset);
        }
        catch (Exception) {}
        // Steps over "?=" and one following space, so the space between two adjacent encoded words
        // does not appear in the output.
        pos += 2;
        if (input.IndexOf(" ", pos, StringComparison.Ordinal) == pos)
          pos++;
      }
      decoded += Job.oQ(input, pos);
      String output = "";
      int end = 0;
      while (true)
      {
        // A run starts at ESC $ @ or ESC $ B and ends after the next ESC ( B or ESC ( J; each
        // whole run, escapes included, is converted with ISO-2022-JP.
        start = decoded.IndexOf("\u001B$@", end, StringComparison.Ordinal);
        if (start == -1)
          start = decoded.IndexOf("\u001B$B", end, StringComparison.Ordinal);
        if (start == -1)
          break;
        output += Job.S(decoded, end, start);
        end = decoded.IndexOf("\u001B(B", start, StringComparison.Ordinal);
        if (end == -1)
          end = decoded.IndexOf("\u001B(J", start, StringComparison.Ordinal);
        // A run with no closing escape ends the scan, and the text from its start is appended
        // unconverted below.
        if (end == -1)
        {
          end = start;
          break;
        }
        end += 3;
        try
        {
          output += Job.oF(Job.oU(Job.S(decoded, start, end)), "ISO-2022-JP");
        }
        catch (Exception) {}
      }
      // Appends what follows the last run; with no run at all end is still 0, so all of decoded is
      // copied.
      if (end >= 0 && end < decoded.Length)
        output += Job.oQ(decoded, end);
      String result = output.Trim();
      return result;
    }
    /// <summary>
    /// Decodes count bytes from offset with the decode charset when one is named, otherwise with
    /// Job.Qr.
    /// </summary>
    internal string j(byte[] data, int offset, int count)
    {
      string result = (decodeCharset != null && decodeCharset.Length > 0) ? Job.t(data, offset, count, decodeCharset) : Job.Qr(data, offset, count);
      return result;
    }
    internal string R(byte[] data)
    {
      string result = (decodeCharset != null && decodeCharset.Length > 0) ? Job.oF(data, decodeCharset) : Job.oi(data);
      return result;
    }
    internal byte[] l(string text)
    {
      // Encodes with the encode charset when one is named, otherwise with Job.om.
      byte[] result = (encodeCharset != null && encodeCharset.Length > 0) ? Job.oh(text, encodeCharset) : Job.om(text);
      return result;
    }
  }
  internal sealed class JoZ
  {
    public static long v()
    {
      // Subtracts the tick count of the Unix epoch and divides by 10000 ticks per millisecond,
      // giving milliseconds since the epoch in UTC.
      long millis = (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
      return millis;
    }
    public static void S(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
    {
      Array.Copy(source, sourceIndex, destination, destinationIndex, length);
    }
    public static Thread R()
    {
      Thread thread = Thread.CurrentThread;
      return thread;
    }
    /// <summary>
    /// Monitor.PulseAll and Monitor.Wait both require the caller to hold the lock on monitor, or
    /// they throw SynchronizationLockException.
    /// </summary>
    public static void l(object monitor)
    {
      Monitor.PulseAll(monitor);
    }
    public static void l(object monitor, int timeout)
    {
      Monitor.Wait(monitor, timeout);
    }
    public static string j()
    {
      string hostName = System.Net.Dns.GetHostName();
      return hostName;
    }
    public static bool W(System.Net.IPAddress address)
    {
      bool isV6 = address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
      return isV6;
    }
    /// <summary>
    /// Returns the first address of the requested family in DNS order; a failed lookup is wrapped
    /// in Ze, and having no address of that family throws Ze with code 0.
    /// </summary>
    public static System.Net.IPAddress O(string host, bool ipv6)
    {
      System.Net.IPAddress[] addresses = null;
      try
      {
        addresses = System.Net.Dns.GetHostAddresses(host);
      }
      catch (Exception ex)
      {
        throw new Ze(ex);
      }
      for (int i = 0; i < addresses.Length; i++)
      {
        if (ipv6 && W(addresses[i]))
        {
          return addresses[i];
        }
        if (!ipv6 && !W(addresses[i]))
        {
          return addresses[i];
        }
      }
      throw new Ze(0, "Could not detect an IPv" + (ipv6 ? "6" : "4") + " address for hostname \"" + host + "\".");
    }
    public static string v(string host, bool ipv6)
    {
      string address = O(host, ipv6).ToString();
      return address;
    }
    /// <summary>
    /// Returns every address as text; a failed lookup or an empty result gives a one-element array
    /// holding "".
    /// </summary>
    public static string[] U(string host)
    {
      string[] result = new string[] { "" };
      try
      {
        System.Net.IPAddress[] addresses = null;
        addresses = System.Net.Dns.GetHostAddresses(host);
        if (addresses.Length > 0)
        {
          result = new string[addresses.Length];
        }
        for (int i = 0; i < addresses.Length; i++)
        {
          result[i] = addresses[i].ToString();
        }
      }
      catch (Exception)
      {
        result = new string[] { "" };
      }
      return result;
    }
    /// <summary>
    /// Access is serialized only against other code that also locks this dictionary's SyncRoot.
    /// </summary>
    public static object x(IDictionary dictionary, object key)
    {
      lock (dictionary.SyncRoot)
      {
        object value = dictionary[key];
        return value;
      }
    }
    public static void x(IDictionary dictionary, object key, object value)
    {
      lock (dictionary.SyncRoot)
      {
        dictionary[key] = value;
      }
    }
    public static bool A(IDictionary dictionary, object key)
    {
      lock (dictionary.SyncRoot)
      {
        bool contains = dictionary.Contains(key);
        return contains;
      }
    }
    /// <summary>
    /// A Hashtable is cloned so enumerating its keys is not disturbed by later changes to the
    /// original; other dictionary types are enumerated directly.
    /// </summary>
    public static IEnumerator m(IDictionary dictionary)
    {
      if (dictionary is Hashtable)
        dictionary = (IDictionary) ((Hashtable) dictionary).Clone();
      IEnumerator keys = j(dictionary.Keys);
      return keys;
    }
    public static IEnumerator j(ICollection collection)
    {
      IEnumerator enumerator = collection.GetEnumerator();
      return enumerator;
    }
    public static int v(IDictionary dictionary)
    {
      int count = dictionary.Count;
      return count;
    }
    /// <summary>
    /// The four endpoint helpers return 0 or "" when the socket or the needed endpoint is null, and
    /// otherwise cast the endpoint to IPEndPoint.
    /// </summary>
    public static int K(System.Net.Sockets.Socket socket)
    {
      int port;
      if (socket == null)
        port = 0;
      else if (socket.LocalEndPoint == null)
        port = 0;
      else
        port = ((System.Net.IPEndPoint) socket.LocalEndPoint).Port;
      return port;
    }
    public static string H(System.Net.Sockets.Socket socket)
    {
      string address;
      if (socket == null)
        address = "";
      else if (socket.LocalEndPoint == null)
        address = "";
      else
        address = ((System.Net.IPEndPoint) socket.LocalEndPoint).Address.ToString();
      return address;
    }
    public static string O(System.Net.Sockets.Socket socket)
    {
      string address;
      if (socket == null || socket.RemoteEndPoint == null)
        address = "";
      else
        address = ((System.Net.IPEndPoint) socket.RemoteEndPoint).Address.ToString();
      return address;
    }
    public static int f(System.Net.Sockets.Socket socket)
    {
      int port;
      if (socket == null || socket.RemoteEndPoint == null)
        port = 0;
      else
        port = ((System.Net.IPEndPoint) socket.RemoteEndPoint).Port;
      return port;
    }
    /// <summary>
    /// If the encoding name cannot be resolved, the reader falls back to StreamReader's default,
    /// UTF-8.
    /// </summary>
    public static TextReader W(Ul stream, string encoding)
    {
      try
      {
        return new StreamReader((Stream) stream, System.Text.Encoding.GetEncoding(encoding));
      }
      catch
      {
        return new StreamReader((Stream) stream);
      }
    }
  }
  /// <summary>
  /// Steps through matches of a pattern over input; lastEnd keeps the previous match's end so the
  /// gap before the current match can be read.
  /// </summary>
  internal sealed class JqJ
  {
    private System.Text.RegularExpressions.MatchCollection matches = null;
    private int matchIndex = 0;
    private System.Text.RegularExpressions.Match current = null;
    private int matchStart = 0;
    private int matchEnd = 0;
    private int lastEnd = 0;
    /// <summary>
    /// True when the collection has at least one match; set by R, which the constructor calls.
    /// </summary>
    private bool hasMatch = false;
    private string input = "";
    public JqJ(string text, System.Text.RegularExpressions.MatchCollection collection)
    {
      input = text;
      matches = collection;
      R();
    }
    public bool E()
    {
      bool result = this.hasMatch;
      return result;
    }
    /// <summary>
    /// Advances to the next match and returns false when none remain, which also clears current.
    /// </summary>
    public bool p()
    {
      bool found = false;
      if (matches != null)
      {
        found = matchIndex < matches.Count;
        if (found)
        {
          current = matches[matchIndex++];
          lastEnd = matchEnd;
          matchStart = current.Index;
          matchEnd = matchStart + current.Length;
        }
        else
          current = null;
      }
      return found;
    }
    /// <summary>
    /// Valid only while current is set, that is after a p call that returned true.
    /// </summary>
    public string D(int group)
    {
      string value = current.Groups[group].Value;
      return value;
    }
    public void R()
    {
      matchIndex = 0;
      current = null;
      matchStart = 0;
      matchEnd = 0;
      lastEnd = 0;
      this.hasMatch = p();
    }
    public string D()
    {
      string text = Job.S(input, lastEnd, matchStart);
      return text;
    }
    /// <summary>
    /// Match.Result expands substitutions such as $1 in replacement against the current match.
    /// </summary>
    public void y(Jqb builder, string replacement)
    {
      builder.VF(current.Result(replacement));
    }
    public string S()
    {
      string text = Job.oQ(input, matchEnd);
      return text;
    }
    /// <summary>
    /// Writes the gap before each match and its replacement, then the tail after the last match,
    /// and finally resets to the first match. For input "a1b2c" with matches "1" and "2" and
    /// replacement "#", it appends "a", "#", "b", "#", "c". The do-while expects at least one
    /// match, which p(string) ensures through hasMatch.
    /// </summary>
    public void I(Jqb builder, string replacement)
    {
      R();
      do
      {
        builder.VF(this.D());
        y(builder, replacement);
      } while (p());
      builder.VF(S());
      R();
    }
    public string p(string replacement)
    {
      if (!hasMatch)
      {
        return input;
      }
      Jqb builder = new Jqb();
      I(builder, replacement);
      string result = builder.C();
      return result;
    }
  }
  /// <summary>
  /// Each int-returning method returns 0; passing null to q or G clears the buffer instead of
  /// adding data.
  /// </summary>
  internal sealed class JqM
  {
    private Jqk buffer;
    public JqM()
    {
      buffer = new Jqk();
    }
    public int m(byte[] data)
    {
      if (data != null)
      {
        buffer.f(data);
      }
      return 0;
    }
    /// <summary>
    /// Adds length bytes from the start of data; a length of zero or less leaves the buffer
    /// unchanged.
    /// </summary>
    public int H(byte[] data, int length)
    {
      if (length > 0)
        buffer.K(data, 0, length);
      return 0;
    }
    public int q(byte[] data)
    {
      if (data == null)
        return this.t();

      buffer.l(data);
      return 0;
    }
    public int f(byte[] data, int length)
    {
      int result = G(data, 0, length);
      return result;
    }
    public int G(byte[] data, int offset, int length)
    {
      if (data == null)
        return this.t();

      if (length >= 0)
        buffer.B(data, offset, length);
      return 0;
    }
    /// <summary>
    /// Only the low eight bits of the char are stored.
    /// </summary>
    public int E(char value)
    {
      buffer.E((byte) value);
      return 0;
    }
    public int O(byte value)
    {
      buffer.E(value);
      return 0;
    }
    public int p(int start, int end)
    {
      buffer.l(buffer.l(start, end));
      return 0;
    }
    public bool K(string value)
    {
      if (value == null)
        value = "";
      bool equal = G().Equals(value);
      return equal;
    }
    /// <summary>
    /// Job.oi turns the buffer bytes into text; K and Equals compare against this text.
    /// </summary>
    public string G()
    {
      string text = Job.oi(buffer.S());
      return text;
    }
    public byte[] B()
    {
      byte[] data = buffer.S();
      return data;
    }
    public byte[] W()
    {
      byte[] data = buffer.x();
      return data;
    }
    public int t()
    {
      buffer.v();
      return 0;
    }
    public int S()
    {
      int length = buffer.t();
      return length;
    }
    public byte[] l(int index)
    {
      // An index outside the current length gives null rather than an exception.
      byte[] data = (index >= 0 && index < S()) ? buffer.Wd(index) : null;
      return data;
    }
    /// <summary>
    /// An index at or past the end gives '\0'.
    /// </summary>
    public char G(int index)
    {
      char value;
      if (index < buffer.t())
        value = (char) buffer.WI(index);
      else
        value = '\0';
      return value;
    }
    /// <summary>
    /// Cuts the buffer to length through p(0, length), or pads it with spaces; a 3-byte buffer with
    /// z(5) gains two spaces.
    /// </summary>
    public int z(int length)
    {
      if (buffer.t() == length)
        return 0;
      if (buffer.t() > length)
        return p(0, length);

      for (int i = buffer.t(); i < length; i++)
        E(' ');
      return 0;
    }
    /// <summary>
    /// Same as z but pads with zero bytes, since a new byte array is zero-filled, and shortens
    /// through Wo.
    /// </summary>
    public void mi(int length)
    {
      if (buffer.t() == length)
        return;
      if (buffer.t() > length)
        buffer.Wo(length);
      else
        buffer.f(new byte[length - buffer.t()]);
    }
    /// <summary>
    /// An index past the end is clamped to the current length.
    /// </summary>
    public int mm(int index)
    {
      if (index > buffer.t())
        index = buffer.t();
      buffer.l(buffer.Wd(index));
      return 0;
    }
    /// <summary>
    /// A string compares by decoded text, so a buffer holding "abc" equals "abc"; any other object
    /// uses reference equality.
    /// </summary>
    public override bool Equals(object other)
    {
      bool result = other is string;
      if (result)
        result = K((string)other);
      else
        result = base.Equals(other);
      return result;
    }
    public override int GetHashCode()
    {
      int hash = base.GetHashCode();
      return hash;
    }
  }
  /// <summary>
  /// A null assigned through S is stored as "", so N never sees null.
  /// </summary>
  internal sealed class Jqq
  {
    public int N()
    {
      int length = value.Length;
      return length;
    }
    public int B()
    {
      value = "";
      return 0;
    }
    public string v()
    {
      string result = value;
      return result;
    }
    public int S(string text)
    {
      value = text == null ? "" : text;
      return 0;
    }
    private string value = "";
  }
  /// <summary>
  /// Glob matching: '*' matches any run, '?' one character, '[...]' a set of characters or ranges,
  /// and '\' escapes the next character. uo is case-sensitive and l can ignore case.
  /// </summary>
  internal sealed class JqS
  {
    public static bool uo(string text, string pattern)
    {
      bool matched = v(text.ToCharArray(), 0, pattern.ToCharArray(), 0);
      return matched;
    }
    public static bool l(string text, string pattern, bool ignoreCase)
    {
      bool matched = U(text.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
      return matched;
    }
    public static bool v(char[] text, int textPos, char[] pattern, int patternPos)
    {
      bool matched = U(text, textPos, pattern, patternPos, false);
      return matched;
    }
    public static bool U(char[] text, int textPos, char[] pattern, int patternPos, bool ignoreCase)
    {
      while (true)
      {
        // When the pattern is used up, it matches only if the text is used up too.
        if (pattern.Length == patternPos)
        {
          if (text.Length == textPos)
            return true;
          else
            return false;
        }
        // Text is exhausted, and only '*' can still match nothing.
        if (text.Length == textPos && pattern[patternPos] != '*')
        {
          return false;
        }

        // A trailing '*' matches the rest. Otherwise the remaining pattern is tried at each later
        // text position; "a*c" against "abbc" fails at the two b's and succeeds at "c".
        if (pattern[patternPos] == '*')
        {
          patternPos++;
          if (pattern.Length == patternPos)
            return true;

          while (true)
          {
            if (U(text, textPos, pattern, patternPos, ignoreCase))
              return true;

            if (text.Length == textPos)
              return false;

            textPos++;
          }
        }
        else if (pattern[patternPos] == '?')
        {
          patternPos++;
          textPos++;
        }
        else if (pattern[patternPos] == '[')
        {
          patternPos++;
          while (true)
          {
            // Running into ']' or the end of the pattern without a member matching means the
            // character is not in the set.
            if (pattern.Length == patternPos || pattern[patternPos] == ']')
              return false;
            if (pattern[patternPos] == text[textPos])
            {
              break;
            }
            // A range matches in either order, so "[a-z]" and "[z-a]" both accept "m".
            if (patternPos + 1 < pattern.Length && pattern[patternPos + 1] == '-')
            {
              if (pattern.Length <= patternPos + 2)
                return false;

              char rangeEnd = pattern[patternPos + 2];
              if (pattern[patternPos] <= text[textPos] && rangeEnd >= text[textPos])
              {
                break;
              }
              if (pattern[patternPos] >= text[textPos] && rangeEnd <= text[textPos])
              {
                break;
              }
              patternPos += 2;
            }
            patternPos++;
          }
          // Skips to the closing ']'; if there is none, patternPos lands at the end, so "[ab"
          // matches "a".
          while (true)
          {
            if (pattern.Length == patternPos)
            {
              patternPos--;
              break;
            }
            if (pattern[patternPos] == ']')
              break;
            patternPos++;
          }
          patternPos++;
          textPos++;
        }
        else
        {
          // A trailing backslash with nothing to escape fails the match.
          if (pattern[patternPos] == '\\')
          {
            patternPos++;
            if (pattern.Length == patternPos)
              return false;
          }

          char expected = pattern[patternPos];
          char actual = text[textPos];
          // Both characters are upper-cased with the invariant culture, so the comparison does not
          // depend on the current culture.
          if (ignoreCase)
          {
            expected = char.ToUpper(expected, System.Globalization.CultureInfo.InvariantCulture);
            actual = char.ToUpper(actual, System.Globalization.CultureInfo.InvariantCulture);
          }

          if (expected != actual)
            return false;
          patternPos++;
          textPos++;
        }
      }
    }
  }
}
