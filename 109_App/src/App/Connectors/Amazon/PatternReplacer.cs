/*
 * Wraps .NET Regex: integer flag bits become RegexOptions, FindMatches runs Regex.Matches on the
 * input and passes the input and result to RegexMatches, and ReplacePattern uses this with flags
 * 0.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Connectors.Amazon
{
    sealed class PatternReplacer
    {
        RegexOptions options=RegexOptions.None;
        String pattern="";

        public PatternReplacer(String patternText) : this(patternText,0)
        {
        }
        
        public PatternReplacer(String patternText,int flags)
        {
            options=RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 give Singleline without Multiline, and flags 7
            // give Singleline with IgnoreCase.
            if((flags&1)==1){
                options|=RegexOptions.Singleline;
            }else if((flags&2)==2){
                options|=RegexOptions.Multiline;
            }
            if((flags&4)==4){
                options|=RegexOptions.IgnoreCase;
            }
            // Added for every flags value, so IgnoreCase matching does not follow the current
            // culture.
            options|=RegexOptions.CultureInvariant;
            pattern=patternText;
        }
        
        public RegexMatches FindMatches(String input)
        {
            RegexMatches matches=new RegexMatches(input,Regex.Matches(input,pattern,options));
            return matches;
        }

        public static String ReplacePattern(String input,String patternText,String replacement)
        {
            // With flags 0 the options are only CultureInvariant.
            PatternReplacer replacer=new PatternReplacer(patternText,0);
            RegexMatches matches=replacer.FindMatches(input);
            String result;
            // When s() is false the same input string is returned.
            if(!matches.s()){
                result=input;
            }else{
                result=matches.V(replacement);
            }
            return result;
        }
    }
}
