/*
 * Turns numeric driver error codes into fixed message text and exceptions, and answers named
 * attribute requests about a parsed SQL statement as strings. DriverErrors looks up a message by
 * code and passes it, with ErrorCode.DIALECT_MYSQL, to ErrorFactory3.I. AttributeResolver is given
 * a SqlStatement and a mode value when it is built; ResolveToList then calls ResolveAttribute with
 * an attribute name. ResolveAttribute picks one branch by that name and returns text rendered from
 * the statement's node, or "True"/"False", or an empty string when nothing applies. Any exception
 * raised while resolving is handed to ExceptionFactory.WrapWithOption, and what that returns is
 * thrown.
 */
using System;

using System.Collections;

namespace Archiving
{

	/// <summary>
	/// Static helpers that share one code-to-message table, so each code has exactly one message
	/// text.
	/// </summary>
	internal class DriverErrors
	{
        /// <summary>
        /// The int is used only as an error code for GetErrorMessage; for example, 201 gives
        /// "Cannot execute a command on a closed connection.".
        /// </summary>
        public static Exception CreateError(int cmdTimeout)
        {
            Exception ex = ErrorFactory3.I(ErrorCode.DIALECT_MYSQL, GetErrorMessage(cmdTimeout));
            return ex;
        }

        /// <summary>
        /// The detail is appended after a colon, so code 300 with "r1" gives "Cannot read a closed
        /// data reader.:r1"; a code not in the table leaves only ":" followed by the detail.
        /// </summary>
        public static Exception CreateErrorWithDetail(int cmdTimeout, string moreInfo)
        {
            Exception ex = ErrorFactory3.I(ErrorCode.DIALECT_MYSQL, GetErrorMessage(cmdTimeout) + ":" + moreInfo);
            return ex;
        }

        /// <summary>
        /// Codes not listed in the switch, such as 100 or 451, take the default branch and give an
        /// empty message rather than an exception.
        /// </summary>
        public static string GetErrorMessage(int errCode)
        {
            string message;
            switch (errCode)
            {
                case 101:
                    message = "The command could not be executed within the specified timeout.";
                    break;
                case 200:
                    message = "The connection is already open.";
                    break;
                case 201:
                    message = "Cannot execute a command on a closed connection.";
                    break;
                case 240:
                    message = "You must specify a connection object before executing the command.";
                    break;
                case 300:
                    message = "Cannot read a closed data reader.";
                    break;
                case 301:
                    message = "Cannot access values on result set without calling Read() at least once.";
                    break;
                case 302:
                    message = "Cannot read past the last record in the result set.";
                    break;
                case 401:
                    message = "Unable to resolve the function name.";
                    break;
                case 402:
                    message = "Cannot execute the command. SQL join is not supported.";
                    break;
                case 403:
                    message = "SQL Server requires OrderBy clause to be set when Limit is used.";
                    break;
                case 404:
                    message = "The cache database selected does not support for renaming a table.";
                    break;
                case 405:
                    message = "The primary key must be specified to make changes.";
                    break;
                case 406:
                    message = "The auto-increment field must be a primary key.";
                    break;
                case 407:
                    message = "The table can only have one auto-increment field.";
                    break;
                case 408:
                    message = "The auto-increment field must be an integer.";
                    break;
                case 409:
                    message = "The table can only have one primary key when there is a auto-increment field.";
                    break;
                case 450:
                    message = "The specified command cannot be executed when offline.";
                    break;
                default:
                    message = "";
                    break;
            }
            return message;
        }
	}

    /// <summary>
    /// Holds one statement and a mode value, and answers one attribute per call; the attribute
    /// names below are the keys that ResolveAttribute matches.
    /// </summary>
    internal class AttributeResolver : ResolverBase
    {
        /// <summary>
        /// Each name is tested in ResolveAttribute in the order of its if-else chain, so the first
        /// matching branch wins.
        /// </summary>
        private static string QueryName = "Query";
        private static string SelectColumnsName = "SelectColumns";
        private static string TableName = "Table";
        private static string IsJoinName = "Isjoin";
        private static string JoinTableName = "Jointable";
        private static string CriteriaName = "Criteria";
        private static string ResolvedCriteriaName = "ResolvedCriteria";
        private static string OrderByName = "Orderby";
        private static string GroupByName = "Groupby";
        private static string LimitName = "Limit";
        private static string OffsetName = "Offset";
        private static string InsertSelectName = "Insertselect";
        private static string UpdateSelectName = "Updateselect";
        private static string UpsertSelectName = "Upsertselect";
        private static string DeleteSelectName = "Deleteselect";
        private static string BulkOperationColumnsName = "Bulkoperationcolumns";
        private static string TempTableColumnsName = "Temptablecolumns";
        private static string NullUpdatesName = "Nullupdates";
        private static string IsSchemaOnlyName = "Isschemaonly";

        /// <summary>
        /// Set only by the constructor; ResolveAttribute reads the parsed node from it on every
        /// call.
        /// </summary>
        private SqlStatement statement = null;
        private CommandParameterList parameters = null;
        /// <summary>
        /// Read only by the Isschemaonly branch, where 2 is the only value that yields "True".
        /// </summary>
        private int schemaMode;

        public AttributeResolver(SqlStatement options, CommandParameterList syntax, int schemaOnly)
		{
			this.statement = options;
			this.parameters = syntax;
            this.schemaMode = schemaOnly;
		}

        /// <summary>
        /// Returns a list with one entry, the resolved string, or null if ResolveAttribute returned
        /// null.
        /// </summary>
        public ArrayList ResolveToList(string query)
        {
            try
            {
                string sql = ResolveAttribute(query);
                if (null == sql)
                    return null;

                ArrayList listOfQueries = new ArrayList();
                listOfQueries.Add(sql);
                return listOfQueries;
            }
            catch (Exception e)
            {
                // Every exception from resolving is passed through here with
                // ErrorCode.QUERY_RESOLVER, so callers receive whatever WrapWithOption returns and
                // not the original exception.
                throw ExceptionFactory.WrapWithOption(e, ErrorCode.QUERY_RESOLVER);
            }
        }

        /// <summary>
        /// Uses neither argument and returns the empty string held in cQuery.
        /// </summary>
        public string FormatPair(string query, string schemaFilter)
        {
            string cQuery = "";
            return cQuery;
        }

        /// <summary>
        /// A new array of 18 names is built on each call; ResolvedCriteria is not among them,
        /// though ResolveAttribute still answers it.
        /// </summary>
        public string[] GetAttributeNames()
        {
            string[] options = {QueryName, SelectColumnsName, TableName, IsJoinName, JoinTableName, CriteriaName, OrderByName, GroupByName, LimitName, OffsetName, InsertSelectName, UpdateSelectName, UpsertSelectName, DeleteSelectName, BulkOperationColumnsName, TempTableColumnsName, NullUpdatesName, IsSchemaOnlyName};
            return options;                
		}

        public string GetQueryKey()
        {
            return "_query";
        }

        /// <summary>
        /// Returns an empty string when the node is null, when no name matches, or when the
        /// matching branch's type or sub-part checks fail.
        /// </summary>
        private string ResolveAttribute(String queryType)
        {
            // processorNoParam comes from processor and is given the MetadataCache object after
            // M(true) is called on it. These four calls run on every call, whatever queryType is,
            // and before any branch.
            DriverProvider processor = DriverProvider.Qm();
            DriverProvider processorNoParam = processor.Nz();
            MetadataCache to = processorNoParam.Qd();
            to.M(true);
            processorNoParam.I(to);

            SqlStatement2 parsedSQL = statement.GetNode();

            // Every branch, Isschemaonly included, sits inside this check, so a null node yields
            // an empty string even for attributes that do not read the node.
            if (null != parsedSQL)
            {
                if (StringUtil.Nu(QueryName, queryType))
                {
                    if (null != statement)
                        return statement.GetSourceText();
                }
                else if (StringUtil.Nu(SelectColumnsName, queryType))
                {
                    return processor.n(parsedSQL.NQ());
                }
                else if (StringUtil.Nu(TableName, queryType))
                {
                    return processor.L(parsedSQL.NN());
                }
                else if (StringUtil.Nu(IsJoinName, queryType))
                {
                    // Gives the literal strings "True" or "False" from nX on the node's NN result.
                    ObjectName left = parsedSQL.NN();
                    return left.nX() ? "True" : "False";
                }
                else if (StringUtil.Nu(JoinTableName, queryType))
                {
                    ObjectName left = parsedSQL.NN();
                    // Both nX and a non-null U() are required; otherwise control falls through and
                    // the result is an empty string.
                    if (left.nX() && left.U()!=null)
                        return processor.L(left.U().I());
                }
                else if (StringUtil.Nu(CriteriaName, queryType))
                {
                    return processor.X(parsedSQL.NE());
                }
                else if (StringUtil.Nu(ResolvedCriteriaName, queryType))
                {
                    // Same node part as Criteria, but rendered by processorNoParam, the provider
                    // that was given the configured MetadataCache.
                    return processorNoParam.X(parsedSQL.NE());
                }
                else if (StringUtil.Nu(OrderByName, queryType))
                {
                    // Orderby and Groupby only produce output when the node is a ColumnNode; other
                    // node types give an empty string.
                    if (parsedSQL is ColumnNode)
                    {
                        return processor.pp(((ColumnNode)parsedSQL).Qi());
                    }
                }
                else if (StringUtil.Nu(GroupByName, queryType))
                {
                    if (parsedSQL is ColumnNode)
                    {
                        return processor.pU(((ColumnNode)parsedSQL).Qk());
                    }
                }
                else if (StringUtil.Nu(LimitName, queryType))
                {
                    // Limit renders the QueryBlock's start expression and Offset its end
                    // expression; other node types give an empty string.
                    if (parsedSQL is QueryBlock)
                    {
                        return processor.e(((QueryBlock)parsedSQL).GetStartExpression());
                    }
                }
                else if (StringUtil.Nu(OffsetName, queryType))
                {
                    if (parsedSQL is QueryBlock)
                    {
                        return processor.e(((QueryBlock)parsedSQL).GetEndExpression());
                    }
                }
                else if (StringUtil.Nu(InsertSelectName, queryType))
                {
                    // Each of the four select branches checks its own statement type and that one
                    // sub-part is non-null, then renders the whole node with pJ.
                    if (parsedSQL is InsertStatement2 && ((InsertStatement2) parsedSQL).D() != null)
                    {
                        return processor.pJ(parsedSQL);
                    }
                }
                else if (StringUtil.Nu(UpdateSelectName, queryType))
                {
                    if (parsedSQL is SelectStatement && ((SelectStatement) parsedSQL).H() != null)
                    {
                        return processor.pJ(parsedSQL);
                    }
                }
                else if (StringUtil.Nu(UpsertSelectName, queryType))
                {
                    if (parsedSQL is UpdateStatement && ((UpdateStatement)parsedSQL).D() != null)
                    {
                        return processor.pJ(parsedSQL);
                    }
                }
                else if (StringUtil.Nu(DeleteSelectName, queryType))
                {
                    if (parsedSQL is DeleteStatement && ((DeleteStatement) parsedSQL).n() != null)
                    {
                        return processor.pJ(parsedSQL);
                    }
                }
                else if (StringUtil.Nu(BulkOperationColumnsName, queryType))
                {
                    // The type tests run in this order and the first one that passes returns.
                    // Insert, select and update render the whole node's NQ, while delete renders
                    // NQ of its n() sub-part.
                    if (parsedSQL is InsertStatement2 && ((InsertStatement2)parsedSQL).D() != null)
                    {
                        return processor.n(parsedSQL.NQ());
                    }
                    if (parsedSQL is SelectStatement && ((SelectStatement)parsedSQL).H() != null)
                    {
                        return processor.n(parsedSQL.NQ());
                    }
                    if (parsedSQL is UpdateStatement && ((UpdateStatement)parsedSQL).D() != null)
                    {
                        return processor.n(parsedSQL.NQ());
                    }
                    if (parsedSQL is DeleteStatement && ((DeleteStatement)parsedSQL).n() != null)
                    {
                        return processor.n(((DeleteStatement)parsedSQL).n().NQ());
                    }
                }
                else if (StringUtil.Nu(TempTableColumnsName, queryType))
                {
                    // Unlike Bulkoperationcolumns, every case here renders NQ of the checked
                    // sub-part, tested in the order insert, delete, select, update.
                    if (parsedSQL is InsertStatement2 && ((InsertStatement2)parsedSQL).D() != null)
                    {
                        return processor.n(((InsertStatement2) parsedSQL).D().NQ());
                    }
                    if (parsedSQL is DeleteStatement && ((DeleteStatement)parsedSQL).n() != null)
                    {
                        return processor.n(((DeleteStatement)parsedSQL).n().NQ());
                    }
                    if (parsedSQL is SelectStatement && ((SelectStatement)parsedSQL).H() != null)
                    {
                        return processor.n(((SelectStatement)parsedSQL).H().NQ());
                    }
                    if (parsedSQL is UpdateStatement && ((UpdateStatement)parsedSQL).D() != null)
                    {
                        return processor.n(((UpdateStatement)parsedSQL).D().NQ());
                    }
                }
                else if (StringUtil.Nu(NullUpdatesName, queryType))
                {
                    // A fresh ResultFormatter is created for each request.
                    return new ResultFormatter().f(parsedSQL);
                }
                else if (StringUtil.Nu(IsSchemaOnlyName, queryType))
                {
                    // For example, a schemaMode of 2 gives "True", and 0 or 1 gives "False".
                    return schemaMode == 2 ? "True" : "False";
                }
            }
            return "";
        }

    }
}
