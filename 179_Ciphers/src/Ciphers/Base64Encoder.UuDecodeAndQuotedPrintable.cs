/*
 * Converts between byte streams and two text encodings: Decode turns uuencoded lines from
 * InputStream into bytes, and Encode writes InputStream's bytes as quoted-printable lines. Both
 * share InputBuffer, OutputBuffer, InputIndex and OutputIndex with the rest of the class. Decode
 * reads InputBuffer[0] before it reads the stream, so the caller must already have filled the
 * first 63-byte window. During Encode, EncodeLines ends each line and swaps OutputBuffer between
 * the two LineBuffers, which carries any text past the split over to the next line.
 */
using System;
using MelmeTro.core.j2cs;

namespace Ciphers {
   internal sealed partial class Base64Encoder : QueryConfigurator
   {
      internal void Decode()
      {
         int b, c, e, h, i, x;
         // p holds the first line's length. s is set by a later, shorter line or by an empty read,
         // and a further empty read with s set ends the loop.
         int p = 32767;
         bool s = false;
         try
         {
            // A length character of 96 marks the zero-length end line.
            while (InputBuffer[0] != 96)
            {
               // For example, 'M' (77) gives 45 bytes from 60 encoded characters.
               b = InputBuffer[0] - 32;
               if (b < p)
               {
                  if (p == 32767)
                  {
                     p = b;
                  }
                  else
                  {
                     s = true;
                  }
               }
               InputIndex = 1;
               OutputIndex = 0;
               // Each 4 characters of 6 bits give 3 bytes, and 96 counts as 0. Whole groups are
               // decoded, so up to two bytes past b may be built, but only b bytes are written.
               do
               {
                  c = InputBuffer[InputIndex++];
                  c = c == 96 ? 0 : c - 32;
                  e = InputBuffer[InputIndex++];
                  e = e == 96 ? 0 : e - 32;
                  OutputBuffer[OutputIndex++] = (byte)((c << 2) + (e >> 4));
                  h = InputBuffer[InputIndex++];
                  h = h == 96 ? 0 : h - 32;
                  OutputBuffer[OutputIndex++] = (byte)((e << 4) + (h >> 2));
                  i = InputBuffer[InputIndex++];
                  i = i == 96 ? 0 : i - 32;
                  OutputBuffer[OutputIndex++] = (byte)((h << 6) + i);
               }
               while (OutputIndex < b);
               OutputStream.Write(OutputBuffer, 0, b);
               if (InputBuffer[InputIndex] == 10)
               {
                  InputIndex++;
               }
               else if (InputBuffer[InputIndex] == 13 && InputBuffer[InputIndex + 1] == 10)
               {
                  InputIndex += 2;
               }
               // Moves the unread tail to the front of the 63-byte window, freeing InputIndex
               // bytes at its end for the refill.
               if (InputIndex < 63)
               {
                  GeneralHelpers.CopyArray(InputBuffer, InputIndex, InputBuffer, 0, 63 - InputIndex);
               }
               // A stream may return fewer bytes than asked before its end, so reading goes on
               // until the freed part of the window is full or the input ends.
               x = 0;
               int got = 1;
               while (x < InputIndex && got > 0)
               {
                  got = InputStream.Read(InputBuffer, 63 - InputIndex + x, InputIndex - x);
                  if (got > 0)
                  {
                     x += got;
                  }
               }
               UpdateProgress();
               if (x <= 0)
               {
                  if (s)
                  {
                     break;
                  }
                  s = true;
               }
            }
         }
         catch (Exception)
         {
            // Any failure, including running past the window, is rethrown as TextCodecException
            // with code 1.
            throw new TextCodecException(1, CertificateSlot.ResolveString(5L, 5, 417224020));
         }
      }

      private static bool IsValidByte(int b)
      {
         // Tab and printable ASCII are kept as they are, except '=' (61), which marks escapes and
         // soft breaks.
         return b == 9 || (b >= 32 && b <= 126 && b != 61);
      }

      private void EncodeLines()
      {
         int b = 75;
         // ActiveLine alternates between 0 and 1, so c is the buffer not currently in use.
         ActiveLine = 1 - ActiveLine;
         object c = LineBuffers[ActiveLine];
         // An empty line yields just CRLF.
         if (OutputIndex <= 0)
         {
            b = 0;
         }
         else if (OutputIndex <= 76)
         {
            b = OutputIndex;
            OutputIndex = 0;
            byte h = OutputBuffer[b - 1];
            // A line may not end in a space or tab, so that byte is written as '=' with two hex
            // digits.
            if (h == 32 || h == 9)
            {
               OutputBuffer[b - 1] = 61;
               OutputBuffer[b++] = (byte)HexDigitsUpper[h >> 4 & 15];
               OutputBuffer[b++] = (byte)HexDigitsUpper[h & 15];
            }
         }
         else
         {
            // The line is split before an escape that starts at 73 or later, and otherwise at 75.
            // With OutputIndex 78 and no '=' found, 75 bytes plus '=' and CRLF are written, and 3
            // bytes move on.
            for (int e = 73; e < OutputIndex - 2; e++)
            {
               if (OutputBuffer[e] == 61)
               {
                  b = e;
                  break;
               }
            }
            OutputIndex -= b;
            GeneralHelpers.CopyArray(OutputBuffer, b, c as byte[], 0, OutputIndex);
            OutputBuffer[b++] = 61;
         }
         OutputBuffer[b++] = 13;
         OutputBuffer[b++] = 10;
         OutputStream.Write(OutputBuffer, 0, b);
         OutputBuffer = c as byte[];
      }

      internal void Encode()
      {
         int b = InputStream.Read();
         // c equal to 10 means no byte is held back from a look-ahead.
         int c = 10;
         OutputIndex = 0;
         while (b != -1)
         {
            // A CR is checked against the next byte. CRLF becomes a hard line break, while any
            // other next byte stays in c and the CR is escaped.
            if (b == 13 && (c = InputStream.Read()) == 10)
            {
               UpdateProgress();
               this.EncodeLines();
               b = InputStream.Read();
               UpdateProgress();
               continue;
            }
            if (IsValidByte(b))
            {
               OutputBuffer[OutputIndex++] = (byte)b;
            }
            else
            {
               // For example, byte 200 gives '=' followed by the digits at indexes 12 and 8.
               OutputBuffer[OutputIndex++] = 61;
               OutputBuffer[OutputIndex++] = (byte)HexDigitsUpper[b >> 4 & 15];
               OutputBuffer[OutputIndex++] = (byte)HexDigitsUpper[b & 15];
            }
            if (OutputIndex > 76)
            {
               this.EncodeLines();
            }
            // Handles the byte held back after a lone CR first. If it is -1, the loop ends.
            if (c != 10)
            {
               b = c;
            }
            else
            {
               b = InputStream.Read();
            }
            UpdateProgress();
            c = 10;
         }
         if (OutputIndex > 0)
         {
            // A trailing space or tab of the last line is escaped too.
            byte h = OutputBuffer[OutputIndex - 1];
            if (h == 32 || h == 9)
            {
               OutputBuffer[OutputIndex - 1] = 61;
               OutputBuffer[OutputIndex++] = (byte)HexDigitsUpper[h >> 4 & 15];
               OutputBuffer[OutputIndex++] = (byte)HexDigitsUpper[h & 15];
               if (OutputIndex > 76)
               {
                  this.EncodeLines();
               }
            }
            // This also writes the tail that EncodeLines carried over.
            OutputStream.Write(OutputBuffer, 0, OutputIndex);
         }
      }

      internal void ConvertHexStream()
      {
         this.ConvertHexStream(false);
      }
   }
}
