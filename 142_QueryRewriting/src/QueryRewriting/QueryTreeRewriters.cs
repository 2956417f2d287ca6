/*
 * Rewriters that walk a parsed query tree and change it. One drops WHERE column references whose
 * metadata does not allow them and prunes the conditions left incomplete; one shifts <= and >
 * comparisons on columns of one type code; one tags pseudo columns and pseudo functions through a
 * descriptor property; one moves literal column values into named command parameters; one
 * re-expresses literals for the user's culture or as booleans; one resolves select, group-by and
 * order-by references against the select list. The rewriters derive from ml, override dt
 * overloads, and most check bcr so they act only in one clause before deferring to base.dt. A new
 * object signals a change, so callers compare by reference, and a null result removes a node.
 */
using System;
using System.Globalization;
namespace QueryRewriting{
internal sealed class NumericConstants
{
public NumericConstants()
{
}
public static long Zero = 0;
public static long MaxUInt32 = 0xffffffff;
public static long One = 1;
}
internal sealed class RewriteFailure: AuthenticationException{
public RewriteFailure(string message,string detail): base(message,detail)
{
}
}
internal class RewriteOptions
{
public RewriteOptions()
{
}
public  bool Wildcards;
public  bool FoldConstants;
public  bool ExplicitCasts;
public  bool Enforce;
public  bool HasHeader;
public  bool Mutable;
public  bool Grouped;
public  bool Recursive;
public  bool PrettyPrint;
public  bool Strict;
}
internal class RewriterStub
{
public RewriterStub()
{
}
}
/// <summary>
/// Every column reference is checked against the single table given to the constructor, not against
/// the reference's own qualifier; with removeInvalid false, nothing is removed.
/// </summary>
internal class WhereValidityRewriter: ml{
private readonly LookupTable<string, ITableMeta> tables;
private readonly bool removeInvalid;
private readonly ColumnSpec2 table;
public WhereValidityRewriter(LookupTable<string, ITableMeta> tables,ColumnSpec2 table,bool removeInvalid)
{
this.tables=tables;
this.removeInvalid=removeInvalid;
this.table=table;
}
protected override  IItem dt(IItem item)
{
 // Only column references in the Where clause are checked; if the table name is not in tables, the
 // item goes to base.dt untouched.
 if(bcr == ATq.Where && item is ColumnRef)
 {
 string tableName=ConnectionStringParser.@do(table.e());
 if(tables.ContainsKey(tableName))
 {
 ITableMeta meta=tables.m(tableName);
 ColumnDescriptor column=meta.K(item.S());
 // valid starts false, so a column that K cannot find counts as invalid, just like one that fails
 // both the CL() check and the IsValidInWhere property.
 bool valid=false;
 if(column!=null)
 {
 if(column.CL())
 {
 valid=true;
 }
 else if(ConnectionStringParser.CN(column.NV("IsValidInWhere"), false))
 {
 valid=true;
 }
 }
 // Returning null removes the reference; the ARD override below turns that null into the removal
 // of the enclosing comparison.
 if(!valid&&removeInvalid)
 {
 IItem removed=null;
 return removed;
 }
 }
 }
IItem result=base.dt(item);
return result;
}
/// <summary>
/// Prunes conditions bottom-up after removals: for "a = 1 AND bad &gt; 2", the comparison on bad
/// becomes null, so the compound collapses to "a = 1"; if both sides vanish, null propagates to the
/// parent.
/// </summary>
protected override  ARD dt(ARD condition)
{
 if(condition is CompoundCondition)
 {
 CompoundCondition compound=(CompoundCondition)condition;
 Condition left=dt(compound.m());
 Condition right=dt(compound.j());
 // Sides are compared by reference, so an untouched subtree is returned as the same object without
 // rebuilding.
 if(left!=compound.m()||right!=compound.j())
 {
 if(left!=null&&right!=null)
 {
 // Both sides survived but at least one changed, so the compound is rebuilt with its original
 // connective i().
 CompoundCondition rewritten=new CompoundCondition(left,compound.i(),right);
 return rewritten;
 }
 else if(left!=null)
 {
 return (ARD)left;
 }
 else if(right!=null)
 {
 return (ARD)right;
 }
 else
 {
 return (ARD)null;
 }
 }
 else
 {
 return compound;
 }
 }
 else if(condition is ComparisonCondition)
 {
 ComparisonCondition comparison=(ComparisonCondition)condition;
 Condition left=dt(comparison.S());
 Condition right=dt(comparison.P());
 // A comparison cannot stand with one operand missing, so a null on either side drops the whole
 // comparison rather than keeping the other operand.
 if(left!=comparison.S()||right!=comparison.P())
 {
 if(left!=null&&right!=null)
 {
 {
 ComparisonCondition rewritten=new ComparisonCondition(left,comparison.e(),right);
 return rewritten;
 }
 }
 else
 {
 return (ARD)null;
 }
 }
 else
 {
 return comparison;
 }
 }
 else
 {
 ARD result=base.dt(condition);
 return result;
 }
}
}
internal sealed class LiteralTypeCoercer: ml{
private SessionContext session;
private LookupTable<string, ITableMeta> tables;
public LiteralTypeCoercer(SessionContext session)
{
this.session=session;
tables=null;
}
protected override  ARD dt(ARD condition)
{
 if(condition is ComparisonCondition)
 {
 ComparisonCondition comparison=(ComparisonCondition)condition;
 Condition left=comparison.S();
 Condition right=comparison.P();
 if(left is ColumnRef&&right is Literal)
 {
 IItem column=(IItem)left;
 // Table metadata is fetched lazily on the first column-to-literal comparison, using bcs at that
 // moment, and reused for every later call.
 if(tables==null)
 {
 tables=session.MG(bcs);
 }
 // The table comes from bcs.Nd with the reference's VW().y() qualifier, or null when VW() is null;
 // metadata keys are looked up lowercased.
 ColumnSpec2 table=bcs.Nd(column.VW()==null?null:column.VW().y());
 ITableMeta meta=tables.m(table.e().ToLower());
 // Both a metadata entry and a D result other than -1 are required before the descriptor is read,
 // so unknown columns are left alone.
 if(meta!=null&&meta.D(column.S(),column.P())!=-1)
 {
 ColumnDescriptor descriptor=meta.K(column.S());
 if(descriptor.T()==5)
 {
 {
 Literal literal=(Literal)right;
 ExecutionMode op=comparison.e();
 // Only <= and > are rewritten; every other operator passes through unchanged.
 if(op==ExecutionMode.LessThanOrEqual||op==ExecutionMode.GreaterThan)
 {
 Condition adjusted=null;
 int literalType=literal.T();
 // A type-16 literal is parsed from its text with DateClock.S, and a type 5 or 6 literal already
 // holds a DateClock in L(); any other literal type leaves adjusted null and the condition
 // unchanged.
 if(literalType==16)
 {
 string text=literal.K();
 DateClock date=DateClock.S(text,false);
 date.K(1);
 // The replacement value is built only from the i(), O() and n() parts of date after K(1), so any
 // other parts of the original value are not carried over.
 DateClock nextDay=new DateClock(date.i(),date.O(),date.n());
 adjusted=new Literal(ParameterKind.String,nextDay.ToString());
 }
 else if(literalType==5||literalType==6)
 {
 DateClock date=(DateClock)literal.L();
 date.K(1);
 DateClock nextDay=new DateClock(date.i(),date.O(),date.n());
 adjusted=new Literal(literal.A(),new hAb(literal.T(),(object)nextDay,hAb.cot));
 }
 // The operator shifts to match the new literal: "col <= x" becomes "col < x'" and "col > x"
 // becomes "col >= x'", where x' is the value built above.
 if(adjusted!=null)
 {
 if(op==ExecutionMode.LessThanOrEqual)
 {
 condition=new ComparisonCondition(left,ExecutionMode.LessThan,adjusted);
 }
 else if(op==ExecutionMode.GreaterThan)
 {
 condition=new ComparisonCondition(left,ExecutionMode.GreaterThanOrEqual,adjusted);
 }
 }
 }
 }
 }
 }
 }
}
// base.dt runs on the rewritten comparison when one was made, otherwise on the original.
ARD result=base.dt(condition);
return result;
}
}
internal class PseudoColumnMarker: ml{
private string[] pseudoColumns;
private string[] pseudoFunctions;
private LookupTable<string, ITableMeta> tables;
/// <summary>
/// Either list can be null; MarkColumn then relies on table metadata alone, and MarkFunction marks
/// nothing.
/// </summary>
public PseudoColumnMarker(SessionContext session,LookupTable<string, ITableMeta> tables)
{
pseudoColumns=session.ff(IdentifierQuoteChar.PseudoColumns,null);
pseudoFunctions=session.ff(IdentifierQuoteChar.PseudoFunctions,null);
this.tables=tables;
}
/// <summary>
/// Both operands are inspected, including each ColumnRef or FunctionCall inside an ARy operand; the
/// marks change descriptors on existing nodes, so the same tree still reaches base.dt.
/// </summary>
protected override  ARD dt(ARD condition)
{
 if(condition is ComparisonCondition)
 {
 ComparisonCondition comparison=(ComparisonCondition)condition;
 if(comparison.S() is ColumnRef)
 {
 MarkColumn((ColumnRef)comparison.S());
 }
 else if(comparison.S() is FunctionCall)
 {
 MarkFunction((FunctionCall)comparison.S());
 }
 else if(comparison.S() is ARy)
 {
 Condition[] operands=((ARy)comparison.S()).b();
 int i=0;
 for(;i<operands.Length;i++)
 {
 Condition operand=operands[i];
 if(operand is ColumnRef)
 {
 MarkColumn((ColumnRef)operand);
 }
 else if(operand is FunctionCall)
 {
 MarkFunction((FunctionCall)operand);
 }
 }
 }
 if(comparison.P() is ColumnRef)
 {
 MarkColumn((ColumnRef)comparison.P());
 }
 else if(comparison.P() is hbS)
 {
 // An hbS on the right side is not marked directly; its L() node is handed to ds instead.
 ds((INode)((hbS)comparison.P()).L());
 }
 else if(comparison.P() is ARy)
 {
 Condition[] operands=((ARy)comparison.P()).b();
 int i=0;
 for(;i<operands.Length;i++)
 {
 Condition operand=operands[i];
 if(operand is ColumnRef)
 {
 MarkColumn((ColumnRef)operand);
 }
 else if(operand is FunctionCall)
 {
 MarkFunction((FunctionCall)operand);
 }
 }
 }
 }
return base.dt(condition);
}
private  void MarkFunction(FunctionCall function)
{
 if(!this.IsPseudoFunction(function.S()))
 {
 return;
 }
 ARb descriptor=function.e();
 if(descriptor==null)
 {
 // A call without a descriptor gets a placeholder spec with index -1 and type -99, carrying only
 // the call's S() and P(), so the mark has something to attach to.
 descriptor=new ARb(new ColumnSpec(-1,"","","","",function.S(),function.P(),-99,0,0,0,0,false,false,false,true,true,false,false,null,null,null));
 function.i(descriptor);
 }
 ColumnDescriptor column=descriptor.L();
 ItemList2<string> properties=new ItemList2<string>();
 properties.Add("IsPseudoColumn");
 properties.Add("true");
 // The spec is copied field by field, and the property list passed in holds only the
 // IsPseudoColumn=true pair.
 descriptor.L(new ColumnSpec(column.S(),column.P(),column.A(),column.L(),column.aC(),column.K(),column.ar(),column.T(),column.e(),column.w(),column.y(),column.U(),column.b(),column.j(),column.CS(),column.CP(),column.CA(),column.CL(),column.CK(),column.CT(),column.Ce(),properties));
}
private  void MarkColumn(ColumnRef reference)
{
 string tableName=reference.A();
 // A reference whose table name passes dG is checked against bcs.m() instead.
 if(ConnectionStringParser.dG(tableName))
 {
 tableName=bcs.m();
 }
 if(!this.IsPseudoColumn(tableName,reference.S()))
 {
 return;
 }
 ARb descriptor=reference.e();
 if(descriptor==null)
 {
 descriptor=new ARb(new ColumnSpec(-1,"","","","",reference.S(),reference.P(),-99,0,0,0,0,false,false,false,true,true,false,false,null,null,null));
 reference.i(descriptor);
 }
 ColumnDescriptor column=descriptor.L();
 ItemList2<string> properties=new ItemList2<string>();
 properties.Add("IsPseudoColumn");
 properties.Add("true");
 descriptor.L(new ColumnSpec(column.S(),column.P(),column.A(),column.L(),column.aC(),column.K(),column.ar(),column.T(),column.e(),column.w(),column.y(),column.U(),column.b(),column.j(),column.CS(),column.CP(),column.CA(),column.CL(),column.CK(),column.CT(),column.Ce(),properties));
}
private  bool IsPseudoColumn(string tableName,string columnName)
{
 if(pseudoColumns!=null)
 {
 string[] specs=pseudoColumns;
 int i=0;
 for(;i<specs.Length;i++)
 {
 string spec=specs[i];
 // Each configured spec is parsed as a column reference; one that fails to parse is skipped
 // silently, and the next one is tried.
 try
 {
 hbl reader=new hbl(spec);
 ColumnRef reference=hhh.UU(reader);
 if(reference!=null)
 {
 string specTable=reference.A();
 // A spec matches when Cr holds for the column names and either table name passes dG or Cr holds
 // for the two table names; so "x.col" matches col in table x or in an unqualified reference.
 if(!((!ConnectionStringParser.dG(specTable)&&!ConnectionStringParser.dG(tableName)&&!ConnectionStringParser.Cr(tableName, specTable))||!ConnectionStringParser.Cr(columnName, reference.S())))
 {
 return true;
 }
 }
 }
 catch(System.Exception)
 {
 }
 }
 }
 // Metadata is the second source: a known column whose IsPseudoColumn property reads true also
 // counts, and an AuthenticationException during the check is treated as no match.
 if(this.tables!=null)
 {
 ITableMeta meta=this.tables.m(tableName);
 if(meta!=null)
 {
 try
 {
 if(meta.X(columnName))
 {
 if(ConnectionStringParser.CN(meta.fH(columnName,"IsPseudoColumn"), false))
 {
 return true;
 }
 }
 }
 catch(AuthenticationException)
 {
 }
 }
 }
return false;
}
private  bool IsPseudoFunction(string name)
{
 if(pseudoFunctions!=null)
 {
 string[] names=pseudoFunctions;
 int i=0;
 for(;i<names.Length;i++)
 {
 string candidate=names[i];
 // The first name for which Cr holds makes the call a pseudo function.
 if(ConnectionStringParser.Cr(candidate, name))
 {
 return true;
 }
 }
 }
return false;
}
}
internal sealed class ParameterExtractor: ml{
private ConnectionSettings settings;
private CommandParameterList parameters;
private ItemList2<string> parameterNames;
public ParameterExtractor(ConnectionSettings settings,CommandParameterList parameters)
{
this.settings=settings;
this.parameters=parameters;
parameterNames=new ItemList2<string>();
// Existing parameter names are recorded first, so generated names never clash with them.
if(this.parameters!=null)
{
int i=0;
for(;i<parameters.U();i++)
{
parameterNames.Add(parameters.m(i).L());
}
}
}
protected override  ColumnSpec2 dt(ColumnSpec2 spec)
{
 string tableName=spec.e();
 if(!ConnectionStringParser.dG(tableName))
 {
 string normalized=AXu.S(tableName);
 // The spec is rebuilt only when AXu.S changes the name; an alias equal to the old name follows it
 // to the new one, and any other alias is kept.
 if(!ConnectionStringParser.Cr(tableName, normalized))
 {
 string alias=spec.y();
 if(ConnectionStringParser.Cr(tableName, alias))
 {
 alias=normalized;
 }
 ColumnSpec2 rewritten=ColumnSpec2.n(spec.D(),spec.Q(),normalized).L(alias).e(spec.v()).w(spec.S()).O(spec.P()).m(spec.O()).L();
 return rewritten;
 }
 }
ColumnSpec2 result=base.dt(spec);
return result;
}
protected override  IItem dt(IItem item)
{
 // meta is a local, so table metadata is looked up again for each string-valued item.
 ITableMeta meta=null;
 if(bcr==ATq.Columns)
 {
 // Only Columns-clause references with VB() false and a value that is not Null are moved into
 // parameters; a Null value stays inline.
 if(item is ColumnRef&&!item.VB())
 {
 hAb value=item.K();
 ParameterKind kind=value.ar();
 if(kind==ParameterKind.Null)
 {
 IItem unchanged=item;
 return unchanged;
 }
 // The name is added to parameterNames right after use, so successive items get param0, param1,
 // and so on.
 string name=GetUniqueName("param",this.parameterNames,0);
 ColumnRef reference;
 // When T() holds, the rebuilt reference keeps P() through the four-argument constructor.
 if(item.T())
 {
 reference=new ColumnRef(item.VW(),item.S(),item.P(),new Literal("@"+name));
 }
 else
 {
 reference=new ColumnRef(item.VW(),item.S(),new Literal("@"+name));
 }
 this.parameterNames.Add(name);
 NameValuePair parameter;
 // Booleans go in as type 3 and numbers as type 8; strings default to 16 unless metadata knows the
 // column, and type 5 or 6 string values are read through value.m with DateClock.P() as the
 // fallback.
 if(kind==ParameterKind.Boolean)
 {
 parameter=new NameValuePair(name,3,(object)value.O(false));
 }
 else if(kind==ParameterKind.Number)
 {
 parameter=new NameValuePair(name,8,(object)value.K(0.0));
 }
 else if(kind==ParameterKind.String)
 {
 int dataType=16;
 if(meta==null)
 {
 string tableName=AXu.S(bcs.m());
 meta=settings.D(null,null,tableName);
 }
 string columnName=item.S();
 if(meta.X(columnName))
 {
 dataType=meta.Z(columnName);
 }
 if(dataType==5||dataType==6)
 {
 parameter=new NameValuePair(name,dataType,(object)value.m(DateClock.P()));
 }
 else
 {
 parameter=new NameValuePair(name,dataType,(object)value.L(""));
 }
 }
 else
 {
 // Any other kind keeps its raw value, with no type code given.
 parameter=new NameValuePair(name,value.@as());
 }
 this.parameters.Add(parameter);
 IItem replaced=reference;
 return replaced;
 }
 }
IItem result=base.dt(item);
return result;
}
/// <summary>
/// Counts up from index until a free name appears: with param0 and param1 taken and index 0, the
/// loop stops at 2 and returns "param2".
/// </summary>
private static  string GetUniqueName(string prefix,ItemList2<string> names,int index)
{
 while(names.Contains(prefix+index))
 {
 index++;
 }
 string name= prefix+index;
return name;
}
}
internal class ColumnLiteralCoercer: ml{
private readonly SessionContext session;
private ColumnDescriptor[] columns;
public ColumnLiteralCoercer(SessionContext session)
{
this.session=session;
}
/// <summary>
/// NormalizeBitAsBool reads these columns; while they are unset, it works from an empty ITableMeta.
/// </summary>
public  void SetColumns(ColumnDescriptor[] columns)
{
this.columns=columns;
}
protected override  IItem dt(IItem item)
{
 if(bcr==ATq.Columns)
 {
 if(item is ColumnRef)
 {
 ColumnRef column=(ColumnRef)item;
 // A Columns-clause reference with a Vp() value is coerced in place and returned without going
 // through base.dt.
 if(column.Vp()!=null)
 {
 IItem coerced=(IItem)CoerceLiteral(column,null);
 return coerced;
 }
 }
 }
IItem result=base.dt(item);
return result;
}
protected override  ARD dt(ARD condition)
{
 if(condition is ComparisonCondition)
 {
 ComparisonCondition comparison=(ComparisonCondition)condition;
 Condition left=comparison.S();
 Condition right=comparison.P();
 // A left literal is re-wrapped by its raw type: null, numeric per CacheLogger.A, bool, or
 // otherwise string. Because a new Literal is always made, this branch always leads to a rebuilt
 // comparison.
 if(hhh.T(left))
 {
 Literal literal=(Literal)left;
 if(literal!=null)
 {
 hAb value=literal.Vk();
 object raw=value.@as();
 if(raw==null)
 {
 left=new Literal(hAb.aN());
 }
 else if(CacheLogger.A(raw))
 {
 left=new Literal(ParameterKind.Number,value.L(null));
 }
 else if(raw is bool)
 {
 left=new Literal(ParameterKind.Boolean,value.L(null));
 }
 else
 {
 left=new Literal(ParameterKind.String,value.L(null));
 }
 }
 }
 // Coercion needs a column and a literal, in either order; the coerced literal stays on its
 // original side.
 if(left is ColumnRef&&right is Literal)
 {
 right=CoerceLiteral((ColumnRef)left,(Literal)right);
 }
 else if(left is Literal&&right is ColumnRef)
 {
 left=CoerceLiteral((ColumnRef)right,(Literal)left);
 }
 if(left!=comparison.S()||right!=comparison.P())
 {
 // The rebuilt comparison also keeps w() alongside the operator.
 ComparisonCondition rewritten=new ComparisonCondition(left,comparison.e(),comparison.w(),right);
 return rewritten;
 }
 }
ARD result=base.dt(condition);
return result;
}
/// <summary>
/// With a literal given, it returns that literal or a replacement; with null, it reads the literal
/// from column.Vp() and returns the column, rebuilt only if the value changed.
/// </summary>
private  Condition CoerceLiteral(ColumnRef column,Literal literal)
{
 bool literalGiven=true;
 if(literal==null)
 {
 if(column.Vp() is Literal)
 {
 literal=(Literal)column.Vp();
 }
 literalGiven=false;
 }
 // Literals with P() true, missing values and Null kinds pass through unchanged.
 if(literal!=null&&!literal.P())
 {
 hAb value=literal.Vk();
 if(value!=null&&value.ar()!=ParameterKind.Null)
 {
 System.Globalization.CultureInfo userCulture=session.MI().T();
 System.Globalization.CultureInfo invariant=System.Globalization.CultureInfo.InvariantCulture;
 object raw=value.@as();
 string normalized=null;
 if(raw is string)
 {
 // Bit-as-bool normalization runs only when the session setting is on, and number normalization
 // runs only if it produced nothing.
 if(session.fu("AllowNormalizeBitAsBool",false))
 {
 normalized=this.NormalizeBitAsBool(column.S(),value.ar(),(string)raw);
 }
 if(normalized==null)
 {
 // Number text is reformatted only for numeric kinds and only when the user's culture differs from
 // the invariant culture.
 if(IsNumeric(value.ar())&& !this.CulturesEqual(userCulture,invariant))
 {
 ColumnSpec2 table=bcs.Nd(column.VW()==null?null:column.VW().y());
 ITableMeta meta=this.session.MG(bcs).m(table.e().ToLower());
 normalized=NormalizeNumber(meta,column.S(),(string)raw,invariant,userCulture);
 }
 }
 }
 // normalized is set only when raw is a string, so the cast is sound; equal text means no rewrite.
 if(normalized!=null&&!((string)raw).Equals(normalized))
 {
 // The new literal keeps the value's kind but records the user's culture with the reformatted
 // text.
 literal=new Literal(null,new hAb(value.ar(),normalized,userCulture));
 if(literalGiven)
 {
 Condition coerced=literal;
 return coerced;
 }
 else if(column.T())
 {
 Condition coerced=new ColumnRef(column.VW(),column.S(),column.P(),literal);
 return coerced;
 }
 else
 {
 Condition coerced=new ColumnRef(column.VW(),column.S(),literal);
 return coerced;
 }
 }
 }
 }
if(literalGiven)
{
 return literal;
}
Condition result=column;
return result;
}
private  bool CulturesEqual(System.Globalization.CultureInfo first,System.Globalization.CultureInfo second)
{
 bool equal;
 if(first==null)
 {
 equal=second==null;
 }
 else
 {
 equal=first.Equals((object)second);
 }
return equal;
}
/// <summary>
/// Parses text with parseCulture and formats it with formatCulture: for a type-8 column, "1234.5"
/// read invariantly and written with a culture that uses a comma gives "1234,5".
/// </summary>
private  string NormalizeNumber(ITableMeta meta,string columnName,string text,System.Globalization.CultureInfo parseCulture,System.Globalization.CultureInfo formatCulture)
{
 string result;
 int dataType;
 // Returns the text unchanged if it is empty, there is no metadata, or meta.e() is not positive.
 if(!(text!=null&&text.Length>0&&meta!=null&&meta.e()>0))
 {
 return text;
 }
 result=text;
 dataType=16;
 if(meta.X(columnName))
 {
 try
 {
 dataType=meta.Z(columnName);
 }
 catch(System.Exception)
 {
 return result;
 }
 }
 // Type code 8 is parsed as double and 7 as decimal; a parse failure leaves the text unchanged,
 // and any other code returns it as is.
 if(dataType==8)
 {
 try
 {
 System.Globalization.NumberFormatInfo format=parseCulture.NumberFormat;
 double number=double.Parse(text,format);
 result=FormatDouble(number, formatCulture);
 }
 catch(System.Exception)
 {
 }
 }
 else if(dataType==7)
 {
 try
 {
 System.Globalization.NumberFormatInfo format=parseCulture.NumberFormat;
 decimal number=decimal.Parse(result,format);
 result=FormatDecimal(number, formatCulture);
 }
 catch(System.Exception)
 {
 }
 }
return result;
}
/// <summary>
/// Returns "false" for 0 and "true" for 1 when the column's type code is 3; any other case returns
/// null, and the caller then tries number normalization.
/// </summary>
private  string NormalizeBitAsBool(string columnName,ParameterKind kind,string text)
{
 if(kind==ParameterKind.Number)
 {
 ITableMeta meta;
 if(this.columns==null)
 {
 meta=new ITableMeta();
 }
 else
 {
 meta=new ITableMeta(columns);
 }
 if(meta.X(columnName))
 {
 try
 {
 if(meta.Z(columnName)!=3)
 {
 return null;
 }
 }
 catch(System.Exception)
 {
 return null;
 }
 int bit;
 try
 {
 // Cq falls back to -1 here, which matches neither branch, so text that is not 0 or 1 yields null.
 bit=ConnectionStringParser.Cq( text,-1);
 }
 catch(System.Exception)
 {
 return null;
 }
 if(bit==0)
 {
 return "false";
 }
 else if(bit==1)
 {
 return "true";
 }
 }
 }
return null;
}
private static  bool IsNumeric(ParameterKind kind)
{
 if(kind==ParameterKind.Number)
 {
 return true;
 }
return false;
}
/// <summary>
/// A null format string uses general formatting in the given culture.
/// </summary>
public static  string FormatDouble(double value,System.Globalization.CultureInfo culture)
{
 string text=value.ToString((string)null,(System.IFormatProvider)culture);
 return text;
}
public static  string FormatDecimal(decimal value,System.Globalization.CultureInfo culture)
{
 string text=value.ToString((string)null,(System.IFormatProvider)culture);
 return text;
}
}
internal class ExpressionListRewriter: ml{
protected override  ItemList<T> dt<T>(ItemList<T> items)
{
 // Outside the Columns clause, the list is handled by base.dt unchanged.
 if(bcr!=ATq.Columns)
 {
 ItemList<T> unchanged=base.dt(items);
return unchanged;
 }
 ItemList<IItem> expressions=new ItemList<IItem>();
 using(ItemEnumerator<T> enumerator=items.n())
 {
 while(enumerator.MoveNext())
 {
 T item=enumerator.Current;
 // Only IItem elements are collected, so other elements are not in the returned list.
 if(item is IItem)
 {
 expressions.Add((IItem)(object)item);
 }
 }
 }
 AKI.L(expressions);
 // The result is read back from expressions after the AKI.L call, keeping the order found there.
 ItemList<T> result=new ItemList<T>();
 using(ItemEnumerator<IItem> expressionEnumerator=expressions.n())
 {
 while(expressionEnumerator.MoveNext())
 {
 IItem expression=expressionEnumerator.Current;
 result.Add((T)(object)expression);
 }
 }
ItemList<T> rewritten=result;
return rewritten;
}
public ExpressionListRewriter()
{
}
}
internal class SelectItemCollector: ml{
private readonly bool skipResolution;
private ItemList<IItem> selectColumns;
private ItemList<FunctionCall> selectFunctions;
private CommandDefinition command;
public SelectItemCollector(CommandDefinition command,bool skipResolution)
{
this.skipResolution=skipResolution;
this.command=command;
// The select list is captured once here; later changes to command are not seen by this instance.
this.CollectSelectItems();
}
private  void CollectSelectItems()
{
this.selectColumns=new ItemList<IItem>();
selectFunctions=new ItemList<FunctionCall>();
using(ItemEnumerator<IItem> enumerator=command.w().VN().n())
{
while(enumerator.MoveNext())
{
IItem item=enumerator.Current;
if(item is ColumnRef)
{
this.selectColumns.Add(item);
}
else if(item is FunctionCall)
{
selectFunctions.Add((FunctionCall)item);
}
else if(item is SystemVariableRef)
{
// System variable references are resolved alongside plain columns; select items that are neither
// columns nor function calls are ignored.
this.selectColumns.Add(item);
}
}
}
}
private  bool ShouldResolve()
{
 bool resolve=!skipResolution;
return resolve;
}
protected override  IItem dt(IItem item)
{
 IItem result;
 // Items pass untouched unless bct.Ir() holds or bct.Io().t is None.
 if(!(bct.Ir()||bct.Io().t==ATq.None))
 {
 result = item;
 return result;
 }
 if(item is ColumnRef)
 {
 if(bcr==ATq.Columns)
 {
 if(this.ShouldResolve())
 {
 item=AKI.L(item,this.selectColumns);
 }
 }
 else if(bcr==ATq.GroupBy)
 {
 // A GROUP BY column whose name matches P() of a select function with T() true is replaced by that
 // function; the first match wins.
 bool matched=false;
 FunctionCall function=null;
 if(item is ColumnRef)
 {
 using(ItemEnumerator<FunctionCall> enumerator=selectFunctions.n())
 {
 while(enumerator.MoveNext())
 {
 FunctionCall candidate=enumerator.Current;
 if(candidate.T()&&ConnectionStringParser.Cr(candidate.P(),item.S()))
 {
 matched=true;
 function=candidate;
 break;
 }
 }
 }
 }
 if(matched)
 {
 if(function is NamedFunctionCall)
 {
 // The copy is built from S(), y() and D() only, plus m() for a named call, so P() is not passed
 // on.
 item=new NamedFunctionCall(function.S(), function.y(), function.D(),((NamedFunctionCall)function).m());
 }
 else
 {
 item=new FunctionCall(function.S(), function.y(), function.D());
 }
 }
 else if(this.ShouldResolve())
 {
 item=AKI.L(item,this.selectColumns);
 if(item.T())
 {
 // Grouping entries are stripped of the alias that resolution may bring in from the select list.
 item=RemoveAlias(item);
 }
 }
 }
 }
 IItem resolved=item;
return resolved;
}
protected override  AZe dt(AZe orderItem)
{
 if(bcr==ATq.OrderBy)
 {
 if(orderItem.g() is IItem)
 {
 IItem original=(IItem)orderItem.g();
 // The sort expression is rewritten by the IItem overload, and the order item is rebuilt with h(),
 // U() and O() only when a new object comes back.
 IItem rewritten=dt((IItem)orderItem.g());
 if(original!=rewritten)
 {
 orderItem=new AZe(rewritten, orderItem.h(), orderItem.U(), orderItem.O());
 }
 }
 }
AZe result=orderItem;
return result;
}
protected override  ItemList<T> dt<T>(ItemList<T> items)
{
 bool changed=false;
 ItemList<T> rewritten=new ItemList<T>();
 using(ItemEnumerator<T> enumerator=items.n())
 {
 while(enumerator.MoveNext())
 {
 T item=enumerator.Current;
 if(item is IItem)
 {
 IItem expression=dt((IItem)(object)item);
 // Changes are detected by reference; an order item that comes back null is dropped from the list.
 if((object)expression!=(object)item)
 {
 changed=true;
 }
 rewritten.Add((T)(object)expression);
 }
 else if(item is AZe)
 {
 AZe orderItem=dt((AZe)(object)item);
 if((object)orderItem!=(object)item)
 {
 if(orderItem!=null)
 {
 rewritten.Add((T)(object)orderItem);
 }
 changed=true;
 }
 else
 {
 rewritten.Add(item);
 }
 }
 else
 {
 rewritten.Add(item);
 }
 }
 }
 // The original list is returned when nothing changed, so callers can detect a rewrite by
 // reference.
 if(changed)
 {
 ItemList<T> result=rewritten;
 return result;
 }
 ItemList<T> unchanged=items;
return unchanged;
}
/// <summary>
/// Aliased references are rebuilt without P(): columns through the three-argument ColumnRef
/// constructor and variables from Vl(); anything else is returned as is.
/// </summary>
private static  IItem RemoveAlias(IItem item)
{
 IItem result=item;
 if(item.T())
 {
 if(item is ColumnRef)
 {
 ColumnRef column=(ColumnRef)item;
 result=new ColumnRef(column.VW(), column.S(), column.Vp());
 }
 else if(item is SystemVariableRef)
 {
 SystemVariableRef variable=(SystemVariableRef)item;
 result=new SystemVariableRef((Literal)variable.Vl());
 }
 }
IItem stripped=result;
return stripped;
}
}
}
