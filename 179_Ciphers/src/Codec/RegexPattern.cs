/*
 * Turns integer flags into RegexOptions and hands the Regex.Matches result for an input to a new
 * MatchCursor; FindGroupValue chains the two into one replace-all.
 */
using System;
using System.Text.RegularExpressions;

namespace Codec
{
internal sealed class RegexPattern
{
   private RegexOptions options = RegexOptions.None;
   private String pattern;
   public RegexPattern (String pattern): this (pattern,0)
   {
   }
public RegexPattern (String pattern,int flags) {
      options = RegexOptions.None;
      // Bit 1 takes precedence over bit 2: flags 3 yields Singleline only, and Multiline is set
      // just when bit 1 is clear.
      if ((flags & 1)==1) {
         options |= RegexOptions.Singleline;
      }
      else if ((flags & 2)==2) {
         options |= RegexOptions.Multiline;
      }
      if ((flags & 4)==4) {
         options |= RegexOptions.IgnoreCase;
      }
      options |= RegexOptions.CultureInvariant;
      this.pattern = pattern;
   }
   public MatchCursor Search(String s)
   {
      return new MatchCursor(s, Regex.Matches(s, pattern, options));
   }

   public static String FindGroupValue(String content,String regex,String replacement)
   {
      object reg = new RegexPattern(regex);
      MatchCursor cursor = ((RegexPattern)reg).Search(content);
      // With no match the content is returned unchanged.
      string result = cursor.IsMatchFound() ? cursor.ReplaceAll(replacement) : content;
      return result ;
 }
}
}
