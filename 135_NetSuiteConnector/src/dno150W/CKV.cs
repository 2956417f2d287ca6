/*
 * Holds a regex pattern with options built from integer flags, and E runs it over an input string,
 * passing the input and every match to a new CKW.
 */
using System;using System.Text.RegularExpressions;
namespace dno150W{internal sealed class CKV
{public CKV(string pattern):this(pattern,0){}private RegexOptions options=RegexOptions.None;private string patternText="";
/// <summary>
/// Bit 1 takes precedence over bit 2, so flags 3 yields Singleline without Multiline; bit 4 adds
/// IgnoreCase, and CultureInvariant is always set.
/// </summary>
public CKV(string pattern, int flags){options=RegexOptions.None;if((flags&1)==1){options|=RegexOptions.Singleline;}
else if((flags&2)==2){options|=RegexOptions.Multiline;}if((flags&4)==4){options|=RegexOptions.IgnoreCase;}options|=
RegexOptions.CultureInvariant;patternText=pattern;}public CKW E(string input){CKW result=new CKW(input,Regex.Matches(input,patternText,options));return result;}}}
