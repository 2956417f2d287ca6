/*
 * Decodes a byte stream that arrives in arbitrary chunks into characters and hands each decoded
 * run to an ICharWriter. Decode feeds the System.Text.Decoder without flushing, so a multibyte
 * sequence split across chunks is finished on a later call. Bytes the loop did not take are kept
 * in pendingBytes and offered first on the next call. Flush ends the stream, and Emit can swap
 * U+FFFD for a chosen character before each hand-off.
 */
using System;
using System.Text;

namespace DataProvider
{
  internal sealed class ChunkDecoder
  {
    private ICharWriter output;
    private System.Text.Decoder decoder;
    /// <summary>
    /// Holds the bytes of the previous Decode call that the loop did not consume, or null when all
    /// of them were taken.
    /// </summary>
    private byte[] pendingBytes;
    private char[] chars;
    /// <summary>
    /// '\0' means no substitution takes place; HasReplacement tests for it.
    /// </summary>
    private char replacementChar;

    public ChunkDecoder(string encodingName, ICharWriter writer) : this(4096, encodingName, null, writer)
    {
    }

    public ChunkDecoder(int bufferSize, ICharWriter writer) : this(bufferSize, "utf-8", null, writer)
    {
    }

    public ChunkDecoder(int bufferSize, string encodingName, string replacement, ICharWriter writer)
    {
      output = writer;
      // Without a replacement string, invalid bytes make Convert throw DecoderFallbackException
      // instead of producing characters.
      bool flag = !(string.IsNullOrEmpty(replacement));
      if (!flag)
      {
        decoder = System.Text.Encoding.GetEncoding(StringUtil.xd(encodingName), new System.Text.EncoderExceptionFallback(), new System.Text.DecoderExceptionFallback()).GetDecoder();
      }
      else 
      {
        decoder = System.Text.Encoding.GetEncoding(StringUtil.xd(encodingName), new System.Text.EncoderExceptionFallback(), new System.Text.DecoderReplacementFallback(replacement)).GetDecoder();
      }

      chars = new char[bufferSize];
      // replacementChar is set only when StringUtil.tN(encodingName, "utf-8") is true and a
      // replacement was given. Only the first character of the replacement is used.
      flag = !StringUtil.tN(encodingName, "utf-8") || string.IsNullOrEmpty(replacement);
      if (!flag)
      {
        replacementChar = replacement[0];
      }
    }

    public void Decode(byte[] bytes, int offset, int count)
    {
      int remaining;
      bool completed;
      int bytesUsed, charsUsed;
      bool flag = !(pendingBytes == null);
      if (flag)
      {
        DecodePending();
      }

      remaining = count;
      completed = false;
      // Each pass yields at most chars.Length characters, so a large chunk takes several passes.
      // offset and remaining track how much input is left.
      while (!completed && remaining > 0)
      {
        bytesUsed = 0;
        charsUsed = 0;
        decoder.Convert(bytes, offset, remaining, chars, 0, chars.Length, false, out bytesUsed, out charsUsed, out completed);
        offset += bytesUsed;
        remaining -= bytesUsed;
        Emit(charsUsed);
      }

      flag = !(remaining > 0);
      if (flag)
      {
        pendingBytes = null;
        return;
      }

      // The unconsumed tail is copied so that it can be fed in before the next chunk's bytes.
      pendingBytes = new byte[remaining];
      Array.Copy(bytes, offset, pendingBytes, 0, remaining);
    }

    public void Flush(bool discard)
    {
      byte[] empty;
      bool completed;
      int bytesUsed, charsUsed;
      bool flag = !discard;
      if (!flag)
      {
        pendingBytes = null;
      }
      else 
      {
        empty = new byte[0];
        completed = false;
        // Passing flush=true with no input makes the decoder emit what it still holds from an
        // incomplete sequence.
        decoder.Convert(empty, 0, 0, chars, 0, chars.Length, true, out bytesUsed, out charsUsed, out completed);
        Emit(charsUsed);
      }
    }

    private bool HasReplacement()
    {
      bool result = !(replacementChar == '\0');
      return result;
    }

    private void DecodePending()
    {
      bool completed = false;
      int bytesUsed, charsUsed;
      decoder.Convert(pendingBytes, 0, pendingBytes.Length, chars, 0, chars.Length, false, out bytesUsed, out charsUsed, out completed);
      Emit(charsUsed);
    }

    private void Emit(int count)
    {
      int index;
      bool flag = output == null || !(count > 0);
      if (!flag)
      {
        index = 0;
        // The same chars array is refilled by every Convert, so only its first count entries are
        // valid when it is handed to ProcessBuffer.
        while (HasReplacement() && index < count)
        {
          flag = !(chars[index] == '\uFFFD');
          if (!flag)
          {
            chars[index] = replacementChar;
          }

          index++;
        }

        output.ProcessBuffer(chars, 0, count);
      }
    }
  }
}
