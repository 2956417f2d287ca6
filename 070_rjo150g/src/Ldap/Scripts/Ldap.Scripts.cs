/*
 * Implements SQL-style scalar functions for a script engine. Each class pairs a Describe method,
 * which returns a fixed rsb:info descriptor, with an Evaluate method that takes string arguments
 * and returns a string, or null for several null or invalid inputs. JSON_MAX, JSON_MIN and
 * JSON_SUM all gather their numbers through JsonSumFunction.CollectValues. That method turns a
 * path with an optional bracketed index or range into one JsonQuery lookup per selected array
 * element. The numeric functions parse their arguments through MathHelper, which reports results
 * through a one-element array and throws the shared cast errors. Some string and date functions
 * hand their whole work to a static engine instance that every call shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Net.Security;
using System.Threading;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace Ldap.Scripts {
/// <summary>
/// JSON_EXTRACT converts the caller's path into a slash path rooted at /json and caches that
/// conversion per distinct input path. It then runs the path against a fresh JsonQuery. An object
/// or array result is returned serialized, and a scalar result is returned unquoted and unescaped.
/// </summary>
internal class JsonExtractFunction : FunctionBase, IFunction {
/// <summary>
/// Returns a constant metadata string; Evaluate never reads it.
/// </summary>
public string Describe() {string info = "<rsb:info title='JSON_EXTRACT(json, jsonpath)' desc='Selects any value in a JSON array or object. The path to the array is specified in the jsonpath argument.  Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to extract.' required='true'/><input name='jsonpath' desc='The XPath used to select the nodes. The JSONPath must be a string constant. The values of the nodes selected will be returned in a token-separated list.' required='true'/><output desc='Selects any value in a JSON array or object. Return value is numeric or null.' xsi:type='string'/></rsb:info>";return info;}
/// <summary>
/// PathCache maps each raw path argument to its converted form. It is static, so every call shares
/// it and entries are never removed. Trace for "$.store.book[0]": dropping "$" gives
/// ".store.book[0]", dots become slashes to give "/store/book[0]", "[" becomes "/[" to give
/// "/store/book/[0]", and the final path is "/json/store/book/[0]". Paths starting with "/" use
/// XPath mode (isJsonPath false) but are still prefixed with /json. The cache is checked again
/// inside the lock so that two threads do not both convert the same path.
/// </summary>
private static LookupTable<string , string > PathCache = new LookupTable<string , string >();public override string Evaluate(string[] args) 
{string json , path ;bool isJsonPath ;string originalPath , xpath ;JsonQuery query ;JsonNodeResult node ;string value , result ;bool flag = args.Length >= 2 ;if(!flag )
{throw ErrorFactory.Create("JSON_EXTRACT" , "You must set at least two parameters." );}flag = !(args [0 ] == null );if(!flag )
{result = null ;}else 
{json = args [0 ] ;path = args [1 ] ;isJsonPath = false ;flag = path.StartsWith("/" );if(!flag )
{isJsonPath = true ;}flag = PathCache.ContainsKey (path );if(!flag )
{string lockObject ;System.Threading.Monitor.Enter (lockObject = "");try 
{flag = PathCache.Contains (path );if(!flag )
{originalPath = path ;xpath = originalPath ;flag = !originalPath.StartsWith("$" );if(!flag )
{xpath = StringUtil.SubstringFrom(path, 1);}else 
{flag = !originalPath.StartsWith("x." );if(!flag )
{xpath = StringUtil.SubstringFrom(path, 1);}}flag = !xpath.StartsWith(".[" );if(!flag )
{xpath = StringUtil.SubstringFrom(xpath, 1);}xpath = xpath.Replace('.', '/');xpath = xpath.Replace("[", "/[");xpath = "/json" + xpath;PathCache.Put(originalPath , xpath );}}finally 
{System.Threading.Monitor.Exit (lockObject);}}path = PathCache.Get(path );query = new JsonQuery(null, new object ());query.Configure(true);query.Load(json );query.SetJsonPathMode(isJsonPath );node = query.Select(path );flag = !(node == null );if(!flag )
{result = null ;}else 
{flag = node.ChildCount() <= 0 ;if(!flag )
{query.Extract(path );result = query.Serialize();}else 
{value = node.Value();flag = value == null || !value.StartsWith("\"") || !value.EndsWith("\"");if(!flag )
{result = ScriptUtil.Unescape(StringUtil.SubstringRange(value, 1, value.Length - 1));}else 
{result = ScriptUtil.Unescape(value );}}}}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// JSON_MAX takes the values picked out by CollectValues, skips null or empty entries, and keeps
/// the largest number parsed.
/// </summary>
internal class JsonMaxFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: its text lists the bracket forms that CollectValues accepts.
/// </summary>
public string Describe() {string info = "<rsb:info title='JSON_MAX(json, jsonpath)' desc='Gets the maximum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Gets the maximum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";return info;}
/// <summary>
/// max starts at double.MinValue. If no usable value is found, the result is that formatted
/// sentinel rather than null. Only a null json argument yields null. Any parse failure is rethrown
/// as a FunctionException that names the offending value. The enumerator is disposed in finally, as
/// foreach would do.
/// </summary>
public override string Evaluate(string[] args) 
{ValueList values ;double max ;object item ;string text ;double number ;string result ;bool flag = args.Length >= 1 ;if(!flag )
{throw ErrorFactory.Create("JSON_MAX" , "You must set at least one parameter." );}flag = !(args [0 ] == null );if(!flag )
{result = null ;}else 
{values = JsonSumFunction.CollectValues(args );max = double.MinValue ;System.Collections.IEnumerator enumerator = values.GetEnumerator();try{ while(enumerator.MoveNext()){item = enumerator.Current;text = (string )item;flag = ScriptUtil.IsNullOrEmpty(text );if(!flag )
{try 
{number = ScriptUtil.ToDouble(text , 0 );flag = !(number > max );if(!flag )
{max = number ;}}catch (System.Exception) 
{throw new FunctionException("The value " + item + " is not a numeric.");}}}}finally{System.IDisposable disposable = (object) enumerator as System.IDisposable;flag = disposable == null;if(!flag)disposable.Dispose();}result = ScriptUtil.FormatNumber(max );}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// JSON_MIN mirrors JSON_MAX with the comparison reversed. Null or empty entries are skipped, and
/// the smallest parsed number wins.
/// </summary>
internal class JsonMinFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a constant descriptor, like JSON_MAX's.
/// </summary>
public string Describe() {string info = "<rsb:info title='JSON_MIN(json, jsonpath)' desc='Gets the minimum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Gets the minimum value in a JSON array within a JSON object. The path to the array is specified in the jsonpath argument. Return value is numeric or null.' xsi:type='string'/></rsb:info>";return info;}
/// <summary>
/// min starts at double.MaxValue, so an array with no usable values returns that formatted
/// sentinel. Any value that fails to parse stops the whole call with a FunctionException.
/// </summary>
public override string Evaluate(string[] args) 
{ValueList values ;double min ;object item ;string text ;double number ;string result ;bool flag = args.Length >= 1 ;if(!flag )
{throw ErrorFactory.Create("JSON_MIN" , "You must set at least one parameter." );}flag = !(args [0 ] == null );if(!flag )
{result = null ;}else 
{values = JsonSumFunction.CollectValues(args );min = double.MaxValue ;System.Collections.IEnumerator enumerator = values.GetEnumerator();try{ while(enumerator.MoveNext()){item = enumerator.Current;text = (string )item;flag = ScriptUtil.IsNullOrEmpty(text );if(!flag )
{try 
{number = ScriptUtil.ToDouble(text , 0 );flag = !(number < min );if(!flag )
{min = number ;}}catch (System.Exception) 
{throw new FunctionException("The value " + item + " is not a numeric.");}}}}finally{System.IDisposable disposable = (object) enumerator as System.IDisposable;flag = disposable == null;if(!flag)disposable.Dispose();}result = ScriptUtil.FormatNumber(min );}return result ;}
}
}
namespace Ldap.Scripts {
internal class JsonSumFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a constant descriptor, like JSON_MAX's.
/// </summary>
public string Describe() {string info = "<rsb:info title='JSON_SUM(json, jsonpath)' desc='Computes the summary value in JSON according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes. [x], [2..], [..8] or [1..12] are accepted. [x] selects all nodes.'/><output desc='Computes the summary value in JSON according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></rsb:info>";return info;}
/// <summary>
/// sum starts at 0, so an empty selection returns the formatted 0 and a null json argument returns
/// null. A conversion failure on any item aborts the sum with a FunctionException that names that
/// item.
/// </summary>
public override string Evaluate(string[] args) 
{ValueList values ;double sum ;object item ;string text , result ;bool flag = args.Length >= 1 ;if(!flag )
{throw ErrorFactory.Create("JSON_SUM" , "You must set at least one parameter." );}flag = !(args [0 ] == null );if(!flag )
{result = null ;}else 
{values = CollectValues(args );sum = 0 ;System.Collections.IEnumerator enumerator = values.GetEnumerator();try{ while(enumerator.MoveNext()){item = enumerator.Current;text = (string )item;try 
{sum += ScriptUtil.ToDouble(text , 0 );}catch (System.Exception) 
{throw new FunctionException("The value " + item + " is not a numeric.");}}}finally{System.IDisposable disposable = (object) enumerator as System.IDisposable;flag = disposable == null;if(!flag)disposable.Dispose();}result = ScriptUtil.FormatNumber(sum );}return result ;}
/// <summary>
/// Splits the path into prefix, [range] and suffix, selects the array at the prefix, and returns
/// one entry per chosen element, with null where the element has no node at the suffix. The json
/// and path arguments are args[0] and args[1]; the path defaults to "" when it is absent. For
/// "items[1..3].price", the prefix is "/json/items/", the range is "1..3" and the suffix is
/// "/price". Range forms: "a..b" is inclusive, and a missing side parses to -1 and means
/// open-ended. "x" (case-insensitive) or an absent range selects all elements, and a bare number
/// selects one element. Indexes are 0-based in JSONPath mode and 1-based when the path starts with
/// "/". Any failure, including the wrapped path error, surfaces as a FunctionException.
/// </summary>
public static ValueList CollectValues(string[] args) 
{string json , path ;bool isJsonPath ;TextBuilder prefix , suffix ;string range ;int openIndex , closeIndex ;string head , tail ;bool selectAll , isRange ;int start , end , index ;string startText , endText ;JsonQuery query ;ValueList values ;JsonNodeResult node ;int count , position ;bool include ;string value ;JsonNodeResult itemNode ;ValueList result ;try 
{json = args [0 ] ;path = "";bool flag = args.Length < 2 ;if(!flag )
{path = args [1 ] ;}isJsonPath = false ;flag = path.StartsWith("/" );if(!flag )
{isJsonPath = true ;}flag = !path.StartsWith("$" );if(!flag )
{path = StringUtil.SubstringFrom(path, 1);}prefix = new TextBuilder();suffix = new TextBuilder();range = "";prefix.Append("/json/" );openIndex = path.IndexOf("[" );closeIndex = path.IndexOf("]" );flag = openIndex == -1 || closeIndex == -1 ;if(!flag )
{head = StringUtil.SubstringRange(path, 0, openIndex ).Replace('.', '/');prefix.Append(head );flag = head.EndsWith("/") || !(head.Length > 0 );if(!flag )
{prefix.Append("/" );}tail = StringUtil.SubstringFrom(path, closeIndex + 1).Replace('.', '/');flag = tail.StartsWith("/") || !(tail.Length > 0 );if(!flag )
{suffix.Append("/" );}suffix.Append(tail );range = StringUtil.SubstringRange(path, openIndex + 1, closeIndex );}selectAll = false ;isRange = false ;start = -1 ;end = -1 ;try 
{flag = range.Length <= 0 ;if(!flag )
{index = range.IndexOf("..");flag = index <= - 1 ;if(!flag )
{isRange = true ;startText = StringUtil.SubstringRange(range, 0, index );start = ScriptUtil.ToInt(startText , - 1 );endText = StringUtil.SubstringFrom(range, index + 2);end = ScriptUtil.ToInt(endText , - 1 );}else 
{flag = !StringUtil.EqualsIgnoreCase(range, "x");if(!flag )
{selectAll = true ;}else 
{start = ScriptUtil.ToInt(range , - 1 );}}}else 
{selectAll = true ;}}catch (RsbException ex) 
{throw new FunctionException("Invalid path : " + path + ", " + ExceptionMessages.GetMessage(ex));}query = new JsonQuery(null, new object ());query.Configure(true);query.Load(json );query.SetJsonPathMode(isJsonPath );values = new ValueList();node = query.Select(prefix.ToString());flag = node == null ;if(!flag )
{count = node.ChildCount();position = 0 ;while(position < count ){index = isJsonPath ? position : position + 1 ;include = false ;flag = !isRange ;if(!flag )
{flag = index < start ;if(!flag )
{flag = index > end && !(end == -1 );if(!flag )
{include = true ;}}}else 
{flag = !selectAll ;if(!flag )
{include = true ;}else 
{flag = !(index == start );if(!flag )
{include = true ;}}}flag = !include ;if(!flag )
{value = null ;itemNode = query.Select(prefix + "[" + index + "]" + suffix);flag = itemNode == null ;if(!flag )
{value = itemNode.Value();}values.Add(value );}++position ;}}result = values ;}catch (System.Exception ex) 
{throw new FunctionException(ExceptionMessages.GetMessage(ex));}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// LEFT returns the first count characters of the string, clamping count to the string's length.
/// Example: LEFT("abc", 5) returns "abc".
/// </summary>
internal class LeftFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' /><output desc='The substring.'/></rsb:info>";return info;}
/// <summary>
/// Exactly two arguments are required. A null string returns null before the count is read. An
/// unparsable count stays at -1 and then fails the non-negative check, so "x" and "-2" both throw.
/// A count of 0 returns an empty string.
/// </summary>
public override string Evaluate(string[] args) 
{string text ;int count ;string result ;bool flag = args.Length == 2 ;if(!flag )
{throw ErrorFactory.Create("left" , "Two parameters are required." );}flag = !(args [0 ] == null );if(!flag )
{result = null ;}else 
{text = args [0 ] ;count = - 1 ;try 
{count = int.Parse(args [1 ] );}catch (System.Exception) 
{}flag = count >= 0 ;if(!flag )
{throw ErrorFactory.Create("left" , "The count value requires a positive number." );}result = StringUtil.SubstringRange(text, 0, System.Math.Min(text.Length, count));}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// LEN passes its only argument, even when it is null, to the shared LengthEngine, which decides
/// the result.
/// </summary>
internal class LenFunction : FunctionBase, IFunction {
/// <summary>
/// Engine is one static instance used by every LEN call.
/// </summary>
private static LengthEngine Engine = new LengthEngine();public string Describe() {string info = "<rsb:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The number of characters of the specified string expression.' xs:type='int'/></rsb:info>";return info;}
/// <summary>
/// Checks only the argument count; everything else is handled by Engine.Apply.
/// </summary>
public override string Evaluate(string[] args) 
{string result ;bool flag = args.Length == 1 ;if(!flag )
{throw ErrorFactory.Create(ScriptUtil.FunctionName(this), "You must set one parameter." );}result = Engine.Apply(args [0 ] );return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// LOG computes ln(x)/ln(base). The base defaults to e, which gives the natural logarithm. Example:
/// LOG(8, 2) is 3, up to floating-point rounding. Arguments after the second are ignored.
/// </summary>
internal class LogFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></rsb:info>";return info;}
/// <summary>
/// Both numbers are parsed with double.Parse, and the result is converted with "" + double. Both
/// steps follow the current culture's number format. ThrowNumberCastError always throws, so a
/// failed parse never reaches the division.
/// </summary>
public override string Evaluate(string[] args) 
{double[] values ;double number , baseValue ;string result ;bool flag = args.Length >= 1 ;if(!flag )
{throw ErrorFactory.Create("LOG" , "At least one parameter is required." );}values = new double[1 ];flag = MathHelper.TryParseDouble(args [0 ] , values );if(!flag )
{MathHelper.ThrowNumberCastError("LOG" , args [0 ] );}number = values [0 ] ;baseValue = 2.718281828459045 ;flag = args.Length <= 1 ;if(!flag )
{flag = MathHelper.TryParseDouble(args [1 ] , values );if(!flag )
{MathHelper.ThrowNumberCastError("LOG" , args [1 ] );}baseValue = values [0 ] ;}result = "" + (System.Math.Log(number) / System.Math.Log(baseValue));return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// LOG10 parses the first argument and returns Math.Log10 of it as a string. Extra arguments are
/// accepted and ignored.
/// </summary>
internal class Log10Function : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></rsb:info>";return info;}
/// <summary>
/// The values array is the out slot that MathHelper.TryParseDouble fills.
/// </summary>
public override string Evaluate(string[] args) 
{double[] values ;string result ;bool flag = args.Length >= 1 ;if(!flag )
{throw ErrorFactory.Create("LOG10" , "You must set one parameter." );}values = new double[1 ];flag = MathHelper.TryParseDouble(args [0 ] , values );if(!flag )
{MathHelper.ThrowNumberCastError("LOG10" , args [0 ] );}result = "" + System.Math.Log10(values [0 ]);return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// LOWER lowercases its single argument with String.ToLower, which uses the current culture. A null
/// argument returns null.
/// </summary>
internal class LowerFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></rsb:info>";return info;}
/// <summary>
/// Exactly one argument is required; any other count throws.
/// </summary>
public override string Evaluate(string[] args) 
{string result ;bool flag = args.Length == 1 ;if(!flag )
{throw ErrorFactory.Create("lower" , "You must set one parameter." );}flag = !(args [0 ] == null );if(!flag )
{result = null ;}else 
{result = args [0 ].ToLower();}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// LTRIM hands its single argument, including null, to the shared TrimEngine.
/// </summary>
internal class LtrimFunction : FunctionBase, IFunction {
/// <summary>
/// Engine is static and shared by every LTRIM call.
/// </summary>
private static TrimEngine Engine = new TrimEngine();public string Describe() {string info = "<rsb:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></rsb:info>";return info;}
/// <summary>
/// Checks only the argument count; the result comes from Engine.Apply.
/// </summary>
public override string Evaluate(string[] args) 
{string result ;bool flag = args.Length == 1 ;if(!flag )
{throw ErrorFactory.Create(ScriptUtil.FunctionName(this), "You must set one parameter." );}result = Engine.Apply(args [0 ] );return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// Numeric helpers for the math functions. The TryParse methods report success through their return
/// value and write the parsed number into element 0 of the caller's array. Each Throw method always
/// throws, so code after a call to one does not run.
/// </summary>
internal class MathHelper {
/// <summary>
/// On failure, result[0] keeps its previous value. The array must have at least one element.
/// </summary>
public static bool TryParseDouble(string text, double[] result) 
{bool parsed = false ;try 
{result [0 ] = double.Parse(text);parsed = true ;}catch (System.Exception) 
{}bool ok = parsed ;return ok ;}
/// <summary>
/// Integer version of TryParseDouble. An overflow or bad format returns false and leaves result[0]
/// untouched.
/// </summary>
public static bool TryParseInt(string text, int[] result) 
{bool parsed = false ;try 
{result [0 ] = int.Parse(text);parsed = true ;}catch (System.Exception) 
{}bool ok = parsed ;return ok ;}
/// <summary>
/// Float version of TryParseDouble, with the same out-array contract.
/// </summary>
public static bool TryParseFloat(string text, float[] result) 
{bool parsed = false ;try 
{result [0 ] = float.Parse(text);parsed = true ;}catch (System.Exception) 
{}bool ok = parsed ;return ok ;}
/// <summary>
/// Seeds from ArrayHelper.TimeSeed and returns one value from that generator.
/// </summary>
public static double RandomValue() 
{double value = SeededRandomValue(ArrayHelper.TimeSeed());return value ;}
/// <summary>
/// The long seed is cast to int, keeping its low 32 bits under the default unchecked context. A new
/// System.Random is built on every call, so one seed always yields the same first value in [0, 1).
/// </summary>
public static double SeededRandomValue(long seed) 
{System.Random random = new System.Random((int) seed);double value = random.NextDouble();return value ;}
/// <summary>
/// digits &gt; 0 rounds to that many decimal places: RoundTo(1, 2.25) gives 22.5, then 23, then
/// 2.3. digits &lt; 0 rounds to tens, hundreds and so on: RoundTo(-2, 1250) gives 12.5, then 13,
/// then 1300. Zero rounds to a whole number. Scaling by a power of ten can introduce binary
/// rounding error.
/// </summary>
public static double RoundTo(int digits, double value) 
{double factor , result ;bool flag = !(digits == 0 );if(!flag )
{result = RoundHalfUp(value);}else 
{flag = digits <= 0 ;if(!flag )
{factor = System.Math.Pow(10 , digits);result = RoundHalfUp(value * factor) / factor;}else 
{factor = System.Math.Pow(10 , System.Math.Abs(digits));result = RoundHalfUp(value / factor) * factor;}}return result ;}
/// <summary>
/// Rounds half away from zero by working on the absolute value and restoring the sign. For example,
/// 2.5 becomes 3 and -2.5 becomes -3, whereas Math.Round's default would give 2 and -2.
/// </summary>
public static double RoundHalfUp(double value) 
{int sign = value < 0 ? - 1 : 1 ;value = System.Math.Abs(value) ;double result = sign * System.Math.Floor(value + 0.5);return result ;}
/// <summary>
/// Plain Math.Ceiling.
/// </summary>
public static double CeilingValue(double value) 
{double result = System.Math.Ceiling(value);return result ;}
/// <summary>
/// Same scaling scheme as RoundTo, but uses Floor, so negative values move toward negative
/// infinity. FloorTo(0, -2.5) is -3, and FloorTo(-1, 57) gives 5.7, then 5, then 50.
/// </summary>
public static double FloorTo(int digits, double value) 
{double factor , result ;bool flag = !(digits == 0 );if(!flag )
{result = System.Math.Floor(value);}else 
{flag = digits <= 0 ;if(!flag )
{factor = System.Math.Pow(10 , digits);result = System.Math.Floor(value * factor) / factor;}else 
{factor = System.Math.Pow(10 , System.Math.Abs(digits));result = System.Math.Floor(value / factor) * factor;}}return result ;}
/// <summary>
/// The multiplier is 180/π.
/// </summary>
public static double DegreesFromRadians(double radians) 
{double degrees = radians * 57.295779513082325;return degrees ;}
/// <summary>
/// The multiplier is π/180.
/// </summary>
public static double RadiansFromDegrees(double degrees) 
{double radians = degrees * 0.017453292519943295;return radians ;}
/// <summary>
/// Creates the error with a {0} format placeholder filled by value, and throws it.
/// </summary>
public static void ThrowFloatCastError(string function, string value) 
{throw ErrorFactory.Create(function, "Unable to cast [{0}] to a float.", value);}
/// <summary>
/// Integer version of the cast error; always throws.
/// </summary>
public static void ThrowIntCastError(string function, string value) 
{throw ErrorFactory.Create(function, "Unable to cast [{0}] to an integer.", value);}
/// <summary>
/// Generic number cast error used by LOG, LOG10, POWER and RADIANS; always throws.
/// </summary>
public static void ThrowNumberCastError(string function, string value) 
{throw ErrorFactory.Create(function, "Unable to cast [{0}] to number.", value);}
/// <summary>
/// Always throws; the value is placed in the message.
/// </summary>
public static void ThrowNegativeError(string function, string value) 
{throw ErrorFactory.Create(function, "This argument requires a positive number. Provided: [{0}].", value);}
/// <summary>
/// The cast truncates toward zero, so -2.7 becomes -2.
/// </summary>
public static long ToLong(double value) 
{long result = (long) value;return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// MONTH passes its single argument to the shared MonthEngine, which produces the month number.
/// </summary>
internal class MonthFunction : FunctionBase, IFunction {
/// <summary>
/// Engine is one static instance reused across calls.
/// </summary>
private static MonthEngine Engine = new MonthEngine();public string Describe() {string info = "<rsb:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.formatters.example/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></rsb:info>";return info;}
/// <summary>
/// Only the argument count is checked here.
/// </summary>
public override string Evaluate(string[] args) 
{string result ;bool flag = args.Length == 1 ;if(!flag )
{throw ErrorFactory.Create("MONTH" , "You must set one parameter." );}result = Engine.Apply(args [0 ] );return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// NCHAR turns an integer code from 0 through 65535 into a one-character string. Example: NCHAR(65)
/// returns "A".
/// </summary>
internal class NcharFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></rsb:info>";return info;}
/// <summary>
/// A null argument returns a string holding the NUL character, not null. Text that cannot be parsed
/// becomes -1, which falls outside the range, as does any code above 65535; both return null.
/// Exactly one argument is required.
/// </summary>
public override string Evaluate(string[] args) 
{int code ;string result ;bool flag = args.Length == 1 ;if(!flag )
{throw ErrorFactory.Create(ScriptUtil.FunctionName(this), "You must set one parameter." );}flag = !(args [0 ] == null );if(!flag )
{result = "" + '\0';}else 
{code = - 1 ;try 
{code = int.Parse(args [0 ] );}catch (System.Exception) 
{}flag = code >= 0 && !(code > 65535);if(!flag )
{result = null ;}else 
{result = "" + ((char) code);}}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// PATINDEX turns a LIKE-style pattern into a regular expression and returns the 1-based start of
/// the first match, or "0" when nothing matches.
/// </summary>
internal class PatIndexFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></rsb:info>";return info;}
/// <summary>
/// Where % sits decides how the match is anchored. With % at both ends the pattern is stripped and
/// matched anywhere. With only a leading % it gets "$" and must end the text. With only a trailing
/// % it gets "^" and must start the text. A pattern with no % returns "0" at once. A null or empty
/// pattern returns null. Example: PATINDEX('%b_d%', 'abcde') becomes "b.d", which matches at index
/// 1, so the result is "2".
/// </summary>
public override string Evaluate(string[] args) 
{string pattern ;bool leading , trailing ;TextBuilder builder ;int position ;char ch ;System.Text.RegularExpressions.Regex regex ;System.Text.RegularExpressions.Match match ;string result ;bool flag = args [0 ] != null && args [0 ].Length > 0 ;if(!flag )
{result = null ;}else 
{pattern = args [0 ] ;leading = false ;trailing = false ;flag = !pattern.StartsWith("%" );if(!flag )
{leading = true ;}flag = !pattern.EndsWith("%" );if(!flag )
{trailing = true ;}flag = !leading || !trailing ;if(!flag )
{pattern = StringUtil.SubstringRange(pattern, 1, pattern.Length - 1);}else 
{flag = !leading ? true : trailing ;if(!flag )
{pattern = StringUtil.SubstringFrom(pattern, 1) + "$";}else 
{flag = leading || !trailing ;if(!flag )
{pattern = "^" + StringUtil.SubstringRange(pattern, 0, pattern.Length - 1);}else 
{return "0";}}}builder = new TextBuilder();
// inSet is true while the loop copies a [...] character set verbatim, from the opening '[' through
// its closing ']'.
bool inSet = false ;position = 0 ;while(position < pattern.Length ){ch = pattern [position ];
// Outside a set, '_' becomes '.', which matches any single character. A '[', a character inside a
// set, and the added "^" or "$" anchor at either end are copied raw. Every other character is
// regex-escaped, so '.' or '+' matches literally.
flag = !(ch == '_' ) || inSet ;if(!flag )
{builder.Append(".");}else if(inSet || ch == '[' || (position == 0 && !leading )
|| (position == pattern.Length - 1 && !trailing ))
{builder.Append(ch);inSet = ch != ']' && (inSet || ch == '[');}else 
{builder.Append(System.Text.RegularExpressions.Regex.Escape(ch.ToString()));}++position ;}
// The built string is now the regular expression that replaces the LIKE-style pattern.
pattern = builder.ToString();
// Singleline lets the '.' made from '_' also match a newline.
regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Singleline);
// The regex index is 0-based, so 1 is added to get the SQL-style position.
match = regex.Match(args [1 ] );flag = !match.Success ;if(!flag )
{result = "" + (match.Index + 1);}else 
{result = "0";}}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// PI returns π as a string, converted with "" + double.
/// </summary>
internal class PiFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></rsb:info>";return info;}
/// <summary>
/// Any argument at all throws.
/// </summary>
public override string Evaluate(string[] args) 
{string result ;bool flag = args.Length == 0 ;if(!flag )
{throw ErrorFactory.Create("PI" , "No parameters are accepted." );}result = "" + 3.141592653589793;return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// POWER parses both arguments as doubles and returns Math.Pow of them as a string.
/// </summary>
internal class PowerFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></rsb:info>";return info;}
/// <summary>
/// The same one-element values array is reused for both parses. The base is copied into number
/// before the exponent overwrites the slot.
/// </summary>
public override string Evaluate(string[] args) 
{double[] values ;double number , exponent ;string result ;bool flag = args.Length == 2 ;if(!flag )
{throw ErrorFactory.Create("POWER" , "Two parameters are required." );}values = new double[1 ];flag = MathHelper.TryParseDouble(args [0 ] , values );if(!flag )
{MathHelper.ThrowNumberCastError("POWER" , args [0 ] );}number = values [0 ] ;flag = MathHelper.TryParseDouble(args [1 ] , values );if(!flag )
{MathHelper.ThrowNumberCastError("POWER" , args [1 ] );}exponent = values [0 ] ;result = "" + System.Math.Pow(number, exponent);return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// QUOTENAME wraps the text in delimiters and doubles every occurrence of the closing delimiter
/// inside it. Example: "a]b" becomes "[a]]b]", and with the quote "'", "O'Neil" becomes
/// "'O''Neil'".
/// </summary>
internal class QuoteNameFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></rsb:info>";return info;}
/// <summary>
/// One or two arguments are accepted. Text that is null, empty or longer than 128 characters
/// returns null. The delimiter is the first character of the second argument, and any character is
/// taken. It defaults to ']', and '[' is mapped to ']', so bracket quoting opens with '[' and
/// closes with ']'.
/// </summary>
public override string Evaluate(string[] args) 
{string text ;char quote ;TextBuilder builder ;int position ;char ch ;string result ;bool flag = args.Length >= 1 ;if(!flag )
{throw ErrorFactory.Create(ScriptUtil.FunctionName(this), "At least one parameter is required." );}flag = args.Length <= 2 ;if(!flag )
{throw ErrorFactory.Create(ScriptUtil.FunctionName(this), "You must set two parameters." );}flag = args [0 ] != null && args [0 ].Length > 0 && !(args [0 ].Length > 128);if(!flag )
{result = null ;}else 
{text = args [0 ] ;flag = args.Length > 1 && args [1 ] != null && args [1 ].Length > 0 ;if(!flag )
{quote = ']';}else 
{quote = args [1 ] [0 ];}flag = !(quote == '[');if(!flag )
{quote = ']';}builder = new TextBuilder();flag = !(quote == ']');if(!flag )
{builder.Append('[');}else 
{builder.Append(quote);}position = 0 ;while(position < text.Length ){ch = text [position ];flag = !(ch == quote );if(!flag )
{builder.Append(ch).Append(ch);}else 
{builder.Append(ch);}++position ;}builder.Append(quote);result = builder.ToString();}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// RADIANS parses the first argument and multiplies it by π/180 through MathHelper. Extra arguments
/// are ignored.
/// </summary>
internal class RadiansFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></rsb:info>";return info;}
/// <summary>
/// A value that fails to parse throws through ThrowNumberCastError.
/// </summary>
public override string Evaluate(string[] args) 
{double[] values ;string result ;bool flag = args.Length >= 1 ;if(!flag )
{throw ErrorFactory.Create("RADIANS" , "You must set one parameter." );}values = new double[1 ];flag = MathHelper.TryParseDouble(args [0 ] , values );if(!flag )
{MathHelper.ThrowNumberCastError("RADIANS" , args [0 ] );}result = "" + MathHelper.RadiansFromDegrees(values [0 ]);return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// RAND uses a time-based seed when it gets no arguments. Otherwise it parses the first argument as
/// an int seed, and a given seed always returns the same value.
/// </summary>
internal class RandFunction : FunctionBase, IFunction {
/// <summary>
/// Describe: a fixed descriptor string.
/// </summary>
public string Describe() {string info = "<rsb:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.formatters.example/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></rsb:info>";return info;}
/// <summary>
/// Arguments after the first are ignored, and a seed that is not an integer throws through
/// ThrowIntCastError.
/// </summary>
public override string Evaluate(string[] args) 
{int[] seed ;string result ;bool flag = !(args.Length == 0 );if(!flag )
{result = "" + MathHelper.RandomValue();}else 
{seed = new int[1 ];flag = MathHelper.TryParseInt(args [0 ] , seed );if(!flag )
{MathHelper.ThrowIntCastError("RAND" , args [0 ] );}result = "" + MathHelper.SeededRandomValue(seed [0 ]);}return result ;}
}
}
namespace Ldap.Scripts {
/// <summary>
/// REPLACE passes the text, search string and replacement to the shared ReplaceEngine.
/// </summary>
internal class ReplaceFunction : FunctionBase, IFunction {
/// <summary>
/// Engine is a static instance used by every REPLACE call.
/// </summary>
private static ReplaceEngine Engine = new ReplaceEngine();public string Describe() {string info = "<rsb:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'><ns prefix=SqlString         name=http://www.formatters.example/formatters/string /><input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' /><input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The new string.'/></rsb:info>";return info;}
/// <summary>
/// A null argument array, or any count other than three, throws. If any of the three strings is
/// null, the result is null and the engine is not called.
/// </summary>
public override string Evaluate(string[] args) 
{string result ;bool flag = args != null && args.Length == 3 ;if(!flag )
{throw ErrorFactory.Create(ScriptUtil.FunctionName(this), "You must set three parameters." );}flag = args [0 ] != null && args [1 ] != null && args [2 ] != null ;if(!flag )
{result = null ;}else 
{result = Engine.Apply(args [0 ], args [1 ], args [2 ]);}return result ;}
}
}
