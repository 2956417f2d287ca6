/*
 * Removes terminal escape sequences from a byte stream and returns only the bytes outside them.
 * FilterInput copies plain runs to the output. An ESC byte (27) ends the current run and starts
 * buffering into sequence, and each later byte goes to HandleSequenceByte. HandleSequenceByte
 * decides whether that byte completes the sequence and passes a name to OnSequence. The buffer,
 * inEscape and inQuotes survive between FilterInput calls, so a sequence split across chunks is
 * finished by the next call, and one instance must see its chunks in stream order.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Transactions;

namespace DataProvider
{
   internal sealed class EscapeSequenceFilter
   {
      /// <summary>
      /// Example: for A, ESC, [, K, B the run A is copied when the ESC arrives, and [ and K are
      /// buffered. K completes the sequence, so segmentStart becomes 4, and the final copy adds B,
      /// giving A B. Sequence bytes and the ESC itself never reach the output.
      /// </summary>
      public byte[] FilterInput(byte[] data)
      {
         ByteBuffer output = new ByteBuffer();
         // segmentStart indexes the current data only. If a sequence is still open from the
         // previous chunk, the bytes up to its end are skipped because segmentStart later jumps
         // past them.
         segmentStart = 0;
         for (int index = 0; index < data.Length; index++)
         {
            // Inside a sequence every byte, even another ESC, is buffered and checked rather than
            // starting a new sequence.
            if (inEscape)
            {
               sequence.AppendByte(data[index]);
               if (HandleSequenceByte(data[index]))
               {
                  segmentStart = index + 1;
                  ResetSequence(false);
               }
            }
            else if (data[index] == 27)
            {
               output.AppendRange(data, segmentStart, index);
               ResetSequence(true);
            }
         }
         // An unfinished sequence stays buffered, and nothing after its ESC is emitted until a
         // later call ends it.
         if (!inEscape)
         {
            output.AppendRange(data, segmentStart, data.Length);
         }
         return output.ToArray();
      }

      /// <summary>
      /// Returns true when value, already appended to the buffer, ends the sequence. Once byte 34
      /// turns inQuotes on, nothing ends the sequence until another 34 turns it off. Bytes with no
      /// case, such as digits other than 7 and 8, keep it open.
      /// </summary>
      private bool HandleSequenceByte(byte value)
      {
         if (value == 34)
         {
            inQuotes = !inQuotes;
         }
         if (inQuotes)
         {
            return false;
         }
         // Title-prefixed sequences are checked before the switch so that letters in the title
         // cannot end them; only byte 7 can.
         if (sequence.StartsWith(oscIconTitlePrefix) || sequence.StartsWith(oscWindowTitlePrefix))
         {
            return value == 7;
         }
         string name = "";
         // Each case is a final byte, and the strings it compares are whole buffered sequences
         // without the ESC. A handled final byte that matches none of its strings still ends the
         // sequence, under an "Unknown" name built from its text.
         switch (value)
         {
            case 99:
               if (SequenceEquals("c"))
               {
                  name = "Reset Device";
               }
               else if (SequenceEquals("[c"))
               {
                  name = "Query Device Code";
               }
               else if (HasNumericParameters())
               {
                  name = "Report Device Code";
               }
               break;
            case 110:
               if (SequenceEquals("[5n"))
               {
                  name = "Query Device Status";
               }
               if (SequenceEquals("[0n"))
               {
                  name = "Report Device OK";
               }
               if (SequenceEquals("[3n"))
               {
                  name = "Report Device Failure";
               }
               if (SequenceEquals("[6n"))
               {
                  name = "Query Cursor Position";
               }
               break;
            case 82:
               if (HasNumericParameters())
               {
                  name = "Report Cursor Position";
               }
               break;
            case 104:
               if (SequenceEquals("[7h"))
               {
                  name = "Enable Line Wrap";
               }
               else if (SequenceEquals("[?12h"))
               {
                  name = "Text Cursor Enable Blinking";
               }
               else if (SequenceEquals("[?25h"))
               {
                  name = "Text Cursor Enable Mode Show";
               }
               break;
            case 108:
               if (SequenceEquals("[7l"))
               {
                  name = "Disable Line Wrap";
               }
               else if (SequenceEquals("[?12l"))
               {
                  name = "Text Cursor Disable Blinking";
               }
               else if (SequenceEquals("[?25l"))
               {
                  name = "Text Cursor Enable Mode Hide";
               }
               break;
            case 40:
               if (SequenceEquals("("))
               {
                  name = "Font Set G0";
               }
               break;
            case 41:
               if (SequenceEquals(")"))
               {
                  name = "Font Set G1";
               }
               break;
            case 72:
               if (SequenceEquals("H"))
               {
                  name = "Set Tab";
               }
               else if (HasNumericParameters())
               {
                  name = "Cursor Home";
               }
               break;
            case 65:
               if (HasNumericParameters())
               {
                  name = "Cursor Up";
               }
               break;
            case 66:
               if (HasNumericParameters())
               {
                  name = "Cursor Down";
               }
               break;
            case 67:
               if (HasNumericParameters())
               {
                  name = "Cursor Forward";
               }
               break;
            case 68:
               if (SequenceEquals("D"))
               {
                  name = "Scroll Down";
               }
               else if (HasNumericParameters())
               {
                  name = "Cursor Backward";
               }
               break;
            case 102:
               if (HasNumericParameters())
               {
                  name = "Force Cursor Position";
               }
               break;
            case 115:
               if (SequenceEquals("[s"))
               {
                  name = "Save Cursor";
               }
               break;
            case 117:
               if (SequenceEquals("[u"))
               {
                  name = "Unsave Cursor";
               }
               break;
            // 55 and 56 also occur as parameter digits, so they end the sequence only when it is
            // exactly "7" or "8". In "[17m" the 7 keeps it open and m ends it.
            case 55:
               if (!SequenceEquals("7"))
               {
                  return false;
               }
               name = "Save Cursor & Attrs";
               break;
            case 56:
               if (!SequenceEquals("8"))
               {
                  return false;
               }
               name = "Restore Cursor & Attrs";
               break;
            case 114:
               if (SequenceEquals("[r"))
               {
                  name = "Scroll Screen";
               }
               else if (HasNumericParameters())
               {
                  name = "Scroll Screen";
               }
               break;
            case 77:
               if (SequenceEquals("M"))
               {
                  name = "Scroll Up";
               }
               break;
            case 103:
               if (SequenceEquals("[g"))
               {
                  name = "Clear Tab";
               }
               else if (SequenceEquals("[3g"))
               {
                  name = "Clear All Tabs";
               }
               break;
            case 75:
               if (SequenceEquals("[K"))
               {
                  name = "Erase End of Line";
               }
               else if (SequenceEquals("[1K"))
               {
                  name = "Erase Start of Line";
               }
               else if (SequenceEquals("[2K"))
               {
                  name = "Erase Line";
               }
               break;
            case 74:
               if (SequenceEquals("[J"))
               {
                  name = "Erase Down";
               }
               else if (SequenceEquals("[1J"))
               {
                  name = "Erase Up";
               }
               else if (SequenceEquals("[2J"))
               {
                  name = "Erase Screen";
               }
               break;
            case 105:
               if (SequenceEquals("[i"))
               {
                  name = "Print Screen";
               }
               else if (SequenceEquals("[1i"))
               {
                  name = "Print Line";
               }
               else if (SequenceEquals("[4i"))
               {
                  name = "Stop Print Log";
               }
               else if (SequenceEquals("[5i"))
               {
                  name = "Start Print Log";
               }
               break;
            case 112:
               break;
            case 109:
               if (HasNumericParameters())
               {
                  name = "Set Attribute Mode";
               }
               break;
            case 88:
               if (HasNumericParameters())
               {
                  name = "Erase Character";
               }
               break;
            default:
               return false;
         }
         if (name.Length == 0)
         {
            name = "Unknown Escape sequence '" + sequence.GetText() + "'";
         }
         OnSequence(name);
         return true;
      }

      /// <summary>
      /// The caller appends the current byte first, so bytes[0] always exists. Returns false unless
      /// that first byte is 91. Otherwise every later byte, the final one included, goes through
      /// StringHelper.yi, StringHelper.OF splits the result on ";", and the method returns true for
      /// at least one element.
      /// </summary>
      private bool HasNumericParameters()
      {
         byte[] bytes = sequence.ToArray();
         if (bytes[0] != 91)
         {
            return false;
         }
         string text = StringHelper.yi(bytes, 1, bytes.Length - 1);
         string[] parameters = StringHelper.OF(text, ";");
         return parameters.Length > 0;
      }

      private void OnSequence(string name)
      {
      }

      /// <summary>
      /// Unequal lengths return false before any conversion; otherwise StringHelper.Ox compares the
      /// buffer with StringHelper.wr's result for text.
      /// </summary>
      private bool SequenceEquals(string text)
      {
         if (sequence.Length() != text.Length)
         {
            return false;
         }
         byte[] current = sequence.ToArray();
         byte[] expected = StringHelper.wr(text);
         return StringHelper.Ox(current, expected);
      }

      /// <summary>
      /// Clearing inQuotes stops an unbalanced quote in one sequence from holding the next one
      /// open. escape is true when an ESC opens a sequence and false when one ends.
      /// </summary>
      private void ResetSequence(bool escape)
      {
         sequence.ResetCapacity();
         inEscape = escape;
         inQuotes = false;
      }

      /// <summary>
      /// Bytes of the open sequence after its ESC.
      /// </summary>
      private ByteBuffer sequence = new ByteBuffer();
      private bool inEscape = false;
      private int segmentStart = 0;
      private bool inQuotes = false;
      private static byte[] oscIconTitlePrefix = new byte[] { 93, 48, 59 };
      private static byte[] oscWindowTitlePrefix = new byte[] { 93, 50, 59 };
   }

}
