/*
 * Implements a family of attribute formatters. Each one has a Describe method that returns a fixed
 * rsb:info XML string documenting its title, namespace prefix, inputs and output. Classes derived
 * from AttributeFormatterBase or SingleAttributeFormatterBase transform one attribute value
 * through Format(value, args). Classes implementing IFormatter directly work on the whole values
 * array through Evaluate; the expression, working-directory and chart formatters take this route.
 * The formatters share no state: each call reads positional parameters, applies a default for any
 * missing one, and returns a string or throws CacheException or ProtocolException. The empty
 * subclasses inherit a formatter unchanged, so the same behavior is available under a second type.
 */
using System;
using System.IO;
using System.Globalization;
using System.Windows.Forms;

namespace CodeMessages {
/// <summary>
/// Formats a numeric attribute with a chosen number of decimal places, using the .NET "N" numeric
/// format under en-US conventions.
/// </summary>
internal class DecimalFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    // Describe returns a constant that Format never reads, so editing this text changes only the
    // documented help, not the behavior.
    string info="<rsb:info title='[rss:attr | decimal([integer_count])]' desc='Returns the numeric value formatted as a decimal number.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed. Default is 2.' default='2'/><output desc='The original value formated as decimal.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    // Two places is the default when no argument is given, and 2 is also passed to StringUtil.H as
    // its second argument when args[0] is read.
    int places=2;
    double number;
    System.Globalization.NumberFormatInfo format;
    string result;
    // flag is true when args is null or empty, so args[0] is read only when it exists.
    bool flag=args==null || !(args.Length>0);
    if (!flag) {
      places=StringUtil.H(args[0], 2);
    }
    number=StringUtil.j(value, 0.0);
    // A new en-US CultureInfo built without user overrides is writable. Setting
    // NumberDecimalDigits on it therefore touches no shared culture, and the separators do not
    // depend on the machine's locale.
    format=new System.Globalization.CultureInfo("en-US", false).NumberFormat;
    // A negative places value is skipped, so NumberDecimalDigits keeps the culture default rather
    // than being assigned a value the property rejects.
    flag=places<0;
    if (!flag) {
      format.NumberDecimalDigits=places;
    }
    // If StringUtil.j yields 1234.5 and args is ["3"], "N" gives "1,234.500". With no args it
    // gives "1,234.50", grouping thousands with commas.
    result=number.ToString("N", format);
    return result; }
}

/// <summary>
/// Picks a result by whether the attribute value is null, so an empty string counts as existing.
/// </summary>
internal class DefaultIfMissingFormatter : SingleAttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | def([notexists][, exists])]' desc='Checks for the existence of an attribute and returns the specified parameter value if it does not.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='notexists'    desc='The optional value to return if the attribute value does not exist.' default=''/><input name='exists' desc='The optional value to return if the original attribute exists. If not specified, the original value of the attribute is returned.'/><output desc='Returns the first parameter if the attribute does not exist, the second parameter if it does.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    // existsValue is args[1] when present and otherwise the attribute itself. It is computed
    // before the null test but used only when value is non-null.
    string existsValue=args.Length<2 ? value : args[1];
    string result;
    bool flag=value!=null;
    if(!flag){
      // With no parameters, a null value becomes the empty string. For example, value null with
      // args ["n/a"] gives "n/a"; value "x" with ["n/a","yes"] gives "yes"; value "x" with ["n/a"]
      // gives "x".
      result=args.Length<1 ? "" : args[0];
    }else{
      result=existsValue;
    }
    return result; }
}

/// <summary>
/// Returns the directory part of a path. It tries StringUtil.U first and falls back to splitting at
/// the last separator only when that call throws.
/// </summary>
internal class DirectoryNameFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the directory name from the path represented by the attribute value.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The directory name.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    int separatorIndex;
    string directory, result;
    // When StringUtil.SB(value) is true, the result is empty and no path work is attempted.
    bool flag=!StringUtil.SB(value);
    if(!flag){
      result="";
    }else{
      try{
        result=StringUtil.U(value);
      }catch(System.Exception){
        // Taking the larger of the two LastIndexOf results finds whichever separator, backslash or
        // forward slash, comes last, so mixed separators work. A result of -1 means neither
        // occurs.
        separatorIndex=System.Math.Max(value.LastIndexOf("\\"), value.LastIndexOf("/"));
        directory=value;
        flag=separatorIndex<0;
        if (!flag) {
          // With a separator, directory becomes JsonUtil.t(value, 0, separatorIndex). Without one,
          // the whole value is kept as the directory.
          directory=JsonUtil.t(value, 0, separatorIndex);
        }
        // A fallback result of exactly "." or ".." is reported as the empty string instead of
        // being returned.
        flag=!directory.Equals("..") && !directory.Equals(".");
        if(!flag){
          result="";
        }else{
          result=directory;
        }
      }
    }
    return result; }
}

/// <summary>
/// Adds no members, so it formats exactly like DirectoryNameFormatter.
/// </summary>
internal class DirectoryNameAlias : DirectoryNameFormatter {
}

/// <summary>
/// Maps a directory path to one of two caller-chosen strings by the outcome of three StringUtil
/// checks.
/// </summary>
internal class DirectoryExistsFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | direxists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the directory exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the directory exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the directory does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    // The "true" and "false" defaults apply by position, so passing only ifexist still leaves
    // ifnotexist as "false".
    string ifExist=args!=null && args.Length>0 ? args[0] : "true";
    string ifNotExist=args!=null && args.Length>1 ? args[1] : "false";
    string result;
    // flag is SB || !JE || !D. The ifexist value is therefore returned only when SB is false and
    // both JE and D are true; any other combination gives ifnotexist.
    bool flag=StringUtil.SB(value) || !StringUtil.JE(value) || !StringUtil.D(value);
    if(!flag){
      result=ifExist;
    }else{
      result=ifNotExist;
    }
    return result; }
}

/// <summary>
/// Divides the numeric attribute by a parameter, defaulting to halving it.
/// </summary>
internal class DivideFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"([value])]' desc='Returns the result of dividing the numeric attribute value by the specified value of the parameter.'><ns prefix=Math             name=http://schemas.example/formatters/math /><input name='value' desc='The optional numeric value to divide the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of dividing the numeric attribute value with the specified parameter value.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    double dividend=StringUtil.j(value, 0.0);
    // 2 is the divisor when there are no arguments, and 2.0 is also the second argument to
    // StringUtil.j when args[0] is read.
    double divisor=2.0;
    string result;
    bool flag=args==null || !(args.Length>0);
    if (!flag) {
      divisor=StringUtil.j(args[0], 2.0);
    }
    // The division is done in double arithmetic, so a zero divisor yields infinity or NaN instead
    // of throwing before StringUtil.SM formats it. For example, value "9" with no args passes 4.5
    // to SM.
    result=StringUtil.SM(dividend/divisor);
    return result; }
}

/// <summary>
/// Adds no members, so it divides exactly like DivideFormatter.
/// </summary>
internal class DivideAlias : DivideFormatter {
}

/// <summary>
/// Substitutes a required replacement when the attribute value has zero length.
/// </summary>
internal class EmptyFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | empty(value)]' desc='Returns the specified value if the attribute value is empty, otherwise the original attribute value.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='value'      desc='The value that will be used if the attribute is empty.' required='true' /><output desc='The result of the empty comparison.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string result;
    // The replacement is mandatory: with no parameters, CacheException is thrown even when the
    // value is non-empty and would be returned unchanged.
    bool flag=args.Length>=1;
    if(!flag){
      throw new CacheException(StringUtil.TD(this), "You must set one parameter.");
    }
    // Only a zero-length value is replaced. Whitespace counts as content, so "  " is returned as
    // is.
    flag=value.Length>0;
    if(!flag){
      result=args[0];
    }else{
      result=value;
    }
    return result; }
}

/// <summary>
/// Tests the attribute's ending and returns one of two strings, defaulting to "true" and "false".
/// </summary>
internal class EndsWithFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | endswith(substring[, iftrue][, iffalse])]' desc='Determines whether the attribute value ends with the specified parameter. Returns true (or iftrue) if the attribute ends with the value and false (or iffalse) if not.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='substring' desc='The string expected at the end.' required='true' /><input name='iftrue' desc='The optional value returned if the attribute value ends with the parameter value.' default= 'true' /><input name='iffalse' desc='The optional value returned if the attribute value does not end with the parameter value.' default= 'false' /><output desc='The string true/false or iftrue/iffalse as described.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string ifTrue, ifFalse, result;
    bool flag=args.Length>=1;
    if (!flag) {
      throw new CacheException(StringUtil.TD(this), "You must set at least one parameter.");
    }
    ifTrue=args!=null && args.Length>1 ? args[1] : "true";
    ifFalse=args!=null && args.Length>2 ? args[2] : "false";
    // string.EndsWith(string) compares case-sensitively under the current culture. For example,
    // value "report.csv" with args [".csv","yes"] gives "yes", while args [".CSV"] gives "false".
    result=value.EndsWith(args[0]) ? ifTrue : ifFalse;
    return result; }
}

/// <summary>
/// Compares the attribute with args[0] and returns one of two strings, defaulting to "true" and
/// "false".
/// </summary>
internal class EqualsCheckFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"(value[, ifequals][, ifnotequals])]' desc='Compares the attribute value with the first parameter value and returns true (or ifequals) if they are equal and false (or ifnotequals) if they are not.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='value' desc='The string to compare with the attribute value.' required='true' /><input name='ifequals' desc='The optional value returned if the attribute value equals the value represented by the first parameter.' default= 'true' /><input name='ifnotequals' desc='The optional value returned if the attribute value does not equal the value represented by the first parameter.' default= 'false' /><output desc='The string true/false or equals/notequals as described.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string ifEquals="true";
    string ifNotEquals="false";
    string result;
    bool flag=args.Length>=1;
    if(!flag){
      throw new CacheException(StringUtil.TD(this), "You must set at least one parameter.");
    }
    // Each optional result replaces its default only if its position exists. For example, args
    // ["a","same"] sets ifEquals and keeps ifNotEquals as "false".
    flag=args.Length<=1;
    if(!flag){
      ifEquals=args[1];
    }
    flag=args.Length<=2;
    if(!flag){
      ifNotEquals=args[2];
    }
    // string.Equals is an ordinal, case-sensitive comparison, so "Abc" against "abc" yields
    // ifNotEquals.
    result=value.Equals(args[0]) ? ifEquals : ifNotEquals;
    return result; }
}

/// <summary>
/// Inserts an escape character before each unpaired occurrence of a chosen character and leaves
/// already doubled occurrences collapsed or intact.
/// </summary>
internal class EscapeCharacterFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | escapecharacter(toescape, escapewith)]' desc='Escapes toescape with escapewith.'><ns prefix=HTML             name=http://schemas.example/formatters/html /><input name='toescape' desc='The character to escape.' required='true' /><input name='escapewith' desc='The character to escape the character.' required='true' /><output desc='The escaped string.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string result;
    char toEscape, escapeWith;
    bool flag=args.Length>=2;
    if(!flag){
      throw new CacheException(StringUtil.TD(this), "You passed an incorrect number of arguments to "+StringUtil.TD(this));
    }
    // Only the first character of each argument is used, so both must be non-empty. Longer
    // arguments are reduced to their first character.
    flag=args[0].Length>0 && args[1].Length>0;
    if (!flag) {
      throw new CacheException(StringUtil.TD(this), "You passed incorrect arguments to "+StringUtil.TD(this));
    }
    result="";
    toEscape=args[0][0];
    escapeWith=args[1][0];
    // Take toEscape '"' and escapeWith '\\'. Then a"b becomes a\"b and a""b becomes a"b. With both
    // set to '"', a"b becomes a""b and a""b stays a""b.
    for(int i=0; i<value.Length; ++i){
      if(value[i]!=toEscape){
        result=result+value[i];
      }else if(i+1<value.Length && value[i+1]==toEscape){
        // An already escaped pair: one copy, or both when escapeWith is toEscape.
        result=result+value[i];
        if(escapeWith==toEscape){
          result=result+value[i];
        }
        // Skipping the second character of the pair stops the loop from treating it as a fresh,
        // unescaped occurrence.
        ++i;
      }else{
        result=result+escapeWith;
        result=result+value[i];
      }
    }
    return result; }
}

/// <summary>
/// Replaces each tab with a run of spaces, using a width of 8 by default.
/// </summary>
internal class ExtendTabsFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | extendtabs([integer_width])]' desc='Replaces all tab characters found in the attribute value with spaces. If the tab size specified by the parameter is not given, a default tab size of 8 characters is used.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='width' desc='The optional tab width, defaults to 8 if not specified.' default='8' /><output desc='The original string value with tabs replaced by space characters.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    int width=8;
    string spaces;
    string result;
    bool flag=args==null || !(args.Length>0);
    if (!flag) {
      // The width read from args[0] goes through StringUtil.H, with 8 as its second argument.
      width=StringUtil.H(args[0], 8);
    }
    spaces="";
    // A width of zero or less leaves spaces empty, so tabs are deleted rather than expanded.
    for(int i=0; i<width; ++i){
      spaces=spaces+" ";
    }
    // Every tab becomes the same number of spaces regardless of its column, so "a\tb" with width 4
    // gives "a    b", not alignment to the next tab stop.
    result=value.Replace("\t", spaces);
    return result; }
}

/// <summary>
/// Evaluates the expression in args[0] through Expression.F(...).a(null); the values array is never
/// read.
/// </summary>
internal class ExpressionFormatter : IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | expr(expression)]' desc='Evaluates the mathematical expression.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='expression' desc='The expression.'/><output desc='The value of the expression.'/></rsb:info>";
    return info;}
 public string Evaluate(string[] values, string[] args) {
    string expression, message;
    string result;
    bool flag=args.Length>=1;
    if(!flag){
      throw new CacheException(StringUtil.TD(this), "You must set one parameter.");
    }
    expression=args[0];
    // When StringUtil.SB(expression) is true, the expression text itself is returned without any
    // evaluation.
    flag=!StringUtil.SB(expression);
    if(!flag){
      result=expression;
    }else{
      try{
        result=Expression.F(expression).a(null);
      }catch(ParseException e){
        message="Invalid expression syntax.";
        // For a positive error position, the message adds the expression between StringUtil.bhs
        // separators and then a caret. The loop pads position minus one spaces, so position 1
        // places the caret at the line start, treating the position as one-based.
        flag=e.GetPosition()<=0;
        if (!flag) {
          message=message+StringUtil.bhs+expression+StringUtil.bhs;
          for(int i=0; i<e.GetPosition()-1; ++i){
            message=message+" ";
          }
          message=message+"^";
        }
        // Parse failures become ProtocolException; any other exception from evaluation propagates
        // unchanged.
        throw new ProtocolException(message);
      }
    }
    return result; }
}

/// <summary>
/// Reports a file's creation time through DateParser, or an empty string when StringUtil.SB(value)
/// is true.
/// </summary>
internal class FileCreationTimeFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the creation time of the file represented by the attribute value.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The creation time of a file.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    DateParser date;
    System.IO.FileInfo file;
    string result;
    bool flag=!StringUtil.SB(value);
    if(!flag){
      result="";
    }else{
      // Constructing FileInfo does not require the file to exist. Strings that are not valid paths
      // throw here, and nothing in this method catches them.
      file=new System.IO.FileInfo(value);
      date=new DateParser(file.CreationTime);
      // The DateTime is wrapped in DateParser and rendered with the "s" specifier passed to z.
      result=date.z("s");
    }
    return result; }
}

/// <summary>
/// Adds no members, so it formats exactly like FileCreationTimeFormatter.
/// </summary>
internal class FileCreationTimeAlias : FileCreationTimeFormatter {
}

/// <summary>
/// Maps a file path to one of two caller-chosen strings, defaulting to "true" and "false".
/// </summary>
internal class FileExistsFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | fileexists([ifexist][, ifnotexist])]' desc='Returns true (or ifexist) if the file exists, false (or ifnotexist) otherwise.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><input name='ifexist' desc='The optional value returned if the file exists.' default= 'true' /><input name='ifnotexist' desc='The optional value returned if the file does not exist.' default= 'false' /><output desc='The string true/false or ifexist/ifnotexist as described.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string ifExist=args!=null && args.Length>0 ? args[0] : "true";
    string ifNotExist=args!=null && args.Length>1 ? args[1] : "false";
    string result;
    // ifexist is returned only when SB is false and D is true. Unlike the directory check, there
    // is no JE test here.
    bool flag=StringUtil.SB(value) || !StringUtil.D(value);
    if(!flag){
      result=ifExist;
    }else{
      result=ifNotExist;
    }
    return result; }
}

/// <summary>
/// Extracts the extension of a path, or returns an empty string when StringUtil.SB(value) is true.
/// </summary>
internal class FileExtensionFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the file extension from the path represented by the attribute value.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc=\"\"The extension of the file; i.e., '.htm'.\"\"/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string result;
    bool flag=!StringUtil.SB(value);
    if(!flag){
      result="";
    }else{
      // Path.GetExtension keeps the leading dot, returns only the last extension and gives an
      // empty string when there is none. For example, "a/b.tar.gz" gives ".gz".
      result=System.IO.Path.GetExtension(value);
    }
    return result; }
}

/// <summary>
/// Adds no members, so it formats exactly like FileExtensionFormatter.
/// </summary>
internal class FileExtensionAlias : FileExtensionFormatter {
}

/// <summary>
/// Reports a file's last modification time through DateParser, following the same steps as the
/// creation-time formatter.
/// </summary>
internal class FileLastWriteTimeFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the last modification time of the file represented by the attribute value.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The last modification time of a file.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    DateParser date;
    System.IO.FileInfo file;
    string result;
    bool flag=!StringUtil.SB(value);
    if(!flag){
      result="";
    }else{
      file=new System.IO.FileInfo(value);
      date=new DateParser(file.LastWriteTime);
      // The last write time is rendered with the same "s" specifier, so both time formatters
      // produce the same string shape.
      result=date.z("s");
    }
    return result; }
}

/// <summary>
/// Adds no members, so it formats exactly like FileLastWriteTimeFormatter.
/// </summary>
internal class FileLastWriteTimeAlias : FileLastWriteTimeFormatter {
}

/// <summary>
/// Extracts the final path segment, including its extension.
/// </summary>
internal class FileNameFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the file name from the path represented by the attribute value.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The name of the file including the file extension.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string result;
    // The name is extracted only when both SB and JE are false; otherwise the result is empty.
    bool flag=!StringUtil.SB(value) && !StringUtil.JE(value);
    if(!flag){
      result="";
    }else{
      // Path.GetFileName returns the text after the last separator, so a path ending in a
      // separator yields an empty string.
      result=System.IO.Path.GetFileName(value);
    }
    return result; }
}

/// <summary>
/// Adds no members, so it formats exactly like FileNameFormatter.
/// </summary>
internal class FileNameAlias : FileNameFormatter {
}

/// <summary>
/// Returns a file's size in bytes as decimal text, or an empty string when StringUtil.SB(value) is
/// true.
/// </summary>
internal class FileSizeFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the file size from the path represented by the attribute value.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The size of the file.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    System.IO.FileInfo file;
    string result;
    bool flag=!StringUtil.SB(value);
    if(!flag){
      result="";
    }else{
      file=new System.IO.FileInfo(value);
      // FileInfo.Length throws for a missing file or a directory, and the exception is not caught
      // here. The long is converted to text by string concatenation.
      result=""+file.Length;
    }
    return result; }
}

/// <summary>
/// Adds no members, so it formats exactly like FileSizeFormatter.
/// </summary>
internal class FileSizeAlias : FileSizeFormatter {
}

/// <summary>
/// Ignores both the attribute and the parameters.
/// </summary>
internal class CurrentFileTimeFormatter : SingleAttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this).ToLower()+"()]' desc='Returns the date and time for the current system file time.'><ns prefix='Date'           name=http://schemas.example/formatters/date /><output desc='Current system file time expressed as a date and time.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    // The result of DateParser.M() is rendered with the "file" specifier passed to z.
    string result=DateParser.M().z("file");
    return result; }
}

/// <summary>
/// Returns the first position of args[0] in the attribute, optionally starting later in the string.
/// </summary>
internal class IndexOfSubstringFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"(substring[, integer_startindex]) ]' desc='Returns the lowest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://schemas.example/formatters/string /><input name='substring' desc='The string to search for in the attribute value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' default='0' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    int startIndex;
    string result;
    bool flag=args.Length>=1;
    if(!flag){
      throw new CacheException(StringUtil.TD(this), "You must set at least one parameter.");
    }
    // The optional start index is read from args[1] through StringUtil.H, with 0 as its second
    // argument.
    startIndex=args.Length>1 ? StringUtil.H(args[1], 0) : 0;
    // Applying Min and then Max keeps startIndex within 0..Length-1, so IndexOf never gets an
    // out-of-range start. For "abc", 10 becomes 2 and -5 becomes 0. For an empty value, Min gives
    // -1 and Max lifts it back to 0.
    startIndex=System.Math.Min(startIndex, value.Length-1);
    startIndex=System.Math.Max(startIndex, 0);
    // IndexOf(string, int) compares under the current culture, and its int result, including -1
    // when nothing is found, goes to StringUtil.SE.
    result=StringUtil.SE(value.IndexOf(args[0], startIndex));
    return result; }
}

/// <summary>
/// Adds no members, so it behaves exactly like IndexOfSubstringFormatter.
/// </summary>
internal class IndexOfSubstringAlias : IndexOfSubstringFormatter {
}

/// <summary>
/// Parses the attribute as XML, selects nodes with the XPath in args[0], and joins their text with
/// a separator that defaults to a comma.
/// </summary>
internal class XPathFlattenFormatter : SingleAttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"(xpath[, separator])]' desc='Uses the XPath to flatten an XML string. A comma is used to separate the outputs by default, but this can be changed by specifying the third parameter.'><input name='xpath' desc='The XPath used to select the nodes. The value of the nodes selected is output in a token-separated list.' required='true'/><input name='separator' desc='The optional token used to separate the items in the flattened response. Default is a comma (,).' default=','/><output desc='Result of adding the specified parameter value to the attribute value.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    ObjectList values=new ObjectList();
    string separator=",";
    System.Xml.XmlDocument document;
    System.Xml.XmlNode root;
    System.Xml.XmlNodeList nodes;
    ObjectList wrapper;
    string joined, result;
    // When SB(value) is true or there are no parameters, parsing is skipped and the still-empty
    // values list is what reaches StringUtil.Cx.
    bool flag=StringUtil.SB(value) || !(args.Length>0);
    if (!flag) {
      flag=args.Length<=1;
      if(!flag){
        separator=args[1];
      }
      try{
        document=new System.Xml.XmlDocument();
        // A null XmlResolver keeps LoadXml from fetching external resources such as DTDs while
        // loading.
        document.XmlResolver=null;
        document.LoadXml(value);
        root=document.DocumentElement;
        // The XPath is evaluated with the document element as context node. Each selected node
        // contributes its InnerText, which includes the text of all its descendants.
        nodes=root.SelectNodes(args[0]);
        foreach(System.Xml.XmlNode node in nodes){
          values.Add(node.InnerText);
        }
      }catch(System.Exception e){
        // Any failure, such as malformed XML, an invalid XPath or an XPath that does not return a
        // node set, becomes a ProtocolException whose message ends with the XPath.
        throw new ProtocolException(StringUtil.Th(e)+" For xpath = "+args[0]);
      }
    }
    wrapper=new ObjectList();
    // The values list is wrapped as the single item of another list before being passed to
    // StringUtil.Cx together with the separator and false.
    wrapper.Add(values);
    joined=StringUtil.Cx(wrapper, separator, false);
    result=joined;
    return result; }
}

/// <summary>
/// Rounds the numeric attribute down to a whole number.
/// </summary>
internal class FloorFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the largest integer less than or equal to the numeric attribute value.'><ns prefix=Math             name=http://schemas.example/formatters/math /><output desc='The largest integer greater than or equal to the specified attribute value.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    // Math.Floor rounds toward negative infinity, so -2.5 gives -3 and 2.5 gives 2. The value
    // reaches Floor through StringUtil.j with 0.0 as its second argument.
    string result=StringUtil.SM(System.Math.Floor(StringUtil.j(value, 0.0)));
    return result; }
}

/// <summary>
/// Turns the attribute into a DateParser and renders it with an optional output format.
/// </summary>
internal class FromFileTimeFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | fromfiletime([outputformat])]' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://schemas.example/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='The filetime converted to a valid datetime string.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    try {
      DateParser date=StringUtil.CC(value, DateParser.M());
      // StringUtil.CC receives DateParser.M() as its second argument. The format passed to z is
      // args[0], or null when no parameter is given.
      return date.z(args!=null && args.Length>0 ? args[0] : null);
    }
    catch(System.Exception e){
      // Any exception from conversion or formatting is rethrown as CacheException carrying the
      // text from StringUtil.Th.
      throw new CacheException(StringUtil.TD(this), StringUtil.Th(e));
    }
}
}

/// <summary>
/// Resolves the attribute to a fully qualified path, or returns an empty string when
/// StringUtil.SB(value) is true.
/// </summary>
internal class AbsolutePathFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the absolute path for the specified path string.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The fully qualified location path.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string result;
    bool flag=!StringUtil.SB(value);
    if(!flag){
      result="";
    }else{
      // The value goes first through PathUtil.g and then through StringUtil.JM.
      result=StringUtil.JM(PathUtil.g(value));
    }
    return result; }
}

/// <summary>
/// Adds no members, so it formats exactly like AbsolutePathFormatter.
/// </summary>
internal class AbsolutePathAlias : AbsolutePathFormatter {
}

/// <summary>
/// Returns the process working directory and ignores both values and parameters.
/// </summary>
internal class CurrentDirectoryFormatter : IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The current working directory.'/></rsb:info>";
    return info;}
 public string Evaluate(string[] values, string[] args) {
    try{
      // The working directory belongs to the whole process, so another thread can change it
      // between calls. Only IOException is wrapped; other exceptions, such as
      // UnauthorizedAccessException, propagate unchanged.
      return System.IO.Directory.GetCurrentDirectory();
    }
    catch(System.IO.IOException e){
      throw new CacheException(StringUtil.TD(this), "Could not get current directory: "+StringUtil.Th(e));
    }
}
}

/// <summary>
/// Returns the character count of the attribute as text.
/// </summary>
internal class GetLengthFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'><ns prefix=String         name=http://schemas.example/formatters/string /><output desc='The number of characters.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string result;
    bool flag=!StringUtil.SB(value);
    if(!flag){
      // When SB(value) is true, Length is never read and the result is StringUtil.SE(0).
      result=StringUtil.SE(0);
    }else{
      // Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane, such
      // as many emoji, counts as two.
      result=StringUtil.SE(value.Length);
    }
    return result; }
}

/// <summary>
/// Returns the root of the path, or an empty string when StringUtil.SB(value) is true.
/// </summary>
internal class RootDirectoryFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"()]' desc='Returns the root directory for the specified path string.'><ns prefix='Path'           name='http://schemas.example/formatters/path' /><output desc='The root directory path.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    string result;
    bool flag=!StringUtil.SB(value);
    if(!flag){
      result="";
    }else{
      // The root is obtained entirely through StringUtil.JB.
      result=StringUtil.JB(value);
    }
    return result; }
}

/// <summary>
/// Builds one img tag per input value, each pointing at a meter chart whose query carries the
/// width, height, value and label.
/// </summary>
internal class GoogleMeterFormatter : IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://schemas.example/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
    return info;}
 public string Evaluate(string[] values, string[] args) {
    string html="";
    string width="225";
    string height="125";
    string label;
    // Width and height come from args[1] and args[2], because args[0] holds the label.
    bool flag=args.Length<=1;
    if(!flag){
      width=args[1];
    }
    flag=args.Length<=2;
    if(!flag){
      height=args[2];
    }
    // An empty values array produces an empty string, since html grows only inside this loop.
    for(int i=0; i<values.Length; ++i){
      // The label defaults to each value followed by "%", and args[0] replaces it for every value.
      // A value of 70 with no arguments gives chs=225x125&cht=gom&chd=t:70&chl=70%25.
      label=values[i]+"%";
      flag=args.Length<=0;
      if(!flag){
        label=args[0];
      }
      html=html+"<img src='";
      // Each part is percent-encoded with Uri.EscapeDataString, with null treated as empty. Any
      // apostrophe left after encoding becomes %27 so it cannot close the single-quoted src
      // attribute.
      html=html+"http://chart.apis.google.com/chart?chs="+System.Uri.EscapeDataString(width ?? "").Replace("'", "%27")
        +"x"+System.Uri.EscapeDataString(height ?? "").Replace("'", "%27")
        +"&cht=gom&chd=t:"+System.Uri.EscapeDataString(values[i] ?? "").Replace("'", "%27")
        +"&chl="+System.Uri.EscapeDataString(label ?? "").Replace("'", "%27");
      html=html+"'>";
    }
    return html; }
}

/// <summary>
/// Builds one img tag per input value, each pointing at a QR code chart that encodes that value.
/// </summary>
internal class GoogleQrCodeFormatter : IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://schemas.example/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
    return info;}
 public string Evaluate(string[] values, string[] args) {
    string html="";
    string encoding="UTF-8";
    string width="150";
    string height="150";
    // Unlike the meter formatter, no position is reserved for a label, so width, height and
    // encoding sit at args[0], args[1] and args[2].
    bool flag=args.Length<=0;
    if(!flag){
      width=args[0];
    }
    flag=args.Length<=1;
    if(!flag){
      height=args[1];
    }
    flag=args.Length<=2;
    if(!flag){
      encoding=args[2];
    }
    // With value "hi" and no args, the query is chs=150x150&cht=qr&chl=hi&choe=UTF-8.
    for(int i=0; i<values.Length; ++i){
      html=html+"<img src='";
      html=html+"http://chart.apis.google.com/chart?chs="+System.Uri.EscapeDataString(width ?? "").Replace("'", "%27")
        +"x"+System.Uri.EscapeDataString(height ?? "").Replace("'", "%27")
        +"&cht=qr&chl="+System.Uri.EscapeDataString(values[i] ?? "").Replace("'", "%27")
        +"&choe="+System.Uri.EscapeDataString(encoding ?? "").Replace("'", "%27");
      html=html+"'>";
    }
    return html; }
}

/// <summary>
/// Compares the numeric attribute with args[0] and returns one of two strings, defaulting to "true"
/// and "false".
/// </summary>
internal class GreaterThanFormatter : AttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | "+StringUtil.TD(this)+"(value[, ifgreater][, ifnotgreater])]' desc='Returns true (or ifgreater) if the attribute value is greater than the parameter value, false (or ifnotgreater) otherwise.'><ns prefix=Math             name=http://schemas.example/formatters/math /><input name='value' desc='The numeric value to compare with the attribute value.' required='true' /><input name='ifgreater'    desc='The optional value returned if the attribute value is greater than the parameter value.' default='true'  /><input name='ifnotgreater' desc='The optional value returned if the attribute value is not greater than the parameter value.' default='false' /><output desc='The string true/false or ifgreater/ifnotgreater as described.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    double number, limit;
    string ifGreater, ifNotGreater, result;
    bool flag=args.Length>=1;
    if(!flag){
      throw new CacheException(StringUtil.TD(this), "You must set one parameter.");
    }
    number=StringUtil.j(value, 0.0);
    // Both sides are read through StringUtil.j with 0.0 as the second argument, so the comparison
    // is made in double arithmetic.
    limit=StringUtil.j(args[0], 0.0);
    ifGreater=args!=null && args.Length>1 ? args[1] : "true";
    ifNotGreater=args!=null && args.Length>2 ? args[2] : "false";
    // Equal numbers yield ifNotGreater. For example, value "5" with args ["5"] gives "false", and
    // args ["4","big"] gives "big".
    result=number>limit ? ifGreater : ifNotGreater;
    return result; }
}

/// <summary>
/// Adds no members, so it compares exactly like GreaterThanFormatter.
/// </summary>
internal class GreaterThanAlias : GreaterThanFormatter {
}

/// <summary>
/// Returns a newly generated GUID on every call, ignoring the attribute value.
/// </summary>
internal class NewGuidFormatter : SingleAttributeFormatterBase, IFormatter {
 public string Describe() {
    string info="<rsb:info title='[rss:attr | guid([printslashes])]' desc='Returns a new GUID.  If true is specified as a parameter, the slashes will be included.'><ns prefix=Miscellaneous    name=http://schemas.example/formatters/misc /><input name='printslashes' desc='The optional boolean value specifying whether to include slashes in the new GUID.' default='False'/><output desc='The new GUID.'/></rsb:info>";
    return info;}
 public override string Format(string value, string[] args) {
    bool printSlashes=false;
    string guid, result;
    bool flag=args==null || !(args.Length>0);
    if(!flag){
      // The flag is read from args[0] through StringUtil.Cx with false as its second argument.
      printSlashes=StringUtil.Cx(args[0], false);
    }
    // Guid.ToString() gives 32 hex digits in hyphenated 8-4-4-4-12 groups. These hyphens are kept
    // only when printSlashes is true; otherwise they are removed, leaving 32 digits.
    guid=System.Guid.NewGuid().ToString();
    flag=printSlashes;
    if(!flag){
      guid=guid.Replace("-", "");
    }
    result=guid;
    return result; }
}

}
