/*
 * Builds typed row values for query expressions. Every formula gives a per-row value through
 * GetValue(context, resultSet), a result descriptor through GetColumn and a flag through
 * ShouldSkip, and composite formulas get these from their child formulas. FunctionFormula resolves
 * its function node through the context once, evaluates the argument formulas into an array it
 * reuses, and passes them to the node through a binding whose result type is set only for that
 * call. Most subclasses replace GetColumn with a rule that derives a type code from the argument
 * types, then convert non-null base values to it. Descriptors are built on the first GetColumn
 * call and then reused, so later calls with another context get the same descriptor.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Transactions;
using System.Web;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Management;

namespace DataProvider
{
/// <summary>
/// Gets the column type for a reference whose item is a source expression. It builds a formula for
/// the single item that the source statement's Ga list yields, asks that formula for its descriptor
/// and caches it.
/// </summary>
internal 		sealed		class LazyColumnFormula		:	ColumnAccessor
{

public LazyColumnFormula(ColumnItem item) : base(item) {}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (this.cachedType == null)
{
SourceExpression source = ((SourceExpression) this.columnRef.GetItem());
SelectStatement statement = source.GetSource();

ItemList2<SqlNode> items = statement.Ga();

// Only a one-item list is resolved. With zero or several items the result is null, and because
// nothing is cached, each later call repeats the whole lookup.
if (items.GetCount() == 1)
{
IResultFactory formula = new FormulaBuilder().we(items.GetAt(0));

this.cachedType = formula.GetColumn(context);

}
}
ColumnDescriptor2 result = this.cachedType;

return result;

}

}

}

namespace DataProvider
{

/// <summary>
/// Base for function-call formulas. GetTable resolves the function node, GetValue fills the
/// arguments and evaluates the node or reads an aggregate, and GetColumn derives the result type.
/// Subclasses reuse GetArgument, GetArgumentCount and GetBinding.
/// </summary>
internal 		class FunctionFormula		:	SchemaValueProvider
{

/// <summary>
/// Sized once to the number of argument formulas and overwritten on every GetValue, so evaluations
/// of the same instance must not overlap.
/// </summary>
protected internal readonly object[] arguments;

protected internal readonly FunctionCall column;

private 		readonly		string		functionName;

private 		readonly		RecordList2<IResultFactory>		formulas;

/// <summary>
/// Stays null until GetTable first runs. ShouldSkip checks determinism only once it is set.
/// </summary>
private		IDataNode		function;

private		ColumnDescriptor2		resultColumn;

private		FormulaContext		formulaContext;

public FunctionFormula(FunctionCall call, string name, 		RecordList2<IResultFactory>		argumentFormulas)
{
column = call;
functionName = name;
formulas = argumentFormulas;
function = null;
// A null formula list gives a zero-length array, so the argument loop in GetValue does nothing.
this.arguments = new object[formulas == null ? 0 : formulas.Length()];
formulaContext = null;

}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
IDataNode node = GetTable(context);


// An aggregate is not computed here. Its value is read from the result set at the id of the column
// the context finds for this call, and the call fails when no such column exists.
if (node.IsAggregate())
{
ConnectionSettings5 found = context.FindColumn(column);

if (found == null)
{
throw ErrorFactory5.d("Formula", "Unable to find the '{0}' column in the ResultSet.", new object[] { column.l() });

}

return resultSet.Ve(found.GetId());

}
else
{
// Only a ScalarFunction node supplies per-argument expected types. Without them the date handling
// below is skipped for every argument.
int[] indexes = null;

if (node is ScalarFunction)
{
indexes = ((ScalarFunction) node).GetIndexes();

}

for (int index = 0; index < this.arguments.Length; index++)
{
IResultFactory formula = formulas.GetAt(index);

// A null argument formula contributes a null value rather than failing.
object value = formula == null ? null : formula.GetValue(context, resultSet);

// Conversion needs all of these: the index lies within indexes, the context accepts date-times,
// the formula is a ColumnAccessor whose column code is 16, the expected type is 6 and the value is
// a string. For example, a string read from a code-16 column for an argument with indexes[i] == 6
// is passed through the reader's wb before it is stored.
if (indexes != null && index < indexes.Length && context.IsDateTimeAccepted() && formula is ColumnAccessor && formula.GetColumn(context).cjl == 16)
{
int expectedType = indexes[index];

if (expectedType == 6 && value is string)
{
value = context.GetReader().wb(value, null);
}
}

this.arguments[index] = value;
}

// The result type is set just for this call. The finally block clears it even when Evaluate
// throws, so the shared binding never keeps a stale type.
FormulaContext binding = GetBinding(context);

binding.SetResultType(GetColumn(context));

try
{
return node.Evaluate(binding, this.arguments);

}
finally
{
binding.SetResultType(null);

}

}

}

/// <summary>
/// Type resolution, cached after first success. The node's GetArgumentCount value serves as the
/// type code. When that value is -99, the code tries the aggregate column found in the context,
/// then the first typed argument, and only then builds a descriptor from the code itself.
/// </summary>
public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (resultColumn == null)
{
IDatabase connection = context.GetConnection();

IDataNode node = GetTable(context);

int dataType = node.GetArgumentCount();

if (-99 == dataType)
{
if (node.IsAggregate())
{
ConnectionSettings5 found = context.FindColumn(column);

if (found != null)
{
// The found entry's four getters supply the type code and the three size figures in constructor
// order.
resultColumn = new ColumnDescriptor2(found.GetPort(), found.GetRetryCount(), found.GetRetryDelay(), found.GetPoolSize());

}
}

if (resultColumn == null)
{
// Only nodes with HasFilter take a type from their arguments. The first argument whose code is not
// -99 wins; for argument codes -99, 11, 7 the second argument's descriptor is used.
if (node.HasFilter() && formulas != null)
{
for (int index = 0; index < formulas.Length(); index++)
{
ColumnDescriptor2 argumentColumn = formulas.GetAt(index).GetColumn(context);

if (-99 != argumentColumn.cjl)
{
resultColumn = argumentColumn;

break;
}
}

}
}
}

if (resultColumn == null)
{
// Default sizes come from DataTypeNames.q for the code alone. This also covers a code of -99 when
// no other source produced a descriptor.
int[] sizes = DataTypeNames.q(connection, dataType, null, null, null, false);

resultColumn = new ColumnDescriptor2(dataType, sizes[0], sizes[1], sizes[2]);

}
}

ColumnDescriptor2 result = resultColumn;

return result;

}

/// <summary>
/// Resolves the node through context.CreateResolver on the first call only. Exceptions pass through
/// unchanged, and a null result raises an error that names the function.
/// </summary>
public 		override		IDataNode		GetTable(EngineContextBase context)
{

//  Get the FunctionInfo.

if (function == null)
{
try
{
function = context.CreateResolver(column);
}
catch (Exception)
{
throw;

}

if (function == null)
{
throw ErrorFactory5.d("Formula", "The function '{0}' is not supported.", functionName);

}
}

return function;

}

/// <summary>
/// A resolved non-deterministic function never skips. Otherwise the formula skips only when every
/// argument formula is present and skips itself; one null entry makes the result false. Zero
/// arguments give true.
/// </summary>
public 		override		bool		ShouldSkip()
{
if (function != null && !function.IsDeterministic())
{
return false;
}

bool skip = true;

using (ItemEnumerator<IResultFactory> enumerator = formulas.CreateEnumerator())

{

while (enumerator.MoveNext())
{
IResultFactory formula = enumerator.Current;

if (formula == null || !(formula.ShouldSkip()))
{
skip = false;

break;

}

}

}

return skip;

}

protected internal int GetArgumentCount()
{
return formulas == null ? 0 : formulas.Length();

}

protected internal IResultFactory GetArgument(int index)
{
IResultFactory formula = formulas.GetAt(index);

return formula;

}

/// <summary>
/// The binding is created once from the connection, cast to IDatabaseEx, and the argument formulas.
/// It is then reused for every evaluation of this formula.
/// </summary>
protected internal FormulaContext GetBinding(EngineContextBase context)
{
if (formulaContext == null)
{
formulaContext = new DataFormulaContext((IDatabaseEx) context.GetConnection(), formulas);

}

FormulaContext result = formulaContext;

return result;

}

}

}

namespace DataProvider
{

/// <summary>
/// Handles a function whose first argument is text to be parsed. When that argument is a column
/// accessor, the text is loaded once into a ParserHolder stored in the context under the column's
/// lower-case name. Later rows reuse that holder, whose parser takes the place of the first
/// argument.
/// </summary>
internal 		sealed		class ParsedTextFormula		:	FunctionFormula
{

public ParsedTextFormula(FunctionCall call, string name, RecordList2<IResultFactory> argumentFormulas) : base(call, name, argumentFormulas) {}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
// With no arguments, the function is not evaluated and the result is null.
if (this.GetArgumentCount() <= 0)
{
return null;

}

IResultFactory formula = GetArgument(0);

if (formula is ColumnAccessor)
{
string key = ((ColumnAccessor) formula).GetLowerName();

// The cache key depends only on the column name, so another formula in the same context that reads
// the same column shares this holder.
ParserHolder holder = (ParserHolder) context.GetValue(key);

if (holder == null)
{
string text = (string) formula.GetValue(context, resultSet);

// When StringUtil.vO(text) holds, null is returned and nothing is stored, so the next row tries
// again.
if (StringUtil.vO(text))
{
return null;

}

holder = new ParserHolder();

holder.LoadText(text);

context.SetValue(key, holder);

}

IDataNode node = GetTable(context);

// Unlike the base path, this path does no aggregate lookup, does no date conversion and does not
// set a result type on the binding.
this.arguments[0] = holder.parser;

for (int index = 1; index < this.arguments.Length; index++)
{
this.arguments[index] = GetArgument(index).GetValue(context, resultSet);
}

return node.Evaluate(GetBinding(context), this.arguments);

}

// A first argument that is not a column accessor takes the ordinary function path.
return base.GetValue(context, resultSet);

}

/// <summary>
/// Holds a JsonResponseReader set up with fixed options in the constructor. Its ClearValue disposes
/// the reader, so a cleared holder must not be used for further parsing.
/// </summary>
internal sealed		class ParserHolder		:	IResettable
{

public readonly JsonResponseReader parser;

public ParserHolder()
{
parser = new JsonResponseReader(null);

parser.p(true);

parser.C("CacheContent=False");

parser.C("FireEventsOnBrackets=True");

parser.C("StringProcessingOptions=1");

}

public 		void		LoadText(string text)
{
parser.P(text);

}

public 		void		ClearValue()
{
parser.Dispose();

}

}

}

}

namespace DataProvider
{

/// <summary>
/// Ignores its arguments and the function node and returns the row number that
/// DefaultEngineContext.U supplies. A context of any other class causes an InvalidCastException.
/// </summary>
internal 		sealed		class RowNumberFormula		:	FunctionFormula
{

public RowNumberFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "_ROW_NUMBER_", argumentFormulas) {}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object rowNumber = ((DefaultEngineContext) context).U();

return rowNumber;

}

}

}

namespace DataProvider
{

/// <summary>
/// The value comes from the base function path. The result type is the first argument's descriptor,
/// cached on first use, so at least one argument is required.
/// </summary>
internal 		sealed		class NegateFormula		:	FunctionFormula
{

private		ColumnDescriptor2		cachedColumn;

public NegateFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "NEGATE", argumentFormulas) {}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
ColumnDescriptor2 result = cachedColumn == null ? cachedColumn = GetArgument(0).GetColumn(context) : cachedColumn;

return result;

}

}

}

namespace DataProvider
{

/// <summary>
/// Widens the type code of the base result for sums: 2 becomes 19, 18 and 19 become 20, 14 becomes
/// 11, and 10 and 11 become 12. Codes 12, 13 and all other codes keep the base descriptor
/// unchanged.
/// </summary>
internal 		sealed		class SumFormula		:	FunctionFormula
{

private		ColumnDescriptor2		sumColumn;

public SumFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "SUM", argumentFormulas) {}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (sumColumn == null)
{
ColumnDescriptor2 baseColumn = base.GetColumn(context);
int dataType = -1;

switch (baseColumn.cjl)
{
case 2:
dataType = 19;

break;
case 18:
dataType = 20;

break;
case 19:
dataType = 20;

break;
case 14:
dataType = 11;

break;
case 11:
dataType = 12;

break;
case 12:
break;
case 13:
break;
case 10:
dataType = 12;

break;
}

if (dataType == -1)
{
sumColumn = baseColumn;

}
else
{
// A widened type gets default sizes from DataTypeNames.q, so the base column's size figures are
// not carried over.
int[] sizes = DataTypeNames.q(context.GetConnection(), dataType, null, null, null, false);

sumColumn = new ColumnDescriptor2(dataType, sizes[0], sizes[1], sizes[2]);

}
}

ColumnDescriptor2 result = sumColumn;

return result;

}

}

}

namespace DataProvider
{

//  Returns the average/mean value over all rows.

internal 		sealed		class AverageFormula		:	FunctionFormula
{

/// <summary>
/// Cached result type. Codes 17, 6, 7 and 5 keep the base descriptor; every other code becomes 8
/// with default sizes. For example, a base code of 11 gives an 8 column.
/// </summary>
private		ColumnDescriptor2		averageColumn;

public AverageFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "AVG", argumentFormulas) {}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (averageColumn == null)
{
ColumnDescriptor2 baseColumn = base.GetColumn(context);
int dataType = -1;

switch (baseColumn.cjl)
{
case 17:
break;
case 6:
break;
case 7:
break;
case 5:
break;
default:
dataType = 8;

break;
}

if (dataType == -1)
{
averageColumn = baseColumn;

}
else
{
int[] sizes = DataTypeNames.q(context.GetConnection(), dataType, null, null, null, false);

averageColumn = new ColumnDescriptor2(dataType, sizes[0], sizes[1], sizes[2]);

}
}

ColumnDescriptor2 result = averageColumn;

return result;

}

}

}

namespace DataProvider
{

internal 		sealed		class GreatestFormula		:	FunctionFormula
{

private		ColumnDescriptor2		greatestColumn;

public GreatestFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "GREATEST", argumentFormulas) {}

/// <summary>
/// Null passes through unconverted. Any other value is converted by the reader's eV to the code and
/// r figure of the descriptor from GetColumn.
/// </summary>
public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = base.GetValue(context, resultSet);

if (value == null)
{
return null;

}

ColumnDescriptor2 resultType = GetColumn(context);

return context.GetReader().eV(value, resultType.cjl, resultType.r, null);

}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
// The first argument seeds the type. Each later argument replaces it when
// TypeCoercionRules.MatchesTypeRule(current, next) is true, so with arguments A, B and C the
// result is C if both tests pass, or A if neither does. With no arguments the call throws.
if (greatestColumn == null)
{
int count = this.GetArgumentCount();

for (int index = 0; index < count; index++)
{
ColumnDescriptor2 argumentColumn = GetArgument(index).GetColumn(context);

if (greatestColumn == null || TypeCoercionRules.MatchesTypeRule(greatestColumn.cjl, argumentColumn.cjl))
{
greatestColumn = argumentColumn;

}
}

if (greatestColumn == null)
{
throw ErrorFactory5.d("Formula", "Invalid GREATEST expression.");

}
}

return greatestColumn;

}

}

}

namespace DataProvider
{

internal 		sealed		class LeastFormula		:	FunctionFormula
{

private		ColumnDescriptor2		leastColumn;

/// <summary>
/// The same value conversion and type rule as GreatestFormula, with the LEAST name.
/// </summary>
public LeastFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "LEAST", argumentFormulas) {}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = base.GetValue(context, resultSet);

if (value == null)
{
return null;

}

ColumnDescriptor2 resultType = GetColumn(context);

return context.GetReader().eV(value, resultType.cjl, resultType.r, null);

}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (leastColumn == null)
{
int count = this.GetArgumentCount();

for (int index = 0; index < count; index++)
{
ColumnDescriptor2 argumentColumn = GetArgument(index).GetColumn(context);

if (leastColumn == null || TypeCoercionRules.MatchesTypeRule(leastColumn.cjl, argumentColumn.cjl))
{
leastColumn = argumentColumn;

}
}

if (leastColumn == null)
{
throw ErrorFactory5.d("Formula", "Invalid LEAST expression.");

}
}

return leastColumn;

}

}

}

namespace DataProvider
{

internal 		sealed		class ExpressionFormula		:	FunctionFormula
{

private		ColumnDescriptor2		expressionColumn;

public ExpressionFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "EXPR", argumentFormulas) {}

/// <summary>
/// Result type for an operator expression with arguments (operator text, left, right). A column
/// found in the context for this call takes priority. Without one, the type comes from the operator
/// kind or from ResultTypeMatrix on both operand codes. A single argument passes its own code
/// through, and any other argument count leaves -99.
/// </summary>
public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (this.expressionColumn == null)
{
IDatabase connection = context.GetConnection();

int dataType = -99;

int? size = null;

int? precision = null;

int? scale = null;

ConnectionSettings5 found = context.FindColumn(column);

if (found != null)
{
dataType = found.GetPort();

size = found.GetRetryCount();

precision = found.GetRetryDelay();

scale = found.GetPoolSize();

}
else
{
int count = this.GetArgumentCount();

if (count == 3)
{
// The operator is evaluated with a null result set, so it must not depend on row data.
object operatorText = GetArgument(0).GetValue(context, null);

OperatorKind kind = ExpressionFunction.ParseOperator((string) operatorText);

if (kind == OperatorKind.Concat)
{
dataType = 16;

}
else
{
ColumnDescriptor2 leftColumn = GetArgument(1).GetColumn(context);

ColumnDescriptor2 rightColumn = GetArgument(2).GetColumn(context);

dataType = ResultTypeMatrix.LookupResultType(leftColumn.cjl, rightColumn.cjl);

// For a result code that passes DataTypeNames.U or q, precision and scale are the larger of each
// operand's figures when both operands pass, or else those of the one operand that does. For
// example, left U=10, r=2 and right U=18, r=0 give precision 18 and scale 2.
if (DataTypeNames.U(dataType) || DataTypeNames.q(dataType))
{
bool leftNumeric = DataTypeNames.U(leftColumn.cjl) || DataTypeNames.q(leftColumn.cjl);

bool rightNumeric = DataTypeNames.U(rightColumn.cjl) || DataTypeNames.q(rightColumn.cjl);

if (leftNumeric && rightNumeric)
{
precision = leftColumn.U > rightColumn.U ? leftColumn.U : rightColumn.U;

scale = leftColumn.r > rightColumn.r ? leftColumn.r : rightColumn.r;

}
else
{
if (leftNumeric)
{
precision = leftColumn.U;

scale = leftColumn.r;

}
else
{
precision = rightColumn.U;

scale = rightColumn.r;

}
}

if (connection is ConnectionContext)
{
TypeDescriptorFactory factory = ((ConnectionContext) connection).GetMetadataProvider();

int minPrecision = factory.GetSize(dataType);

int minScale = factory.GetScale(dataType);

// Values are raised to the metadata minimums. A null, equal or smaller value becomes the minimum;
// for example, precision 5 with minimum 10 gives 10.
precision = (precision.GetValueOrDefault() > minPrecision && precision.HasValue) ? precision : (minPrecision);

scale = (scale.GetValueOrDefault() > minScale && scale.HasValue) ? scale : (minScale);

}
}
}
}
else
{
if (count == 1)
{
dataType = GetArgument(0).GetColumn(context).cjl;

}
}
}

if (connection is ConnectionContext)
{
this.expressionColumn = ((ConnectionContext) connection).GetMetadataProvider().ResolveDescriptor(dataType, size, precision, scale);
}
else
{
// Without a ConnectionContext, the found size and the derived precision and scale are dropped, and
// DataTypeNames.q supplies default sizes for the code.
int[] sizes = DataTypeNames.q(context.GetConnection(), dataType, null, null, null, false);

this.expressionColumn = new ColumnDescriptor2(dataType, sizes[0], sizes[1], sizes[2]);

}
}

ColumnDescriptor2 result = this.expressionColumn;

return result;

}

/// <summary>
/// Unlike the sibling formulas, this one hands a null result to eV as well, instead of returning
/// null at once.
/// </summary>
public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = base.GetValue(context, resultSet);

ColumnDescriptor2 resultType = GetColumn(context);

object converted = context.GetReader().eV(value, resultType.cjl, resultType.r, null);

return converted;

}

}

}

namespace DataProvider
{

/// <summary>
/// Result type is the first argument's descriptor. Non-null values are converted to it, and null is
/// returned unchanged.
/// </summary>
internal 		sealed		class IsNullFormula		:	FunctionFormula
{

private		ColumnDescriptor2		valueColumn;

public IsNullFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "ISNULL", argumentFormulas) {}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = base.GetValue(context, resultSet);

if (value == null)
{
return null;

}

ColumnDescriptor2 resultType = GetColumn(context);

return context.GetReader().eV(value, resultType.cjl, resultType.r, null);

}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (this.valueColumn == null)
{
this.valueColumn = GetArgument(0).GetColumn(context);

}
ColumnDescriptor2 result = this.valueColumn;

return result;

}

}

}

namespace DataProvider
{

internal 		sealed		class CastFormula		:	FunctionFormula
{

private		ColumnDescriptor2		castColumn;

public CastFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "CAST", argumentFormulas) {}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{

//  CAST(expression, type [, length, precision]);

if (castColumn == null)
{
// The optional third and fourth arguments are evaluated with no result set, so they must be
// constants. Their meaning depends on the target type: length, precision, or precision and scale.
int count = this.GetArgumentCount();

object thirdArgument = null;

object fourthArgument = null;

if (count >= 4)
{
thirdArgument = GetArgument(2).GetValue(context, null);

fourthArgument = GetArgument(3).GetValue(context, null);
}
else
{
if (count >= 3)
{
thirdArgument = GetArgument(2).GetValue(context, null);

}
}

if (count >= 2)
{
string typeName = (string) GetArgument(1).GetValue(context, null);

int dataType;

object length = null;

object precision = null;

object scale = null;

// Type names are tried in order and the first match wins. Each branch sets the code and sends the
// third and fourth arguments to length, precision or scale as that type needs.
if (StringUtil.tN(typeName, "varchar") || StringUtil.tN(typeName, "string") || StringUtil.tN(typeName, "nvarchar") || StringUtil.tN(typeName, "nchar") || StringUtil.tN(typeName, "char") || StringUtil.tN(typeName, "text") || StringUtil.tN(typeName, "ntext"))
{
dataType = 16;

length = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "tinyint"))
{
dataType = 14;

precision = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "short") || StringUtil.tN(typeName, "smallint") || StringUtil.tN(typeName, "int16"))
{
dataType = 10;

precision = thirdArgument;
}
else
{
if (StringUtil.tN("int", typeName) || StringUtil.tN("integer", typeName) || StringUtil.tN("int32", typeName))
{
dataType = 11;

precision = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "long") || StringUtil.tN(typeName, "bigint") || StringUtil.tN(typeName, "int64"))
{
dataType = 12;

precision = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "real"))
{
dataType = 15;

precision = thirdArgument;

scale = fourthArgument;
}
else
{
if (StringUtil.tN(typeName, "double") || StringUtil.tN(typeName, "float"))
{
dataType = 8;

precision = thirdArgument;

scale = fourthArgument;
}
else
{
if (StringUtil.tN(typeName, "decimal") || StringUtil.tN(typeName, "numeric") || StringUtil.tN(typeName, "number"))
{
dataType = 7;

precision = thirdArgument;

scale = fourthArgument;

// Precision with no scale gives scale 0; CAST(x, 'decimal', 10) becomes precision 10, scale 0.
if (precision != null && scale == null)
{
scale = 0;
}
}
else
{
if (StringUtil.tN(typeName, "bool") || StringUtil.tN(typeName, "boolean") || StringUtil.tN(typeName, "bit"))
{
dataType = 3;
}
else
{
// The datetime test runs before the date test. Both use StringUtil.tU on StringUtil.vS(typeName)
// rather than tN.
if (StringUtil.tU(StringUtil.vS(typeName), "datetime", true) || StringUtil.tN(typeName, "timestamp"))
{
dataType = 6;

scale = thirdArgument;
}
else
{
if (StringUtil.tU(StringUtil.vS(typeName), "date", true))
{
dataType = 5;

scale = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "time"))
{
dataType = 17;

scale = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "guid") || StringUtil.tN(typeName, "uuid"))
{
dataType = 9;

length = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "binary"))
{
dataType = 1;

length = thirdArgument;
}
else
{
if (StringUtil.tN(typeName, "varbinary"))
{
dataType = 1;

length = thirdArgument;
}
else
{
// A name that matches no branch always throws. longvarbinary gets its own message, and every other
// name is reported as unknown.
if (StringUtil.tN(typeName, "longvarbinary"))
{
throw ErrorFactory5.d("sql:function", "{0} is not supported as a target type for CAST.", new object[] { typeName });
}

throw ErrorFactory5.d("sql:function", "Unknown datatype: {0}.", new object[] { typeName });
}

}
}
}
}
}
}
}
}
}
}
}
}
}
}

IDatabase connection = context.GetConnection();

if (connection is ConnectionContext)
{
ColumnDescriptor2 resolved = ((ConnectionContext) connection).GetMetadataProvider().ResolveDescriptor(dataType, length, precision, scale);

// The metadata provider resolves the sizes, but the type code from the name is kept.
castColumn = new ColumnDescriptor2(dataType, resolved.t, resolved.U, resolved.r);
}
else
{
// Without a ConnectionContext, the size arguments are passed to DataTypeNames.q as strings, or as
// null when absent.
int[] sizes = DataTypeNames.q(connection, dataType, length == null ? null : length.ToString(), precision == null ? null : precision.ToString(), scale == null ? null : scale.ToString(), false);

castColumn = new ColumnDescriptor2(dataType, sizes[0], sizes[1], sizes[2]);

}
}

// Reached with castColumn still null only when fewer than two arguments were given.
if (castColumn == null)
{
throw ErrorFactory5.d("Formula", "Invalid CASE expression.");

}
}

ColumnDescriptor2 result = castColumn;

return result;

}

}

}

namespace DataProvider
{

internal 		sealed		class ModFormula		:	FunctionFormula
{

private		ColumnDescriptor2		modColumn;

//  Given two numbers, returns the remainder of the first number divided by the second number.

public ModFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "MOD", argumentFormulas) {}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = base.GetValue(context, resultSet);

if (value == null)
{
return null;

}

ColumnDescriptor2 resultType = GetColumn(context);

return context.GetReader().eV(value, resultType.cjl, resultType.r, null);

}

/// <summary>
/// Type rule: if either operand is 8, then 7, then 15, that code wins. Otherwise the divisor alone
/// decides among 20, 12, 19, 11, 18, 10, 2 and 14, and any other divisor code throws. For example,
/// dividend 11 and divisor 10 give 10; dividend 7 and divisor 11 give 7.
/// </summary>
public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (this.modColumn == null)
{
int dividendType = GetArgument(0).GetColumn(context).cjl;

int divisorType = GetArgument(1).GetColumn(context).cjl;

int dataType = -99;

if (dividendType == 8 || divisorType == 8)
{
dataType = 8;

}
else
{
if (dividendType == 7 || divisorType == 7)
{
dataType = 7;

}
else
{
if (dividendType == 15 || divisorType == 15)
{
dataType = 15;

}
else
{
if (divisorType == 20)
{
dataType = 20;

}
else
{
if (divisorType == 12)
{
dataType = 12;

}
else
{
if (divisorType == 19)
{
dataType = 19;

}
else
{
if (divisorType == 11)
{
dataType = 11;

}
else
{
if (divisorType == 18)
{
dataType = 18;

}
else
{
if (divisorType == 10)
{
dataType = 10;

}
else
{
if (divisorType == 2)
{
dataType = 2;

}
else
{
if (divisorType == 14)
{
dataType = 14;
}

}
}
}
}
}
}
}
}
}
}

if (dataType == -99)
{
throw ErrorFactory5.d("Formula", "Invalid MOD expression.");

}

int[] sizes = DataTypeNames.q(context.GetConnection(), dataType, null, null, null, false);

this.modColumn = new ColumnDescriptor2(dataType, sizes[0], sizes[1], sizes[2]);

}

ColumnDescriptor2 result = this.modColumn;

return result;

}

}

}

namespace DataProvider
{

/// <summary>
/// Evaluates CASE in both its simple form, which compares an input value, and its searched form,
/// which tests each WHEN condition. The base list of argument formulas is null, so the inherited
/// argument array is empty. GetTable still resolves the node that decides the aggregate path.
/// </summary>
internal 		sealed		class CaseFormula		:	FunctionFormula
{

private		ColumnDescriptor2		caseColumn;

private 		readonly		IResultFactory		inputFormula;

private 		readonly		RecordList2<CaseBranch>		branches;

private 		readonly		IResultFactory		elseFormula;

public CaseFormula(FunctionCall call, IResultFactory input, 		RecordList2<CaseBranch>		caseBranches, IResultFactory elseValue) : base(call, "CASE", null) 
{
inputFormula = input;

branches = caseBranches;

this.elseFormula = elseValue;

}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
IDataNode node = GetTable(context);

// An aggregate CASE reads its value from the result set, as FunctionFormula does.
if (node.IsAggregate())
{
ConnectionSettings5 found = context.FindColumn(column);

if (found == null)
{
throw ErrorFactory5.d("Formula", "Unable to find the '{0}' column in the ResultSet.", new object[] { column.l() });

}

return resultSet.Ve(found.GetId());

}

object value = EvaluateCase(context, resultSet);

if (value == null)
{
return null;

}

ColumnDescriptor2 resultType = GetColumn(context);

return context.GetReader().eV(value, resultType.cjl, resultType.r, null);

}

/// <summary>
/// The first THEN branch seeds the type, and later branches replace it when
/// MatchesTypeRule(current, next) holds. The ELSE type is then tested the same way. Zero branches
/// throw.
/// </summary>
public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (caseColumn == null)
{
for (int index = 0; index < branches.Length(); index++)
{
ColumnDescriptor2 branchColumn = branches.GetAt(index).GetColumn(context);

if (caseColumn == null || TypeCoercionRules.MatchesTypeRule(caseColumn.cjl, branchColumn.cjl))
{
caseColumn = branchColumn;

}
}

if (caseColumn == null)
{
throw ErrorFactory5.d("Formula", "Unable to read the WHEN expression.");

}

if (this.elseFormula != null)
{
ColumnDescriptor2 elseColumn = this.elseFormula.GetColumn(context);

if (TypeCoercionRules.MatchesTypeRule(caseColumn.cjl, elseColumn.cjl))
{
caseColumn = elseColumn;

}
}
}

ColumnDescriptor2 result = caseColumn;

return result;

}

/// <summary>
/// Any input or branch that does not skip gives false. When all of them skip, the result is true
/// only if an ELSE exists and skips too; without an ELSE it is false.
/// </summary>
public 		override		bool		ShouldSkip()
{
if (this.inputFormula != null && !(inputFormula.ShouldSkip()))
{
return false;

}

for (int index = 0; index < branches.Length(); index++)
{
CaseBranch branch = branches.GetAt(index);

if (!(branch.ShouldSkip()))
{
return false;

}
}

if (this.elseFormula != null && this.elseFormula.ShouldSkip())
{
return true;

}

return false;

}

/// <summary>
/// Branches are tried in order and the first match returns. If none matches, the ELSE value is
/// returned, or null when there is no ELSE.
/// </summary>
private 		object		EvaluateCase(EngineContextBase context, ResultSet resultSet)
{
bool hasInput;

object inputValue;

if (inputFormula != null)
{
inputValue = inputFormula.GetValue(context, resultSet);

hasInput = true;
}
else
{
inputValue = null;

hasInput = false;
}

if (branches != null)
{
for (int index = 0; index < branches.Length(); index++)
{
CaseBranch branch = branches.GetAt(index);

if (hasInput)
{
object branchValue = branch.GetCondition().GetValue(context, resultSet);

// Simple form. The input and WHEN values are compared through the cache's DD with
// ComparisonKind.Equal, and only a non-null true counts as a match, so a null comparison result
// never matches.
object matched = context.GetCache().DD(inputValue, branchValue, ComparisonKind.Equal);

if (matched != null && (bool) matched)
{
object result = branch.GetResult().GetValue(context, resultSet);

return result;

}
}
else
{
object branchValue = branch.GetValue(context, resultSet);

// Searched form. A failed branch returns the NoValue sentinel, compared by reference, so a
// matching branch whose THEN value is null still ends the search and yields null.
if (CaseBranch.NoValue != branchValue)
{
return branchValue;

}
}
}

}

if (this.elseFormula != null)
{
return this.elseFormula.GetValue(context, resultSet);

}

return null;

}

}

}

namespace DataProvider
{

/// <summary>
/// One WHEN/THEN pair. It is used directly in searched CASE and through GetCondition and GetResult
/// in simple CASE.
/// </summary>
internal 		sealed		class CaseBranch		:	SchemaValueProvider
{

/// <summary>
/// Compared by reference as a no-match marker, so it must never be returned as a real value.
/// </summary>
public 		static		object		NoValue = new object();

private 		readonly		IResultFactory		condition;

private 		readonly		IResultFactory		result;

public CaseBranch(IResultFactory whenFormula, IResultFactory thenFormula)
{
condition = whenFormula;

result = thenFormula;

}

public 		IResultFactory		GetCondition()
{
IResultFactory formula = condition;

return formula;

}

public 		IResultFactory		GetResult()
{
IResultFactory formula = result;

return formula;

}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object conditionValue = condition.GetValue(context, resultSet);

// The condition is evaluated once. A boolean true selects THEN; any other value goes to the
// reader's Vf with false as the fallback.
if (conditionValue is bool && (bool) conditionValue)
{
return result.GetValue(context, resultSet);

}

if (context.GetReader().Vf(conditionValue, false))
{
return result.GetValue(context, resultSet);

}

return NoValue;

}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
ColumnDescriptor2 column = result.GetColumn(context);

return column;

}

public 		override		bool		ShouldSkip()
{
// A missing WHEN or THEN formula forces the branch to be kept.
if (condition == null || result == null)
{
return false;

}

if (condition.ShouldSkip() && result.ShouldSkip())
{
return true;

}

return false;

}

}

}

namespace DataProvider
{

//  Returns the absolute value of the indicated numeric expression.

internal 		sealed		class AbsFormula		:	FunctionFormula
{

private		ColumnDescriptor2		absColumn;

public AbsFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "ABS", argumentFormulas) {}

/// <summary>
/// Returns null unchanged and converts any other value to the type of the first argument.
/// </summary>
public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = base.GetValue(context, resultSet);

if (value == null)
{
return null;

}

ColumnDescriptor2 resultType = GetColumn(context);

return context.GetReader().eV(value, resultType.cjl, resultType.r, null);

}

/// <summary>
/// With no arguments, absColumn stays null and the call throws.
/// </summary>
public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (this.absColumn == null)
{
int count = this.GetArgumentCount();

if (count > 0)
{
this.absColumn = GetArgument(0).GetColumn(context);
}

if (this.absColumn == null)
{
throw ErrorFactory5.d("Formula", "Invalid {0} expression.", "ABS");

}
}

ColumnDescriptor2 result = this.absColumn;

return result;

}

}

}

namespace DataProvider
{

internal 		sealed		class PowerFormula		:	FunctionFormula
{

private		ColumnDescriptor2		powerColumn;

public PowerFormula(FunctionCall call, 		RecordList2<IResultFactory>		argumentFormulas) : base(call, "POWER", argumentFormulas) {}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = base.GetValue(context, resultSet);

if (value == null)
{
return null;

}

ColumnDescriptor2 resultType = GetColumn(context);

return context.GetReader().eV(value, resultType.cjl, resultType.r, null);

}

/// <summary>
/// The result type follows the first argument only, not the second, and is cached on first use.
/// </summary>
public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
if (this.powerColumn == null)
{
int count = this.GetArgumentCount();

if (count > 0)
{
this.powerColumn = GetArgument(0).GetColumn(context);
}

if (this.powerColumn == null)
{
throw ErrorFactory5.d("Formula", "Invalid {0} expression.", "POWER");

}
}

ColumnDescriptor2 result = this.powerColumn;

return result;

}

}

}

namespace DataProvider
{

internal 		sealed		class NotFormula		:	SchemaValueProvider
{

private 		readonly		IResultFactory		operand;

public NotFormula(IResultFactory formula)
{
operand = formula;
}

/// <summary>
/// A null operand stays null. Any other value is read as a boolean through the reader's Vf and
/// negated. The result type is always the fixed ColumnDescriptor2.P.
/// </summary>
public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = operand.GetValue(context, resultSet);

if (value == null)
{
return null;

}

return !(context.GetReader().Vf(value, false));

}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
ColumnDescriptor2 column = ColumnDescriptor2.P;

return column;

}

public 		override		bool		ShouldSkip()
{
bool skip = operand.ShouldSkip();

return skip;

}

}

}

namespace DataProvider
{

/// <summary>
/// Returns its stored text as the value for every row, always skips, and reports no column
/// descriptor.
/// </summary>
internal 		sealed		class LiteralFormula		:	SchemaValueProvider
{

private 		readonly		string		text;

public LiteralFormula(string value)
{
text = value;

}

public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object value = text;

return value;

}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
ColumnDescriptor2 column = null;

return column;

}

public 		override		bool		ShouldSkip()
{
bool skip = true;

return skip;

}

}

}

namespace DataProvider
{

/// <summary>
/// Only ShouldSkip is defined here, and it returns false, so this formula is always kept.
/// </summary>
internal 		sealed		class UnsupportedFormula		:	SchemaValueProvider
{

private 		readonly		bxx		node;

public UnsupportedFormula(bxx expression)
{
node = expression;

}

public 		override		bool		ShouldSkip()
{
return false;

}

}

}

namespace DataProvider
{

internal 		sealed		class LogicalFormula		:	SchemaValueProvider
{

private 		readonly		IResultFactory		left;

private 		readonly		IResultFactory		right;

private 		readonly		CompareOperator		logicalOperator;

public LogicalFormula(IResultFactory leftFormula, 		CompareOperator		op, IResultFactory rightFormula)
{
left = leftFormula;

logicalOperator = op;

right = rightFormula;
}

/// <summary>
/// Both sides are always evaluated before any test, and any operator other than Or is treated as
/// AND. Nulls follow three-valued logic: OR(null, true) gives true and OR(null, false) gives null;
/// AND(null, false) gives false and AND(null, true) gives null; two nulls give null.
/// </summary>
public 		override		object		GetValue(EngineContextBase context, ResultSet resultSet)
{
object leftValue = left.GetValue(context, resultSet);

object rightValue = right.GetValue(context, resultSet);

if (logicalOperator == 		CompareOperator.Or)
{
if (leftValue != null && rightValue != null)
{
return context.GetReader().Vf(leftValue, false) || context.GetReader().Vf(rightValue, false);
}

if (leftValue != null)
{
return context.GetReader().Vf(leftValue, false) ? (object) true : null;
}

if (rightValue != null)
{
return context.GetReader().Vf(rightValue, false) ? (object) true : null;
}

return null;

}

if (leftValue != null && rightValue != null)
{
return context.GetReader().Vf(leftValue, false) && context.GetReader().Vf(rightValue, false);
}

if (leftValue != null)
{
return context.GetReader().Vf(leftValue, false) ? null : (object) false;
}

if (rightValue != null)
{
return context.GetReader().Vf(rightValue, false) ? null : (object) false;
}

return null;

}

public 		override		ColumnDescriptor2		GetColumn(EngineContextBase context)
{
ColumnDescriptor2 column = ColumnDescriptor2.P;

return column;

}

/// <summary>
/// Skipped only when both operands skip.
/// </summary>
public 		override		bool		ShouldSkip()
{
bool skip = left.ShouldSkip() && right.ShouldSkip();

return skip;

}

}

}
