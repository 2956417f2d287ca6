/*
 * Decides whether a command may run, and maps settings for empty and null values to flags.
 * ExecuteQuery lets everything through when the leading flag or AllowNonKeyColumnInWhereClause is
 * set, or when a cached result reports success. Otherwise an UPDATE or DELETE needs a filter that
 * ValidateKeyFilter accepts. GetNullHandlingFlags turns connection settings into bits that
 * ApplyNullHandling applies to one value.
 */
using System; using System.Collections; using System.Collections.Generic;
namespace QueryRewriting {
internal class QueryValidator2
{
public static bool ExecuteQuery(ICommandText command, Connection connection, int options)
{
bool leadingFlag = connection.ReadLeadingFlag();
bool allowNonKeyColumns = connection.GetSettingBool("AllowNonKeyColumnInWhereClause", connection.GetBoolOptionOr(OptionKey.AllowNonKeyColumnInWhereClause, false));
bool useCachedValidation = connection.GetBoolOptionOr(OptionKey.UseCachedValidation, false);
bool result;
if (leadingFlag || allowNonKeyColumns)
{
result = true;
}
else if (useCachedValidation && QueryValidator2.HasCachedResult(command, connection, options))
{
result = true;
}
else
{
try
{
// A null command, or one that is not an UPDATE or DELETE on a QueryNode, passes without checks.
if (command != null)
{
QueryNode query = command.c() as QueryNode;
bool isBatchChange = query != null && (command.Y() == ChangeOperation.Update || command.Y() == ChangeOperation.Delete);
if (isBatchChange)
{
SelectQuery table = query.Tv();
ColumnList2 columns = connection.GetReferencesWithOptions(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
QueryValidator2.ValidateKeyFilter(query.Tf(), columns);
}
}
result = true;
}
catch (Exception ex)
{
// With UseCachedValidation on, a failed check returns false instead of throwing NotSupported.
if (!useCachedValidation)
{
string text = command?.k();
throw SqlExceptionFactory.WrapException(ErrorCode.NotSupported, ex, "The query cannot be executed: {0} is not supported.", text);
}
result = false;
}
}
return result;
}

private static bool HasCachedResult(ICommandText command, Connection connection, int options)
{
ConnectionSource source = new ConnectionSource(command, 1, null, StringUtil2.CS(options));
IKeyStoreSource cached = connection.CreateOutputWriter().Kw(source);
// Only a non-null entry whose GetKeyInfo is Success counts as a cached pass.
bool result = cached != null && cached.GetKeyInfo() == ResultKind.Success;
return result;
}

/// <summary>
/// Operation 1 reads the R values and operation 2 the V values of both caches; any other operation
/// leaves both null and returns 0. Insert and update keywords are both checked, and each keyword
/// sets one bit. Example: operation 1 with empty handling "INSERTASEMPTY" and null handling
/// "IGNOREININSERT" gives 1 | 8 = 9.
/// </summary>
public static int GetNullHandlingFlags(Connection connection, int operation)
{
int flags = 0;
string emptyHandling = null;
string nullHandling = null;
if (1 == operation)
{
emptyHandling = connection.GetSecondaryCache().R();
nullHandling = connection.GetPrimaryCache().R();
}
else if (2 == operation)
{
emptyHandling = connection.GetSecondaryCache().V();
nullHandling = connection.GetPrimaryCache().V();
}
if (!StringUtil2.CZ(emptyHandling))
{
if (emptyHandling.Equals("IGNOREININSERT"))
{
flags |= 4;
}
else if (emptyHandling.Equals("INSERTASEMPTY"))
{
flags |= 1;
}
}
if (!StringUtil2.CZ(nullHandling))
{
if (nullHandling.Equals("IGNOREININSERT"))
{
flags |= 8;
}
else if (nullHandling.Equals("INSERTASNULL"))
{
flags |= 2;
}
}
if (!StringUtil2.CZ(emptyHandling))
{
if (emptyHandling.Equals("IGNOREINUPDATE"))
{
flags |= 4;
}
else if (emptyHandling.Equals("UPDATETOEMPTY"))
{
flags |= 1;
}
}
if (!StringUtil2.CZ(nullHandling))
{
if (nullHandling.Equals("IGNOREINUPDATE"))
{
flags |= 8;
}
else if (nullHandling.Equals("UPDATETONULL"))
{
flags |= 2;
}
}
return flags;
}

/// <summary>
/// A null value is governed by bits 4 and 1, an empty string by bits 8 and 2, and anything else is
/// returned unchanged. Example with flags 9: null becomes ArgumentBinder.ecz and then "" because
/// bit 1 is set, while "" becomes null because bit 8 is set.
/// </summary>
public static object ApplyNullHandling(object value, int flags)
{
object result;
if (value == null)
{
if ((flags & 4) > 0)
{
result = null;
return result;
}
value = ArgumentBinder.ecz;
if ((flags & 1) > 0)
{
value = "";
}
}
else
{
if ("".Equals(value))
{
if ((flags & 8) > 0)
{
result = null;
return result;
}
if ((flags & 2) > 0)
{
value = null;
}
}
}
result = value;
return result;
}

private static void ValidateKeyFilter(PredicateNode predicate, ColumnList2 columns)
{
BinaryExpression comparison = predicate as BinaryExpression;
if (comparison != null)
{
bool isKeyColumn = false;
bool isEquality = false;
bool comparesToVariable = false;
string columnName = "";
if (comparison.G() == ConditionOperator.Equal)
{
isEquality = true;
}
if (comparison.U() is ColumnReference)
{
ColumnReference column = (ColumnReference)comparison.U();
columnName = column.F();
if (comparison.N() is VariableExpression)
{
comparesToVariable = true;
}
}
else
{
if (comparison.N() is ColumnReference)
{
ColumnReference column2 = (ColumnReference)comparison.N();
columnName = column2.F();
if (comparison.U() is VariableExpression)
{
comparesToVariable = true;
}
}
}
if (columns != null && columns.Y(columnName))
{
if (columns.IsReadOnlyByName(columnName))
{
isKeyColumn = true;
}
else
{
string text = columns.GetExtraInfoByName(columnName, UpdateCommandBuilder.IsValidInWhereFlag);
if (StringUtil2.uD(text, false))
{
isKeyColumn = true;
}
}
}
if (!(isKeyColumn && isEquality && comparesToVariable))
{
throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotSupported, "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", columnName);
}
return;
}
LogicalCondition condition = predicate as LogicalCondition;
if (condition != null)
{
if (condition.GetKind() != LogicalOperator.And)
{
throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotSupported, "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", "");
}
if (condition.GetLeft() is PredicateNode)
{
QueryValidator2.ValidateKeyFilter((PredicateNode)condition.GetLeft(), columns);
}
if (condition.GetRight() is PredicateNode)
{
QueryValidator2.ValidateKeyFilter((PredicateNode)condition.GetRight(), columns);
}
}
else
{
throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.NotSupported, "Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", "");
}
}
}}
