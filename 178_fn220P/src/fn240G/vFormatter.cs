/*
 * Turns schema objects into SQL text for one dialect and supplies a set of SQL-style scalar
 * functions that take and return strings. Mqu, derived from vA, builds RENAME TABLE statements,
 * column definitions, a PRIMARY KEY clause and rename clauses. It routes every identifier through
 * its private U helper, which escapes with hf and then applies the shared static quoting settings
 * that rX also returns. Each function class derives from MqJ: Cf merges two argument arrays and
 * passes them to the class's yX, which checks the argument count, parses the text arguments and
 * returns the result as a string, while Gy returns an XML help block describing the function.
 * Several functions delegate to shared static formatter instances, and the two date-part functions
 * look up part names in static tables filled once by static constructors.
 */
using System;
using System.Linq;

namespace fn240G {
 /// <summary>
 /// Every identifier this class emits passes through U and so through the static quoting field, so
 /// changing that field changes the quoting of all names produced here.
 /// </summary>
 internal class Mqu : vA {
  public virtual string rP(iDg statement) {
   // Text is produced only for an iDR statement whose action from t() is an iSz; any other
   // statement or action reaches the null return, so a null result means no table rename was
   // recognised.
   iDR alter; icX action; iSz renameAction; gEc builder; string result;if (statement is iDR) {
    alter=(iDR)statement;
    action = alter.t();
    if (action is iSz) {
     renameAction=(iSz)action;
     builder=new gEc();
     builder.dd("RENAME TABLE ");
     // When Pj() is null the old name is left out, giving RENAME TABLE followed by two spaces, TO
     // and the new name.
     if (statement.Pj()!=null) {
      builder.dd(R(statement.Pj()));
     }
     builder.dd(" TO ");
     // The new name comes from the rename action, not from the statement, and is quoted segment by
     // segment through R.
     builder.dd(R(renameAction.e()));
     result=builder.ToString();return result;}}
   return null;
  }
  /// <summary>
  /// Builds one column definition: the quoted name, the type text from iSE.J using s, r and f, then
  /// optional keywords in the fixed order NOT NULL, UNIQUE, IDENTITY, DEFAULT.
  /// </summary>
  public override string rk(iDL column) {
   gEc builder=new gEc();
   builder.dd(U(column.p)).dd(" ").dd(iSE.J(column.s, column.r, column.f));
   if(!(column.u&&!column.I)) builder.dd(" NOT NULL");
   if(column.G) builder.dd(" UNIQUE");
   if(Pi.hF(column.H)==false) builder.dd(" IDENTITY");
   // The L text follows DEFAULT exactly as given, with no quoting or escaping, so it has to be
   // valid SQL already.
   if(Pi.hF(column.L)==false) builder.dd(" DEFAULT ").dd(column.L);
   string result = builder.ToString();
   return result;
  }
  public override string rW(iDK<iDL> columns) {
   gEc keys=new gEc();
   iDw<iDL> iterator = columns.U();
   // The iterator is disposed in finally so it is released even if quoting a name throws partway
   // through.
   try {
    while (iterator.MoveNext()) {
     iDL column = iterator.Current;
     if(column.I) {
       // The separator depends on keys.U() being above zero, so key columns a and b end up as "a",
       // "b" inside the parentheses.
       if(keys.U()>0) keys.dd(", ");
       keys.dd(U(column.p));
     }
    }
   } finally {
    if (iterator != null) ((IDisposable)iterator).Dispose();
   }
   if(keys.U()>0) {
    keys.SB(0,"PRIMARY KEY(");
    keys.dd(")");
    string result=keys.ToString();
    return result;
   }
   return base.rW(columns);
  }
  /// <summary>
  /// Handles only changes that are icX actions whose o() equals iDM.Rename, producing a clause that
  /// starts with a space, such as RENAME "old" TO "new"; everything else returns null.
  /// </summary>
  public override string rE(icD change) {
   icX action;
   gEc builder;
   iSX rename;
   string result;if(change is icX) {
    action=(icX)change;
    if(iDM.Rename==action.o()) {
     builder=new gEc();
     builder.dd(" RENAME ");
     // The cast assumes every rename action is also an iSX; a change that passes both checks above
     // but is not an iSX throws InvalidCastException here.
     rename=(iSX)change;
     // The old name comes from Y() and the new one from H(), and each is quoted with U.
     builder.dd(U(rename.Y().g()));
     builder.dd(" TO ");
     builder.dd(U(rename.H().g()));
     result=builder.ToString();
     return result;
    }
   }
   return null;
  }
  /// <summary>
  /// Escapes a value for use between quotes by doubling each occurrence of the closing quote
  /// character; it does not add the surrounding quotes itself. For example a"b with both quotes
  /// given as a double quote becomes a""b.
  /// </summary>
  public override string hf(string value, string openQuote, string closeQuote) {
   if(Pi.hF(value)) {
    return value;
   }
   // An empty quote string on either side turns escaping off and returns the value unchanged.
   if ((openQuote!=null && openQuote.Length==0) || (closeQuote!=null && 0==closeQuote.Length)) return value;
   // If either quote is null, both fall back to a double quote, so one null argument also discards
   // the other, non-null quote.
   if (openQuote==null || null==closeQuote) {
    openQuote="\"";
    closeQuote="\"";
   }
   // Only the first character of each quote string counts, so a multi-character closing quote is
   // matched by its first character alone.
   char open = openQuote[0];
   char close = closeQuote[0];
   gEc builder = new gEc();
   for (int i=0;i<value.Length; i++) {
    char current = value[i];
    if (current==close) {
     builder.dd(current);
    }
    builder.dd(current);
   }
   return builder.ToString();
  }
  /// <summary>
  /// Returns the same static instance that U applies to identifiers, so callers see exactly the
  /// settings used here.
  /// </summary>
  public override iSS rX() {
   iSS settings=quoting;
   return settings;
  }
  /// <summary>
  /// Quotes each non-null segment from name.WG() with U and joins the results with MNq.y.L through
  /// Pi.ti; null segments are skipped entirely.
  /// </summary>
  private string R(MNT name) {
   iTH<string> parts=new iTH<string>();
   string[] segments = name.WG(); 
   for(int i=0;i<segments.Length;i++) {
    if(segments[i]!=null) {
     string quoted = U(segments[i]);
     // The first three segment positions are added in order; a segment at index 3 or above goes
     // through parts.F with index i-3, so index 3 maps to 0 and index 4 to 1.
     if(i<3) {
      parts.Add(quoted);
     } else {
      parts.F(i-3, quoted);
     }
    }
   }
   string result=Pi.ti(MNq.y.L, parts);
   return result;
  }
  /// <summary>
  /// hf first doubles embedded double quotes, then the escaped text is passed to quoting.A; the
  /// quote characters here are fixed and do not come from the caller.
  /// </summary>
  private string U(string identifier) {
   string result = quoting.A(hf(identifier, "\"", "\""));
   return result;
  }
  /// <summary>
  /// Shared by all instances and returned by rX; the first pattern wraps the text in double quotes
  /// and the second prefixes it with @.
  /// </summary>
  private static iSS quoting = new iSS("\"{0}\"", "@{0}", false, true, false, false, false);
 }
 /// <summary>
 /// Base for the scalar functions: subclasses implement yX over a flat string array, and Cf builds
 /// that array from two parts.
 /// </summary>
 internal abstract class MqJ {
  public abstract string yX(string[] args);
  /// <summary>
  /// first may be null or empty and is then skipped, but rest is read without a null check, so a
  /// null rest throws NullReferenceException. Items from first come before items from rest, so
  /// first {a} and rest {b, c} call yX with a, b, c.
  /// </summary>
  public string Cf(string[] first, string[] rest) {
   iTH<string> all=new iTH<string>();
   if(first!=null && first.Length>0) {
    foreach (string item in first) {
     all.Add(item);
    }
   }
   if(rest.Length>0) {
    foreach (string item in rest) {
     all.Add(item);
    }
   }
   string[] args=new string[0];
   args=all.m(typeof(string));
   string result=this.yX(args);
   return result;
  }
 }
 /// <summary>
 /// ABS function; yX requires exactly one argument.
 /// </summary>
 internal class MqF : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   if (args.Length != 1) throw Mvc.J("ABS", "You must set one parameter.");
   double[] number = new double[1];
   // MHJ.Y parses into the one-element array; on failure MHJ.c is called with the function name
   // and raw text, and the code below runs only if that call returns.
   if (!MHJ.Y(args[0], number)) {
    MHJ.c("ABS", args[0]);
   }
   // The double becomes text by string concatenation, so the current culture's default formatting
   // applies; -2.5 gives 2.5 with that culture's decimal separator.
   string result = "" + System.Math.Abs(number[0]);
   return result;
  }
 }
 /// <summary>
 /// ACOS function; one argument, with out-of-range values filtered before the call to Math.Acos.
 /// </summary>
 internal class Mqw : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   if (args.Length != 1) throw Mvc.J("ACOS", "You must set one parameter.");
   double[] number = new double[1];
   // Parse failure here goes through MHJ.i, whereas the other numeric functions in this group use
   // MHJ.c.
   if (!MHJ.Y(args[0], number)) {
    MHJ.i("ACOS", args[0]);
   }
   // Out-of-range input returns null instead of NaN, which matches the help text.
   if (-1d>number[0] || number[0]>1d) {
    return null;
   }
   // At the ends of the range, 1 gives 0 and -1 gives pi, about 3.14159.
   string result = "" + System.Math.Acos(number[0]);
   return result;
  }
 }
 internal class Mqy : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// There is no argument count check: extra arguments are ignored, and a missing, null or empty
  /// first argument yields "0".
  /// </summary>
  public override string yX(string[] args) {
   if (args.Length==0 || args[0]==null || args[0].Length==0) {
    return "" + 0;
   }
   char first = args[0][0];
   // The value is the UTF-16 code of the first char, so A gives 65 and a non-ASCII letter gives
   // more than 127, such as 233 for é.
   string result = "" + (int) first;
   return result;
  }
 }
 internal class MqL : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   if (args.Length != 1) throw Mvc.J("ASIN", "You must set one parameter.");
   double[] number = new double[1];
   if (!MHJ.Y(args[0], number)) {
    MHJ.c("ASIN", args[0]);
   }
   // Input outside -1 to 1, such as 2, reaches Math.Asin unchanged, and that call returns NaN.
   string result = "" + System.Math.Asin(number[0]);
   return result;
  }
 }
 internal class Mqc : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   if (args.Length != 1) throw Mvc.J("ATAN", "You must set one parameter.");
   double[] number = new double[1];
   if (!MHJ.Y(args[0], number)) {
    MHJ.c("ATAN", args[0]);
   }
   string result = "" + System.Math.Atan(number[0]);
   return result;
  }
 }
 internal class MqS : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   if (args.Length != 2) throw Mvc.J("ATN2", "Two parameters are required.");
   double[] number = new double[1];
   if (!MHJ.Y(args[0], number)) {
    MHJ.c("ATN2", args[0]);
   }
   // The same one-element array is reused for x, so y is copied out first.
   double y = number[0];
   if (!MHJ.Y(args[1], number)) {
    MHJ.c("ATN2", args[1]);
   }
   double x = number[0];
   // Arguments are y then x; y=1 and x=0 give pi/2, about 1.5708, and the quadrant follows the
   // signs of both values.
   string result = "" + System.Math.Atan2(y, x);
   return result;
  }
 }
 internal class MqD : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   // Only a minimum count is checked, so arguments after the first are ignored.
   if (args.Length<1) throw Mvc.J("CEILING", "At least one parameter is required.");
   double[] number = new double[1];
   if (!MHJ.Y(args[0], number)) {
    MHJ.c("CEILING", args[0]);
   }
   string result = "" + MHJ.K(number[0]);
   return result;
  }
 }
 internal class MqX : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   // Exactly one argument is required; this error is thrown as bv directly rather than through
   // Mvc.J.
   if (args.Length != 1) throw new bv("CHAR", Mvc.c("You must set one parameter."));
   // A null argument yields a one-character string holding the NUL character, not null.
   if (args[0]==null) {
    return "" + '\0';
   }
   int code = -1;
   // A parse failure is swallowed and leaves code at -1, which the range test below turns into a
   // null result.
   try {
    code = Int32.Parse(args[0]);
   } catch (Exception) {
   }
   // Examples: 65 gives A, 255 gives ÿ, and 256 or -1 give null.
   if (0<=code && code<=255) {
    return "" + (char) code;
   }
   return null;
  }
 }
 internal class Mqz : MqJ, MqK {
  private static gvu indexFormatter = new gvu();
  public string Gy() {
   string info="<rsb:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   if (args.Length<2) throw Mvc.J(Pi.JI(this), "You must set at least two parameters.");
   if (args.Length>3) throw Mvc.J(Pi.JI(this), "You can set at most three parameters.");
   string result;
   if (args.Length==2) {
    result = indexFormatter.Cf(args[1], new string[] { args[0] });
   } else {
    result = indexFormatter.Cf(args[1], new string[] { args[0], args[2] });
   }
   return result;
  }
 }
 internal class MvN : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// There is no argument count check; all arguments go to Pi.th with an empty string in front, so
  /// even zero or one argument is accepted.
  /// </summary>
  public override string yX(string[] args) {
   string result = Pi.th("", args);
   return result;
  }
 }
 internal class Mvi : MqJ, MqK {
  private static gqM containsFormatter = new gqM();
  public string Gy() {
   string info="<rsb:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// Exactly two arguments are required; the searched text, given second in the help block's order,
  /// becomes the primary input of the shared gqM formatter.
  /// </summary>
  public override string yX(string[] args) {
   if (args.Length!=2) throw Mvc.J(Pi.JI(this), "Two parameters are required.");
   string result = containsFormatter.Cf(args[0], new string[] {
     // expressionToFind, 1, 0
        args[1], "1", "0"});
   return result;
  }
 }
 internal class MvM : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// Only a minimum count is checked, so later arguments are ignored.
  /// </summary>
  public override string yX(string[] args) {
   if (args.Length<1) throw Mvc.J("COS", "You must set one parameter.");
   double[] number = new double[1];
   if (!MHJ.Y(args[0], number)) {
    MHJ.c("COS", args[0]);
   }
   string result = "" + System.Math.Cos(number[0]);
   return result;
  }
 }
 internal class Mvg : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></rsb:info>"; 
   return info;
  }
  public override string yX(string[] args) {
   if (args.Length<1) throw Mvc.J("COT", "You must set one parameter.");
   double[] number = new double[1];
   if (!MHJ.Y(args[0], number)) {
    MHJ.c("COT", args[0]);
   }
   // Computed as cosine divided by sine in doubles, so an angle of 0 produces infinity rather than
   // an exception.
   string result = "" + (System.Math.Cos(number[0]) / System.Math.Sin(number[0]));
   return result;
  }
 }
 internal class MvR : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// Zero or one argument; with none, G is passed to hG as the format, otherwise the caller's
  /// format string is used as given.
  /// </summary>
  public override string yX(string[] args) {
   if (args.Length>1) throw Mvc.J("current_date", "You must set one parameter.");
   string result = bu.F().hG(args!=null && args.Length>0 ? args[0] : "G");
   return result;
  }
 }
 internal class MvO : MqJ, MqK {
  private static gqT timestampFormatter = new gqT();
  /// <summary>
  /// Declared virtual here, unlike the other Gy methods, so a subclass can replace this help block.
  /// </summary>
  public virtual string Gy() {
   string info="<rsb:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// Takes no arguments and forwards an empty primary value with no extras to the shared gqT
  /// formatter.
  /// </summary>
  public override string yX(string[] args) {
   if (args.Length>0) throw Mvc.J(Pi.JI(this), "No parameters are accepted.");
   string result = timestampFormatter.Cf("", new string[] {});
   return result;
  }
 }
 internal class MvA : MqJ, MqK {
  /// <summary>
  /// Maps lower-case date-part names and abbreviations to indexes 0 to 12 used by the switch in yX;
  /// several aliases share one index, for example yy and yyyy both map to 0.
  /// </summary>
  private static gEE dateParts;
  /// <summary>
  /// Runs once before the class is first used, so the table is filled before any yX call and is
  /// shared by all of them.
  /// </summary>
  static MvA() {
   dateParts=new gEE();
   dateParts.F("year", 0);
   dateParts.F("yy", 0);
   dateParts.F("yyyy", 0);
   dateParts.F("quarter", 1);
   dateParts.F("qq", 1);
   dateParts.F("q", 1);
   dateParts.F("month", 2);
   dateParts.F("mm", 2);
   dateParts.F("m", 2);
   dateParts.F("dayofyear", 3);
   dateParts.F("dy", 3);
   dateParts.F("y", 3);
   dateParts.F("day", 4);
   dateParts.F("dd", 4);
   dateParts.F("d", 4);
   dateParts.F("week", 5);
   dateParts.F("wk", 5);
   dateParts.F("ww", 5);
   dateParts.F("weekday", 6);
   dateParts.F("dw", 6);
   dateParts.F("hour", 7);
   dateParts.F("hh", 7);
   dateParts.F("minute", 8);
   dateParts.F("mi", 8);
   dateParts.F("n", 8);
   dateParts.F("second", 9);
   dateParts.F("ss", 9);
   dateParts.F("s", 9);
   dateParts.F("millisecond", 10);
   dateParts.F("ms", 10);
   dateParts.F("microsecond", 11);
   dateParts.F("mcs", 11);
   dateParts.F("nanosecond", 12);
   dateParts.F("ns", 12);
  }
  public string Gy() {
   string info="<rsb:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The optional output date format.' /><output desc='The new date.' xs:type='date'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// Needs three or four arguments: the part name, an integer amount, the date text and an optional
  /// output format.
  /// </summary>
  public override string yX(string[] args) {
   if (args.Length<3) throw Mvc.J(Pi.JI(this), "You must set one parameter.");
   if (args.Length>4) throw Mvc.J(Pi.JI(this), "You must set one parameter.");
   int amount = 0;
   // Parse failures for the amount and the date are turned into function errors that quote the
   // offending text.
   try {
    amount = Int32.Parse(args[1]);
   } catch (Exception) {
    throw Mvc.J(Pi.JI(this), "You must provide an integer. Provided [{0}].", args[1]);
   }
   bu date;
   try {
    date = bu.R(args[2]);
   } catch (Exception) {
    throw Mvc.J(Pi.JI(this), "The value is not a valid datetime. Provided [{0}].", args[2]);
   }
   string format = null;
   if (args.Length>3) {
    format = args[3];
   }
   // The part name is lower-cased before lookup, so DAY and Day both match; a null part becomes an
   // empty string, finds no entry and reaches the default error.
   string part = (args[0]==null ? "" : args[0].ToLower());
   int partIndex = -1;
   if (dateParts.ContainsKey(part)) {
    partIndex = (int) dateParts.U(part);
   }
   switch (partIndex) {
   case 0:
    date.RT(amount);
    break;
   // A quarter passes amount times 3 to the same method as month, so 2 quarters passes 6.
   case 1:
    date.V(amount * 3);
    break;
   case 2:
    date.V(amount);
    break;
   // dayofyear, day and weekday all pass the amount unchanged to the same method, and week passes
   // seven times the amount, so 2 weeks passes 14.
   case 3:
    date.Y(amount);
    break;
   case 4:
    date.Y(amount);
    break;
   case 5:
    date.Y(7 * amount);
    break;
   case 6:
    date.Y(amount);
    break;
   case 7:
    date.A(amount);
    break;
   case 8:
    date.g(amount);
    break;
   case 9:
    date.q(amount);
    break;
   case 10:
    date.c(amount);
    break;
   case 11:
    throw Mvc.J("dateadd", "Microsecond is not yet supported.");
   case 12:
    throw Mvc.J("dateadd", "Nanosecond is not yet supported.");
   default:
    throw Mvc.J("dateadd", "Invalid date part string [{0}].", part);
   }
   string result;
   // Without a fourth argument the result comes from the date's ToString; otherwise hG applies the
   // given format.
   if (format==null) {
    result = date.ToString();
   } else {
    result = date.hG(format);
   }
   return result;
  }
 }
 internal class Mvb : MqJ, MqK {
  /// <summary>
  /// A separate copy of the same name-to-index table as MvA; editing one table does not change the
  /// other.
  /// </summary>
  private static gEE dateParts;
  static Mvb() {
   dateParts=new gEE();
   dateParts.F("year", 0);
   dateParts.F("yy", 0);
   dateParts.F("yyyy", 0);
   dateParts.F("quarter", 1);
   dateParts.F("qq", 1);
   dateParts.F("q", 1);
   dateParts.F("month", 2);
   dateParts.F("mm", 2);
   dateParts.F("m", 2);
   dateParts.F("dayofyear", 3);
   dateParts.F("dy", 3);
   dateParts.F("y", 3);
   dateParts.F("day", 4);
   dateParts.F("dd", 4);
   dateParts.F("d", 4);
   dateParts.F("week", 5);
   dateParts.F("wk", 5);
   dateParts.F("ww", 5);
   dateParts.F("weekday", 6);
   dateParts.F("dw", 6);
   dateParts.F("hour", 7);
   dateParts.F("hh", 7);
   dateParts.F("minute", 8);
   dateParts.F("mi", 8);
   dateParts.F("n", 8);
   dateParts.F("second", 9);
   dateParts.F("ss", 9);
   dateParts.F("s", 9);
   dateParts.F("millisecond", 10);
   dateParts.F("ms", 10);
   dateParts.F("microsecond", 11);
   dateParts.F("mcs", 11);
   dateParts.F("nanosecond", 12);
   dateParts.F("ns", 12);
  }
  public string Gy() {
   string info="<rsb:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='startdate' desc='The datetime expression of the start date.' req=true/><input name='enddate' desc='The datetime expression of the end date.' req=true/><output desc='The difference (integer).' xs:type='int'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// Requires exactly three arguments. Both dates are parsed before the part is checked, so a bad
  /// date is reported even when the part is unsupported.
  /// </summary>
  public override string yX(string[] args) {
   if (args.Length!=3) throw Mvc.J(Pi.JI(this), "You must set three parameters.");
   bu startDate;
   try {
    startDate = bu.R(args[1]);
   } catch (Exception) {
    throw Mvc.J(Pi.JI(this), "The value is not a valid datetime. Provided [{0}].", args[1]);
   }
   bu endDate;
   try {
    endDate = bu.R(args[2]);
   } catch (Exception) {
    throw Mvc.J(Pi.JI(this), "The value is not a valid datetime. Provided [{0}].", args[2]);
   }
   string part = (args[0]==null ? "" : args[0].ToLower());
   int partIndex = -1;
   if (dateParts.ContainsKey(part)) {
    partIndex = (int) dateParts.U(part);
   }
   switch (partIndex) {
   case 0:
    throw Mvc.J("datediff", "Year is not yet supported.");
   case 1:
    throw Mvc.J("datediff", "Quarter is not yet supported.");
   case 2:
    throw Mvc.J("datediff", "Month is not yet supported.");
   case 3:
    throw Mvc.J("datediff", "Dayofyear is not yet supported.");
   // Only day, hour, minute, second and millisecond are computed, each calling endDate.hh with the
   // start date and a selector from 0 to 4 in that order; every other known part throws a
   // not-supported error.
   case 4:
    return "" + endDate.hh(startDate, 0);
   case 5:
    throw Mvc.J("datediff", "Week is not yet supported.");
   case 6:
    throw Mvc.J("datediff", "Weekday is not yet supported.");
   case 7:
    return "" + endDate.hh(startDate, 1);
   case 8:
    return "" + endDate.hh(startDate, 2);
   case 9:
    return "" + endDate.hh(startDate, 3);
   case 10:
    return "" + endDate.hh(startDate, 4);
   case 11:
    throw Mvc.J("datediff", "Microsecond is not yet supported.");
   case 12:
    throw Mvc.J("datediff", "Nanosecond is not yet supported.");
   // Unknown part names throw here, with DataException as the function label instead of datediff.
   default:
    throw Mvc.J("DataException", "Invalid date part string [{0}].", part);
   }
  }
 }
 internal class MvE : MqJ, MqK {
  public string Gy() {
   string info="<rsb:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><output desc='The datetime expression for the specified year, month, and day.' xs:type='datetime'/></rsb:info>"; 
   return info;
  }
  /// <summary>
  /// Parses year, month and day separately so the error names the value that failed, then builds a
  /// bu from the three numbers and returns its R() text.
  /// </summary>
  public override string yX(string[] args) {
   if ((args.Length<1) || (args.Length>3)) throw Mvc.J(Pi.JI(this), "You must set three parameters.");
   int year;
   try {
    year = Int32.Parse(args[0]);
   } catch (Exception) {
    throw Mvc.J(Pi.JI(this), "Year is not a valid value.");
   }
   int month;
   try {
    month = Int32.Parse(args[1]);
   } catch (Exception) {
    throw Mvc.J(Pi.JI(this), "Month is not a valid value.");
   }
   int day;
   try {
    day = Int32.Parse(args[2]);
   } catch (Exception) {
    throw Mvc.J(Pi.JI(this), "Day is not a valid value.");
   }
   string result = new bu(year, month, day).R();
   return result;
  }
 }
}
