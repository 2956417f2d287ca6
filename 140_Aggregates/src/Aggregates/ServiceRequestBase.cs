using System;
using System.Security;

namespace Aggregates
{
    /// <summary>
    /// This class contains all the functions that service connection classes are the same
    /// e.g. local functions, static consts and fields.
    /// </summary>
    internal class ServiceRequestBase
    {
        protected internal string LoginOperation = "dynamicsgpLogin";
        protected internal string GetRecordListOperation = "dynamicsgpGetRecordList";
        protected internal string GetRecordByKeyOperation = "dynamicsgpGetRecordByKey";
        protected internal string DeleteRecordOperation = "dynamicsgpDeleteRecord";
        protected internal string CreateRecordOperation = "dynamicsgpCreateRecord";
        protected internal string UpdateRecordOperation = "dynamicsgpUpdateRecord";
        protected internal string GetTableColumnsOperation = "dynamicsgpadoGetTableColumns";

        public static string[] PagingColumns = new string[] { "PagingColumn" };

        internal protected RequestContext2 RequestContext;
        internal protected ParameterSet RequestData;
        internal protected ConnectionContext Connection;
        internal protected ServiceQuery Query;

        internal protected void Initialize(RequestContext2 request)
        {
            RequestContext = request;
            RequestData = request.CA();
            StringUtil.cE(request.CR(), RequestData, false);
            Connection = (ConnectionContext)request.sE("connection");
            Query = (ServiceQuery)request.sE("query");

            LoginContextBuilder.PopulateConnectionParams(Connection, RequestData);
            string wss = Connection.Am("");
            if (StringUtil.CD("WSS", wss))
            {
                LoginContextBuilder.AddSecurityToken(request, Connection, RequestData);
            }
        }

        /// <summary>
        /// This function is to remove the directory and filename from the address
        /// </summary>
        /// <param name="url">The url that we want to remove the end directory and filename from.</param>
        /// <returns>the url without the directory or filename </returns>
        internal protected static string GetBaseUrl(string url)
        {
            if (url.LastIndexOf('/') > 8)
            {
                string lastpart = url.Substring(8);
                lastpart = lastpart.Substring(lastpart.IndexOf('/'));
                url = url.Substring(0, url.IndexOf(lastpart));
            }

            return url;
        }
        
        #region Build Context
        
        /// <summary>
        /// Builds the context used for a request, containing config settings
        /// </summary>
        /// <param name="connection">the connection containing config settings</param>
        /// <param name="objectName">the GP object the request is for</param>
        /// <param name="roleKey">the role key to be appended to the context</param>
        /// <returns>the context string, or empty context</returns>
        internal protected static string BuildContextXml(ConnectionContext connection, string objectName, string roleKey)
        {
            XmlStringBuilder pcv = new XmlStringBuilder();
            if (!(objectName.Equals("Company") || objectName.Equals("Currency")))
            {
                if (StringUtil.xD(connection.Am("culture")) == false)
                    pcv.dv(string.Format(XmlTemplates.CultureNameTemplate, connection.Am("culture")));

                if (StringUtil.xD(connection.Am("CurrencyType")) == false)
                    pcv.dv(string.Format(XmlTemplates.CurrencyTypeTemplate, connection.Am("CurrencyType")));

                if (StringUtil.xD(connection.Am("CompanyId")) == false)
                    pcv.dv(string.Format(XmlTemplates.CompanyKeyTemplate, connection.Am("CompanyId")));

                if (StringUtil.xD(roleKey) == false)
                    pcv.dv(string.Format(XmlTemplates.RoleKeyTemplate, roleKey));

                if (StringUtil.xD(connection.Am("WorkOnBehalfOf")) == false)
                    pcv.dv(string.Format(XmlTemplates.CurrencyTypeValueTemplate, connection.Am("WorkOnBehalfOf")));
            }

            if (pcv.V() > 0)
            {
                return string.Format(XmlTemplates.ContextWithSecurityTemplate, pcv.ToString());
            }
            else
            {
                return "<context/>";
            }
        }
        #endregion
        
        #region Static  Variables and consts
        internal protected static string GetByKeyResponseOpen = "<Get{0}ByKeyResponse xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\"><Get{0}ByKeyResult xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">";
        internal protected static string GetByKeyResponseClose = "</Get{0}ByKeyResult></Get{0}ByKeyResponse>";
        internal protected static string ResultWrapperTemplate = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
        #endregion
    }

    internal partial class CriteriaXmlBuilder
    {
        // GP relationship has "AND" at the top level

        /// <summary>
        /// Parses the where clause into the GP criteria
        /// </summary>
        /// <param name="request">QP request holding the where clause</param>
        public void ProcessRequest(RequestContext request)
        {
            Parse(request);
        }

        /// <summary>
        /// Returns parsed GP query
        /// </summary>
        /// <returns>the parsed GP query</returns>
        public string GetCriteriaXml()
        {
            return criteriaXml;
        }

        /// <summary>
        /// sets method name
        /// </summary>
        /// <param name="s"></param>
        public void SetListName(string s)
        {
            listName = s;
        }

        /// <summary>
        /// sets unique reference column and value to be used for GetRecordByKey
        /// </summary>
        /// <param name="col"></param>
        /// <param name="val"></param>
        public void SetKeyFields(string col,string val)
        {
            keyColumn = col;
           
            if (StringUtil.xD(val)==false)
            {
               string[] split = StringUtil.lA(val, true, "|||");
                keyValue=split[0];
                keyElement=split[1];
            }
        }

        /// <summary>
        /// Helper method to find master criteria - i.e. the nearest non-empty ancestor
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        CriteriaGroup FindMasterCriteria(CriteriaNode node)
        {
            CriteriaGroup returnVal = null;
            
            if(node.j.Equals("Criteria")==false&&node is CriteriaGroup&&((CriteriaGroup)node).U.a()>0)
                        returnVal = (CriteriaGroup)node;
            else
            {
                if (node.r != null)
                    returnVal = FindMasterCriteria(node.r);
            }

            return returnVal;
        }
        
        /// <summary>
        /// mirrorToOutput is used to indicate col values should be returned from the where clause
        /// </summary>
        ///<param name="table"></param>
        public void SetColumns(ColumnInfo[] table)
        {
            columns = new ColumnList(table);
        }
        
        #region Query parsing

        /// <summary>
        /// Method to parse top node from QP.  
        /// </summary>
        /// <param name="request"></param>
        void Parse(RequestContext request)
        {
            // Use the metadata to get the filters provided in the SQL criteria
            CriteriaGroup criteria = null;
            KeyedCollection<string, CriteriaNode> dictionary = MetadataProvider.GetResourceMap();
            if (dictionary.ContainsKey("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + listName + "List"))
            {
                CriteriaNode info = dictionary.H("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + listName + "List");
                if (info is CriteriaGroup)
                {
                    foreach (CriteriaNode i in ((CriteriaGroup)info).U)
                        if (i.j.Equals("criteria"))
                        {
                            criteria = FindMasterCriteria(i);
                            break;
                        }
                }
            }

            // set up dictionary for criteria columns
            KeyedCollection<string, CriteriaNode> criteriaDictionary = new KeyedCollection<string, CriteriaNode>();
            if (criteria != null)
            {
                foreach (CriteriaNode i in criteria.U)
                {
                    if (i.h.EndsWith("boolean") == false)
                        criteriaDictionary.V(i.j.ToLower(), i);
                }
            }

            // set up col dictionary for request - we need exp node
            KeyedCollection<string, CriteriaValues> mergeCriteria = new KeyedCollection<string, CriteriaValues>();
            if (request.nq() != null && criteria != null)
                MapCriteria(request, mergeCriteria, request.nq(), criteriaDictionary);

            string returnColumn = columns.Uw(keyColumn, "CRITERIANAME");

            if (StringUtil.xD(keyValue) == false && StringUtil.xD(returnColumn) == false && criteriaDictionary.ContainsKey(returnColumn.ToLower()))
            {
                CriteriaValues cri = null;
                string keyName = keyColumn;
                if (keyName.ToLower().StartsWith("key") && keyName.Length > 3)
                {
                    // remove so field val matches what was in exp
                    keyName = keyName.Substring(3);    // Key is removed for specific record reading - GetBicurrencyById => BicurrencyId
                }
                if (mergeCriteria.ContainsKey(keyName.ToLower()))
                {
                    cri = mergeCriteria.H(keyName.ToLower());
                }
                else
                {
                    cri = new CriteriaValues();
                }
                cri.GreaterThanClause = "  <b:" + keyElement + ">" + SecurityElement.Escape(keyValue) + "</b:" + keyElement + ">\r\n";

                mergeCriteria.V(keyName.ToLower(), cri);
            }

            criteriaXml = SerializeCriteria(mergeCriteria, criteria);
            CollectMirroredValues(columns, request);
        }

        /// <summary>
        /// Collects the where clause values of the columns that are mirrored to the output.  
        /// </summary>
        /// <param name="columnList"></param>
        /// <param name="request"></param>
        void CollectMirroredValues(ColumnList columnList, RequestContext request)
        {
            CriteriaSource content=request.nq();
            if (content == null)
            {
                return;
            }
            ColumnInfo[] columnInfos = columnList.u();
            for (int i = 0; i < columnInfos.Length; i++)
            {
                ColumnInfo column = columnInfos[i];
                if (StringUtil.Cl(column.Xp("other:mirrorToOutput"), false))
                {
                    string value = ServiceUtil.a(content, column.N());
                    if (StringUtil.xD(value) == false)
                        outputValues.V(column.N(), value);
                }
            }
            return;
        }

        /// <summary>
        /// Maps GP where tree to Metadata where tree
        /// </summary>
        /// <param name="request">DS query</param>
        /// <param name="mergeCriteria"></param>
        /// <param name="content"></param>
        /// <param name="criteriaDictionary"></param>
        void MapCriteria(RequestContext request, KeyedCollection<string, CriteriaValues> mergeCriteria, CriteriaSource content, KeyedCollection<string, CriteriaNode> criteriaDictionary)
        {
            if (content is CriteriaLogicalGroup)
            {
                CriteriaLogicalGroup and = (CriteriaLogicalGroup)content;
                LogicalOperator type = and.Q();
                if (type == LogicalOperator.GPSAndQueryType)
                {
                    MapCriteria(request, mergeCriteria, and.e(), criteriaDictionary);
                    MapCriteria(request, mergeCriteria, and.j(), criteriaDictionary);
                }
            }
            //handle for where criteria == 'value' and 'value'== criteria
            else
            if (content is CriteriaComparison)
            {
                bool flagFound = true;
                CriteriaComparison simple = (CriteriaComparison)content;
                CriteriaOperand leftVal = new CriteriaOperand();
                CriteriaOperand rightVal = new CriteriaOperand();
                CriteriaOperator relType = simple.x();

                // prefill stuff as expected
                if ((simple.G() is ColumnReference) && (simple.c() is ValueExpression))
                {
                    leftVal = ParseColumn((ColumnReference)simple.G());
                    rightVal = ParseValue((ValueExpression)simple.c());
                }
                else if ((simple.G() is ValueExpression) && (simple.c() is ColumnReference) && (relType == CriteriaOperator.GPGreaterThan || relType == CriteriaOperator.GPGreaterThanOrEqual || relType == CriteriaOperator.GPLessThan || relType == CriteriaOperator.GPLessThanOrEqual || relType == CriteriaOperator.GPEqual || relType == CriteriaOperator.GPNotEqual))
                {
                    leftVal = ParseColumn((ColumnReference)simple.c());
                    rightVal = ParseValue((ValueExpression)simple.G());
                    relType = ReverseOperator(relType);
                }
                else
                {
                    flagFound = false;
                }

                // Don't need to create an expression node for these ops, as they apply to all fields
                if (leftVal.Kind == CriteriaKind.Range)
                {
                    // Nothing required here
                    flagFound = false;
                }

                // ignore fields presented that are not in the criteria list
                string writeToCol = "";
                if (flagFound == true)
                {
                    writeToCol = columns.Uw(leftVal.FieldName, "CRITERIANAME");
                    if (StringUtil.xD(writeToCol) || !criteriaDictionary.ContainsKey(writeToCol.ToLower()))
                    {
                        flagFound = false;
                    }
                }

                // Merge with any other expressions for the same field
                if (flagFound == true)
                {
                    writeToCol = writeToCol.ToLower();
                    CriteriaNode cInfo = criteriaDictionary.H(writeToCol);
                    CriteriaValues cri = null;
                    if (mergeCriteria.ContainsKey(writeToCol))
                    {
                        cri = mergeCriteria.H(writeToCol);
                    }
                    else
                    {
                        cri = new CriteriaValues();
                    }

                    // Special treatment if this is a date/time
                    if (cInfo.h.EndsWith("dateTime"))
                    {
                        ApplyOperator(relType, FormatDateTime(rightVal.FieldName), cri);
                    }
                    else
                    {
                        ApplyOperator(relType, rightVal.FieldName, cri);
                    }
                    mergeCriteria.V(writeToCol, cri);
                }
            }
        }
        #endregion

        #region Type Conversions

        KeyedCollection<string, string> outputValues = new KeyedCollection<string, string>();

        /// <summary>
        /// Returns the where clause values mirrored to the output
        /// </summary>
        /// <returns></returns>
        public KeyedCollection<string, string> GetOutputValues()
        {
            return outputValues;
        }

        /// <summary>
        /// Serializes a Data tree of sql search criterion into the format expected by the service
        /// </summary>
        /// <param name="mergeCriteria"></param>
        /// <param name="criteria"></param>
        /// <returns></returns>
        string SerializeCriteria(KeyedCollection<string, CriteriaValues> mergeCriteria, CriteriaGroup criteria)
        {
            XmlStringBuilder pcv = new XmlStringBuilder();

            if (criteria != null)
            {
                // For each column in the criteria table definition, we put out an entry
                foreach (CriteriaNode info in criteria.U)
                {
                    if (mergeCriteria.ContainsKey(info.j.ToLower()))
                    {
                        CriteriaValues v = mergeCriteria.H(info.j.ToLower());

                        pcv.dv("    <a:" + info.j + " xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">\r\n" + v.LikeClause + v.EqualClause + v.NotEqualClause + v.RangeClause + v.GreaterThanClause + v.LessThanClause + v.ExtraClause + "    </a:" + info.j + ">\r\n");
                    }
                }
            }
            string criteriaText = string.Format("<criteria xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <columns i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"/>\n  <convertToUpperCaseRestriction i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n  <restrictions i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n{0}</criteria>", pcv.ToString());
            return criteriaText;
        }

        string FormatDateTime(string n)
        {
            string NQ = null;

            NQ = DateTimeUtil.D(n, false, true).hE().Rt("yyyy-MM-dd'T'HH:mm:ss");

            return NQ;
        }

        void ApplyOperator(CriteriaOperator r, string ss, CriteriaValues i)
        {
            ss = SecurityElement.Escape(ss);

            if (r == CriteriaOperator.GPEqual || r == CriteriaOperator.GPEquals)
            {
                i.EqualClause = "    <b:EqualValue>" + ss + "</b:EqualValue>\r\n";
            }
            else if (r == CriteriaOperator.GPNotEqual || r == CriteriaOperator.GPNotEquals)
            {
                i.NotEqualClause = "    <b:NotEqualValue>" + ss + "</b:NotEqualValue>\r\n";
            }
            else if (r == CriteriaOperator.GPGreaterThan)
            {
                i.GreaterThanClause = "    <b:GreaterThan>" + ss + "</b:GreaterThan>\r\n";
            }
            else if (r == CriteriaOperator.GPLessThan)
            {
                i.LessThanClause = "    <b:LessThan>" + ss + "</b:LessThan>\r\n";
            }
            else if (r == CriteriaOperator.GPGreaterThanOrEqual)
            {
                i.RangeClause = "    <b:From>" + ss + "</b:From>\r\n";
            }
            else if (r == CriteriaOperator.GPLessThanOrEqual)
            {
                i.RangeClause = "    <b:To>" + ss + "</b:To>\r\n";
            }
            else if (r == CriteriaOperator.GPContains)
            {
                i.LikeClause = "    <b:Like>" + ss + "</b:Like>\r\n";
            }
            return;

        }

        CriteriaOperator ReverseOperator(CriteriaOperator op)
        {
            CriteriaOperator returnRow;
            // Switch lt and gt
            if (op == CriteriaOperator.GPGreaterThan)
            {
                op = CriteriaOperator.GPLessThan;
            }
            else if (op == CriteriaOperator.GPGreaterThanOrEqual)
            {
                op = CriteriaOperator.GPLessThanOrEqual;
            }
            else if (op == CriteriaOperator.GPLessThanOrEqual)
            {
                op = CriteriaOperator.GPGreaterThanOrEqual;
            }
            else if (op == CriteriaOperator.GPLessThan)
            {
                op = CriteriaOperator.GPGreaterThan;
            }
            returnRow = op;
            return returnRow;
        }

        #endregion

        #region Expression Parsers

        /// <summary>
        /// Processes a column reference of the where clause into a criteria operand
        /// </summary>
        /// <param name="cols"></param>
        CriteriaOperand ParseColumn(ColumnReference cols)
        {
            CriteriaOperand element = new CriteriaOperand();
            element.Kind = CriteriaKind.Column;
            element.FieldName = cols.F();

            if (IsRangeColumn(cols.F()))
            {
                // This column is a range
                element.Kind = CriteriaKind.Range;
            }

            return element;
        }

        CriteriaOperand ParseValue(ValueExpression gplo)
        {
            CriteriaOperand element = new CriteriaOperand();

            ExpressionOperand nnd = gplo.nt();
            if (nnd.a() == ExpressionOperatorType.GPDouble)
            {
                element.Kind = CriteriaKind.Double;
            }
            else if (nnd.a() == ExpressionOperatorType.GPSingle)
            {
                element.Kind = CriteriaKind.Single;
            }
            else if (nnd.a() == ExpressionOperatorType.GPBoolean)
            {
                element.Kind = CriteriaKind.Boolean;
            }
            element.FieldName = nnd.j((string)null);
            if (nnd.a() == ExpressionOperatorType.GPNode)
            {
                element.Kind = CriteriaKind.Null;
                element.FieldName = "";
            }

            return element;
        }

        bool IsRangeColumn(string a)
        {
            bool returnVal = false;

            for (int i = 0; ServiceRequestBase.PagingColumns != null && i < ServiceRequestBase.PagingColumns.Length; i++)
            {
                if (StringUtil.CD(a, ServiceRequestBase.PagingColumns[i]))
                {
                    // Columns whose values are ranges - these columns have no negation or relationship operators
                    // will result in RangeStart and RangeEnd values.  Note no logic exists to pass Null as a RangeEnd at
                    // this time, the value will simply be removed and GP requires both range values for this message to operate correctly.
                    returnVal = true;
                    break;
                }
            }

            return returnVal;
        }

        #endregion
        
        #region Fields
        string criteriaXml = "";
        string listName = "";
        string keyColumn = "";
        string keyValue = "";
        string keyElement = "";
        ColumnList columns = null;
        #endregion
        
        // Structure to represent column name and its value e.g. Company exists for all methods containing company e.g. BicurrencyCompany
        internal sealed class CriteriaOperand
        {
            public string FieldName = "";
            public CriteriaKind Kind = CriteriaKind.Unknown;
        }

        // Structure holding the clauses written for one criteria column
        internal sealed class CriteriaValues
        {
            public string LikeClause = "";
            public string EqualClause = "";
            public string NotEqualClause = "";
            public string RangeClause = "";
            public string GreaterThanClause = "";
            public string LessThanClause = "";
            public string ExtraClause = "";
        }
    }

}
