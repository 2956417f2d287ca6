/*
 * Encodes header text into folded lines and decodes encoded words back into text. EncodeWords
 * groups the words of the text by the charset their characters need and passes each group to
 * AppendEncoded. AppendEncoded writes plain groups word by word and other groups as
 * =?charset?B?data?= chunks, and each piece goes through AppendFolded to keep lines within the
 * limit. DecodeWords first expands =?charset?encoding?data?= words and then decodes ISO-2022-JP
 * escape runs in the result. An instance holds a mode, a charset and an encoding name that pick
 * the charset for the conversion helpers, and SetMode and Reset overwrite the last two.
 */
namespace DataProvider;

using System;


internal sealed class MimeHeaderEncoder : StringHelper
{
  private static ItemList supportedCharsets;

  static MimeHeaderEncoder ()
  {
    supportedCharsets = new ItemList();
    supportedCharsets.Add((object) "");
    supportedCharsets.Add((object) "US-ASCII");
  }

  private int mode = 0;
  private ItemList charsets = new ItemList();
  /// <summary>
  /// A null charset makes ParseCharsetParam return at once; null and empty both send the decode
  /// helpers to their StringHelper fallback.
  /// </summary>
  private string charset = null;
  private string encodingName = null;

  public MimeHeaderEncoder () : this(true) {}
  /// <summary>
  /// With false, SetMode is not called, so mode is 0 but charsets stays empty, unlike after
  /// SetMode(0); with true, mode 1 is chosen only when StringHelper.W().CodePage is 932.
  /// </summary>
  public MimeHeaderEncoder (bool useSystemCodePage)
  {
    if (useSystemCodePage)
      SetMode(StringHelper.W().CodePage == 932 ? 1 : 0);
  }

  internal void SetMode (int newMode)
  {
    if (newMode < 0 || newMode >= 2)
      newMode = 0;
    mode = newMode;

    // The clamped mode always reaches one of the two cases, so every call also resets charset and
    // encoding name.
    charsets = new ItemList();
    switch (newMode)
    {
      case 0:
        encodingName = charset = null;
        charsets.Add((object) "");
        charsets.Add((object) "US-ASCII");
        break;
      case 1:
        encodingName = "ISO-2022-JP";
        charset = "";
        charsets.Add((object) "");
        charsets.Add((object) "US-ASCII");
        charsets.Add((object) "ISO-2022-JP");
        break;
    }
  }

  internal int GetMode ()
  {
    return mode;
  }

  internal void Reset ()
  {
    SetMode(mode);
  }

  /// <summary>
  /// Appends "/encoding" only when the encoding name is non-empty and differs from the charset:
  /// charset "" with "ISO-2022-JP" gives "ISO-2022-JP", and "A" with "B" gives "A/B".
  /// </summary>
  internal string GetCharsetSpec ()
  {
    string spec = charset == null ? "" : charset;
    if (encodingName != null && encodingName.Length != 0 && !spec.Equals(encodingName))
    {
      if (spec.Length != 0)
        spec += "/";
      spec += encodingName;
    }

    return spec;
  }

  /// <summary>
  /// "A/B" sets charset "A" and encoding name "B"; with no slash both take the whole string.
  /// </summary>
  internal void ParseCharsetSpec (string spec)
  {
    if (spec == null)
      spec = "";

    int slash = spec.IndexOf("/", StringComparison.Ordinal);
    charset = slash == -1 ? spec : spec.Substring(0, slash);
    encodingName = slash == -1 ? spec : spec.Substring(slash + 1);
  }

  internal string GetCharset ()
  {
    return charset == null ? "" : charset;
  }

  internal void SetCharset (string value)
  {
    charset = value;
  }

  internal void SetEncodingName (string value)
  {
    encodingName = value == null ? "" : value;
  }

  internal string GetEncodingName ()
  {
    return encodingName == null ? "" : encodingName;
  }

  /// <summary>
  /// The mask keeps bits 7 to 15, so any non-ASCII char gives "UTF-8" and ASCII gives "".
  /// </summary>
  private static string CharsetFor (char ch)
  {
    return (ch & 0xff80) != 0 ? "UTF-8" : "";
  }

  internal string EncodeHeaderLine (string text, int maxLength)
  {
    return EncodeWords("", text, maxLength, "");
  }

  internal string EncodeHeaderWith (string prefix, string text, int maxLength)
  {
    return EncodeWords(prefix, text, maxLength, encodingName == null ? "" : encodingName);
  }

  /// <summary>
  /// Appends data and returns the current line's new length. Past maxLength, everything from the
  /// last EnvironmentInfo.m or X match moves to a new line after EnvironmentInfo.fhy, and the moved
  /// tail's length is returned. If only spaces and tabs lie between that match and a preceding CR
  /// or LF, nothing moves.
  /// </summary>
  private static int AppendFolded (ByteBuffer buffer, byte[] data, int lineLength, int maxLength)
  {
    buffer.Append(data);
    lineLength += data.Length;
    if (lineLength > maxLength)
    {
      int breakAt = System.Math.Max(buffer.LastIndexOfBytes(EnvironmentInfo.m), buffer.LastIndexOfBytes(EnvironmentInfo.X));
      for (int pos = breakAt - 1; pos > 0; pos--)
      {
        byte b = buffer.ByteAt(pos);
        if (b == 10 || b == 13)
          return lineLength;
        if (b != 9 && b != 32)
          break;
      }

      byte[] tail = buffer.SliceFrom(breakAt);
      buffer.RemoveFrom(breakAt).Append(EnvironmentInfo.fhy).Append(tail);
      lineLength = tail.Length;
    }

    return lineLength;
  }

  private static void AppendEncoded (ByteBuffer buffer, string text, string textCharset, string previousCharset, int maxLength)
  {
    // Adding 2 to the last EnvironmentInfo.fhy index gives the start of the current line; a
    // missing match gives -1 + 2 = 1, reset to 0, so the whole buffer then counts as the current
    // line.
    int lineLength = buffer.LastIndexOfBytes(EnvironmentInfo.fhy) + 2;
    if (lineLength == 1)
      lineLength = 0;
    lineLength = buffer.Length() - lineLength;

    if (textCharset.Equals("") || textCharset.Equals("US-ASCII"))
    {
      // For ASCII, the text is only folded at whitespace.
      TextBuilder2 word = new TextBuilder2();
      // Each whitespace char flushes the word before it and starts the next, so words reach
      // AppendFolded with their leading whitespace.
      for (int pos = 0; pos < text.Length; pos++)
      {
        char ch = text[pos];
        if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')
        {
          lineLength = AppendFolded(buffer, StringHelper.wr(word.d()), lineLength, maxLength);
          word = new TextBuilder2("" + ch);
        }
        else
          word.byu(ch);
      }
      AppendFolded(buffer, StringHelper.wr(word.d()), lineLength, maxLength);
    }
    else
    {
      ByteBuffer encoded = new ByteBuffer();
      BerBuffer encoder = new BerBuffer(null, new Object());
      encoder.m(1);
      encoder.KN(false);
      int pos = 0;
      // After a plain segment, a leading space or tab is written raw; otherwise the encoded bytes
      // start with EnvironmentInfo.m.
      if (previousCharset.Equals(""))
      {
        char ch = text[pos];

        if (ch == ' ' || ch == '\t')
        {
          pos++;
          lineLength = AppendFolded(buffer, new byte[] {(byte) ch}, lineLength, maxLength); // Spaces cannot have encoding.
        }
      }
      else
      {
        encoded.AssignBytes(EnvironmentInfo.m);
      }

      byte[] head = StringHelper.wr("=?" + textCharset + "?B?"), tail = StringHelper.wr("?=");
      int overhead = head.Length + tail.Length;
      // Removes 4 plus the head and tail bytes and scales by 3/4, as base64 turns 3 bytes into 4:
      // a limit of 76 with overhead 12 gives (76 - 4 - 12) * 3 / 4 = 45.
      maxLength = (maxLength - 4 - overhead) * 3 / 4;
      while (pos < text.Length)
      {
        try
        {
          // Under 16 units left, room is measured from the last EnvironmentInfo.m or X match
          // instead, and if still under 16 a full line of maxLength - 1 is used.
          int room = maxLength - lineLength;
          if (room < 16)
          {
            int lastBreak = System.Math.Max(buffer.LastIndexOfBytes(EnvironmentInfo.m),
              buffer.LastIndexOfBytes(EnvironmentInfo.X));
            room = maxLength - (buffer.Length() - lastBreak);
          }
          if (room < 16)
            room = maxLength - 1;

          // With room 45 and pos 0, (45 * 3 / 4) / 2 = 16, less 2 while text continues, so the
          // chunk is 14 chars; the last chunk ends at the end of text.
          int next = (room * 3 / 4) / 2 + pos;
          if (next > text.Length)
            next = text.Length;
          else
            next -= 2;

          encoder.C(StringHelper.sk(text.Substring(pos, next - pos), textCharset));
          encoder.Ky(2);
          byte[] data = encoder.beM();

          encoded.AppendRange(head, 0, head.Length);
          encoded.AppendRange(data, 0, data.Length);
          encoded.AppendRange(tail, 0, tail.Length);
          // Only chunks followed by more text get EnvironmentInfo.fhy, so the last one does not.
          if (next < text.Length)
            encoded.AppendRange(EnvironmentInfo.fhy, 0, EnvironmentInfo.fhy.Length);
          
          // An exception in the try ends the loop instead of retrying the same chunk.
          lineLength = AppendFolded(buffer, encoded.ToArray(), lineLength, maxLength);
          pos    = next;
          encoded.AssignBytes(EnvironmentInfo.m);
        }
        catch (Exception) { break; }
      }
    }
  }

  /// <summary>
  /// Words collect in pending while their characters fit the current segment charset; a change
  /// flushes pending through AppendEncoded and starts a new segment. With a non-empty charsetName
  /// the first non-ASCII char moves the segment to that name; with an empty one it moves to UTF-8.
  /// No branch moves a segment back to plain, so only an unescaped quote, which flushes and resets
  /// all charsets, ends an encoded run.
  /// </summary>
  public static string EncodeWords (string prefix, string text, int maxLength, string charsetName)
  {
    ByteBuffer buffer = new ByteBuffer();
    buffer.AppendText(prefix);

    string pending = "", word = "", wordCharset = "", segmentCharset = "", previousCharset = "";
    for (int pos = 0; pos < text.Length; pos++)
    {
      char ch = text[pos];

      // Remove newlines.
      if (ch == '\r' || ch == '\n')
        ch = ' ';

      if (ch == ' ' || ch == '\t')
      {
        pending += word;
        word = "" + ch;
        wordCharset = "";
      }
      else if (ch == '"')
      {
        // A quote after a backslash stays in the word; any other quote flushes pending and the
        // word, then writes the quote as plain text.
        if (!word.ToString().EndsWith("\\", StringComparison.Ordinal))
        {
          pending += word;
          if (pending.Length > 0)
            AppendEncoded(buffer, "" + pending, segmentCharset, previousCharset, maxLength);
          pending = "";
          AppendEncoded(buffer, "\"", "", segmentCharset, maxLength);
          previousCharset = segmentCharset = wordCharset = word = "";
        }
        else
        {
          word += ch;
        }
      }
      else
      {
        // For "ab é" with an empty charsetName, "ab" is flushed as plain when é arrives, and " é"
        // becomes a UTF-8 segment whose leading space AppendEncoded writes raw.
        string chCharset = CharsetFor(ch);
        if (!chCharset.Equals(wordCharset))
        {
          if (chCharset.Equals(segmentCharset))
            wordCharset = chCharset;
          else if (!segmentCharset.Equals(charsetName) && charsetName.Length > 0)
          {
            if (pending.Length > 0)
              AppendEncoded(buffer, "" + pending, segmentCharset, previousCharset, maxLength);
            pending = "";
            previousCharset = segmentCharset;
            wordCharset = segmentCharset = charsetName;
          }
          else if (!chCharset.Equals("") && charsetName.Length == 0)
          {
            if (pending.Length > 0)
              AppendEncoded(buffer, "" + pending, segmentCharset, previousCharset, maxLength);
            pending = "";
            previousCharset = segmentCharset;
            wordCharset = segmentCharset = chCharset;
          }
        }
        word += ch;
      }
    }

    pending += word;
    AppendEncoded(buffer, "" + pending, segmentCharset, previousCharset, maxLength);
    return StringHelper.rG(buffer.ToArray());
  }

  internal string DecodeHeader (string text)
  {
    return DecodeWords(text);
  }

  /// <summary>
  /// Text between encoded words is copied but trimmed once the result is non-empty, so whitespace
  /// between adjacent words drops out; a word that throws while decoding is left out.
  /// </summary>
  public static string DecodeWords (string text)
  {
    string result = "";
    int pos = 0;
    BerBuffer decoder = new BerBuffer(null, new Object());
    for (;;)
    {
      int start = text.IndexOf("=?", pos, StringComparison.Ordinal);
      if (start == -1)
        break;

      start += 2;
      int end = text.IndexOf("?=", start, StringComparison.Ordinal);
      if (end == -1)
        break;

      string plain = text.Substring(pos, start - 2 - pos);
      result += result.Length > 0 ? plain.Trim() : plain;

      int charsetEnd = text.IndexOf("?", start, StringComparison.Ordinal);
      if (charsetEnd == -1)
        break;

      string wordCharset = text.Substring(start, charsetEnd - start);

      charsetEnd++;
      int encodingEnd = text.IndexOf("?", charsetEnd, StringComparison.Ordinal);
      if (encodingEnd == -1)
        break;

      string encoding = text.Substring(charsetEnd, encodingEnd - charsetEnd);

      encodingEnd++;
      pos = text.IndexOf("?=", encodingEnd, StringComparison.Ordinal);
      // Without a closing ?= after the encoding, pos returns to the =? so the rest is appended as
      // it stands.
      if (pos == -1)
      {
        pos = start - 2;
        break;
      }

      string data = text.Substring(encodingEnd, pos - encodingEnd);
      try
      {
        // Mode 2 covers every encoding for which StringHelper.sj(encoding, "b") is false; its
        // underscores become spaces first, as in the RFC 2047 Q form.
        int decodeMode = StringHelper.sj(encoding, "b") ? 1 : 2;
        if (decodeMode == 2)
        {
          data = data.Replace('_', ' ');
        }

        decoder.I(StringHelper.wr(data));
        decoder.m(decodeMode);

        decoder.Ky(1);
        result += StringHelper.sT(decoder.beJ(), wordCharset);
      }
      catch (Exception) {}

      pos += 2;
      if (text.IndexOf(" ", pos, StringComparison.Ordinal) == pos)
        pos++;
    }
    result += text.Substring(pos);

    // Second pass: each run from ESC $@ or ESC $B up to ESC (B or ESC (J is decoded as
    // ISO-2022-JP. The text in front of each run is copied into the result as it is.
    text = "";
    int escapeEnd;
    for (escapeEnd = 0;;)
    {
      pos = result.IndexOf("\x1b$@", escapeEnd, StringComparison.Ordinal);
      if (pos == -1)
        pos = result.IndexOf("\x1b$B", escapeEnd, StringComparison.Ordinal);
      if (pos == -1)
        break;
      text += result.Substring(escapeEnd, pos - escapeEnd);
      
      escapeEnd = result.IndexOf("\x1b(B", pos, StringComparison.Ordinal);
      if (escapeEnd == -1)
        escapeEnd = result.IndexOf("\x1b(J", pos, StringComparison.Ordinal);
      // An unterminated run ends the pass, and escapeEnd is set to its start so it and all after
      // it are copied unchanged.
      if (escapeEnd == -1)
      {
        escapeEnd = pos;
        break;
      }
      escapeEnd += 3;

      try
      {
          text += StringHelper.sT(StringHelper.wr(result.Substring(pos, escapeEnd - pos)), "ISO-2022-JP");
      }
      catch (Exception) {}
    }

    if (escapeEnd >= 0 && escapeEnd < result.Length)
      text += result.Substring(escapeEnd);

    return text.Trim();
  }

  internal string DecodeSegment (byte[] data, int offset, int count)
  {
    return charset != null && charset.Length > 0 ? StringHelper.n(data, offset, count, charset) : StringHelper.yO(data, offset, count);
  }

  internal string DecodeText (byte[] data)
  {
    return charset != null && charset.Length > 0 ? StringHelper.sT(data, charset) : StringHelper.rf(data);
  }

  internal byte[] GetBytes (string text)
  {
    return encodingName != null && encodingName.Length > 0 ? StringHelper.sk(text, encodingName) : StringHelper.rZ(text);
  }

  /// <summary>
  /// For text/plain; charset="ISO-8859-1"; format=flowed, the value runs to the next semicolon, is
  /// trimmed and loses one leading and one trailing quote, giving ISO-8859-1 before
  /// StringHelper.rA.
  /// </summary>
  internal void ParseCharsetParam (string contentType)
  {
    if (charset == null)
      return;

    int i = contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("charset", StringComparison.Ordinal);
    if (i == -1)
      return;
    i = contentType.IndexOf("=", i, StringComparison.Ordinal);
    if (i == -1)
      return;

    int start = i + 1;
    i = contentType.IndexOf(";", start, StringComparison.Ordinal);
    charset = i == -1 ? contentType.Substring(start) : contentType.Substring(start, i - start);
    charset = charset.Trim();
    if (charset.StartsWith("\"", StringComparison.Ordinal) || charset.StartsWith("'", StringComparison.Ordinal))
      charset = charset.Substring(1);
    if (charset.EndsWith("\"", StringComparison.Ordinal) || charset.EndsWith("'", StringComparison.Ordinal))
      charset = charset.Substring(0, charset.Length - 1);
    charset = StringHelper.rA(charset);
  }

  /// <summary>
  /// Doubles a dot at the start of the data and after every LF, as dot stuffing requires.
  /// IndexOfFrom &gt;= 0 also stuffs a match at position 0, such as data starting with LF and a dot.
  /// </summary>
  internal static ByteBuffer DotStuff (ByteBuffer data)
  {
    int pos = 0;

    ByteBuffer output = new ByteBuffer(), result;

    // Double every dot that starts a line.
    byte[] dot = StringHelper.wr("."), lineDot = StringHelper.wr("\n.");
    // ".a\n.b" becomes "..\n..b": the leading dot is doubled here, and the loop copies up to each
    // \n., appends \n.. and resumes after it.
    if (data.IndexOfBytes(dot) == 0)
    {
      output.Append(dot).Append(dot);
      pos = 1;
    }
    for (int found;(found = data.IndexOfFrom(lineDot, pos)) >= 0; pos = found + 2)
      output.Append(data.Slice(pos, found)).Append(lineDot).Append(dot);
    result = output.Append(data.Slice(pos, data.Length()));

    return result;
  }
}
