/*
 * Steps through a precomputed set of regex matches over one input string and rebuilds that string
 * with every match replaced. AdvanceMatch moves a shared position (matchIndex, start, lastEnd,
 * appendPosition) that ReadSubstring, AppendReplacement and GetRemainder read, so it must load a
 * match before they use it. ReplaceAll drives the whole loop through AppendTail.
 */
using System;
using System.Text.RegularExpressions;

namespace Codec
{
internal sealed class MatchCursor
{
   private int matchIndex, appendPosition;
   private Match currentMatch;
   private Boolean found;
   private int lastEnd;
   private MatchCollection matches;
   private int start;
   private String input;
   public MatchCursor (String input,MatchCollection matches)
   {
      this.matches = matches;
      this.matchIndex = 0;
      this.currentMatch = (Match) null;
      this.start = 0;
      this.lastEnd = 0;
      this.appendPosition = 0;
      this.found = false;
      this.input = input;
      // Loads the first match at construction, so found tells at once whether the input has any
      // match; a null collection leaves it false.
      this.ResetCursor();
   }
   public bool IsMatchFound() {
      return found;
   }
   public bool AdvanceMatch() {
      bool b = false;
      if (matches == null)
         return b;
      b = (matchIndex < matches.Count);
      if (b) {
         currentMatch = matches[matchIndex++];
         // Taken before lastEnd moves, so it marks where the previous match ended; for input a1b2
         // and pattern \d the second match gives appendPosition 2, start 3, lastEnd 4.
         appendPosition = lastEnd;
         start = currentMatch.Index;
         lastEnd = start + currentMatch.Length;
      } else {
         currentMatch = null;
      }
      return b;
   }
   /// <summary>
   /// Call only while a match is current; after AdvanceMatch returns false currentMatch is null and
   /// this throws.
   /// </summary>
   public string GetGroupValue(int value)
   {
      object v=currentMatch.Groups[value].Value;
      return (string) v;
   }
   public void ResetCursor()
   {
      matchIndex=0;
      currentMatch = (Match) null;
      start = 0;
      lastEnd = 0;
      appendPosition=0;
      found = AdvanceMatch();
   }
   public string ReadSubstring()
   {
      object text=MelmeTro.core.j2cs.Converter.GetSubstring(input,appendPosition,start);
      return (String) text;
   }
   public void AppendReplacement(MelmeTro.core.j2cs.ByteBuffer sb1,String rep)
   {
      // Result expands substitution tokens such as $1 in rep against the current match.
      sb1.Append(currentMatch.Result(rep));
   }
   public string GetRemainder()
   {
      object text=MelmeTro.core.j2cs.Converter.GetSubstring(input,lastEnd);
      return (String) text;
   }
   public void AppendTail(MelmeTro.core.j2cs.ByteBuffer sb1,String rep)
   {
      ResetCursor();
      bool more = IsMatchFound();
      while (more) {
         sb1.Append(ReadSubstring());
         AppendReplacement(sb1,rep);
         more = AdvanceMatch();
      }
      sb1.Append(GetRemainder());
      // Resets again so the cursor is left back on the first match.
      ResetCursor();
   }
   public String ReplaceAll(string rep) {
      MelmeTro.core.j2cs.ByteBuffer sb1 = new MelmeTro.core.j2cs.ByteBuffer();
      AppendTail(sb1,rep);
      return (String) sb1.ToString();
 }
   internal sealed class CursorState
   {
      internal string Pattern;
      internal string Input;
      internal string Replacement;
      internal int Position;
      internal MelmeTro.core.j2cs.JavaVector Buffer;
      internal bool IsDone;
      internal CursorState()
      {
      }
   }
}
}
