/*
 * Builds the request that calls a remote stored procedure or function. Execute calls CD, then
 * LoadProcedureMetadata, which caches the operation's metadata and parameter list in instance
 * fields, then ExecuteProcedure, which works only when the UseDynamicStoredProcedures setting is
 * on. ExecuteProcedure sorts the supplied parameters into bound key inputs and groups keyed by
 * OData parameter name, then picks the URL base: the associated table, a base table addressed by
 * its keys, or djj. It writes the grouped parameters into the URL or into an XML or JSON body,
 * sets result-shape hints on dji and passes a ProcedureRequest to query.nM.
 */
using System;

using App.ConnectionMetadata;

namespace App.ConnectionMetadata
{
//' <summary> 
//' The class for calling a remote stored procedure or function, returning a single result.
//' </summary>
internal class ProcedureRequestHandler : OperationHelper, IBatchWriter
{

public string EmptyContent()
{
    string result = "";

    return result;
} // EmptyContent


public void Execute(IRequestContext query)
{
    CD(query);
		
    // LoadProcedureMetadata fills procedureQuery, procedureMetadata and parameterList, which
    // ExecuteProcedure reads. If ExecuteProcedure ran alone, it would load them only when all
    // three are still null.
    this.LoadProcedureMetadata(query);
    this.ExecuteProcedure(query);
} // Execute


/// <summary>
/// Uses the body format stored under "odatabodyformat" in djh if there is one. Otherwise it creates
/// one by version: 3.0 or lower gives JsonBodyFormat and anything higher gives XmlBodyFormat, so
/// 4.0 gives XML. In either case, when bodyformat.Q() fails the Wv check, Oi is called with Q(),
/// m(), X(), N() and djs.
/// </summary>
private IBodyFormat GetBodyFormat(double odataVersion)
{
    IBodyFormat bodyformat = (IBodyFormat)djh.xY("odatabodyformat");

    if (bodyformat == null)
    {
        if (odataVersion <= 3.0)
        {
            bodyformat = new JsonBodyFormat();
        }
        else
        {
            bodyformat = new XmlBodyFormat();
        }

        bodyformat.Q(true);
    }

    if (KeywordValidator.Wv(bodyformat.Q()))
    {
        bodyformat.Oi(this.Q(), m(), this.X(), N(), djs);
    }

    return bodyformat;
} // GetBodyFormat


/// <summary>
/// Prepares the request to run a single STORED PROCEDURE operation remotely.
/// </summary>
/// <param name="query">The query instance containing the filter to analyze.</param>
public void ExecuteProcedure(IRequestContext query)
{
    djq.u("insert,update,delete", "ExecProcedure");

   // Nothing is built or sent unless the UseDynamicStoredProcedures setting is true. With it off,
   // the method returns without touching dji.
   bool useDynamicProcedures = djq.pi("UseDynamicStoredProcedures", false);
   
   if (useDynamicProcedures)
   {
       // Metadata is loaded here only when all three cached fields are null, so a call made after
       // Execute reuses what was stored.
       if (procedureQuery == null && procedureMetadata == null && parameterList == null)
       {
          this.LoadProcedureMetadata(query);
       }

        // The rest runs only when procedureQuery passes bp(), the same test LoadProcedureMetadata
        // applies before loading.
        if (this.procedureQuery.bp())
        {
            // Parse out the filter part required for the request.
            IEntityMetadata columnData = this.procedureMetadata[0];
            // requiredParameters collects first-bound key inputs. boundTables groups the other
            // parameters by their OData parameter name.
            HeaderList<IParameterInfo> requiredParameters = new HeaderList<IParameterInfo>();
            LookupTable<string, ProcedureParameterGroup> boundTables = new LookupTable<string, ProcedureParameterGroup>();

            // Requires exactly one metadata entry and a parameter list, as LoadProcedureMetadata
            // does.
            if (this.procedureMetadata != null && this.procedureMetadata.Length == 1 && this.parameterList != null)
            {
                // opName is later sent as "httpmethod". A value of "GET" puts the grouped
                // parameters in the URL instead of a body.
                string opName = columnData.sW(Efo.dn);
                string baseType = null;
                string assocTableName = columnData.sW("other:associatedtable");
                string primaryTypeKey = null;
                ParameterList<IParameterInfo> collect = null;

                // Parameters come from the parsed entity query when there is one. Otherwise, each
                // declared parameter whose request value fails the Wv check becomes a string
                // constant.
                if (this.entityQuery != null)
                {
                    collect = this.entityQuery.Kn();
                }
                else
                {
                    collect = new ParameterList<IParameterInfo>();

                    for (int i = 0; i < this.parameterList.k(); i++)
                    {
                        string param = this.parameterList.a(i);

                        if (KeywordValidator.Wv(query.xx(param)) == false)
                        {
                            IParameterInfo parameter = new ParameterValue(param, new ConstantValueSource(ValueKind.String, query.xx(param)));
                            collect.Add(parameter);
                        } // if
                    } // for
                } // else-if

                string pkTableName = null;
                HeaderList<string> tableOptions = null;

                // Runs only when assocTableName passes Wv. The first parameter yielding a table
                // name sets pkTableName, either from its "associatedtable" property or from the
                // caller's value for a first-bound parameter whose o() ends in "_table" and whose
                // t() is 1. That caller value must appear among the parameter's "other:values"
                // options, or the request is rejected.
                if (KeywordValidator.Wv(assocTableName))
                {
                    foreach (IParameterInfo itemKey in collect)
                    {
                        string s = itemKey.y();

                        if (s.StartsWith("@"))
                        {
                            s = StringUtil.a(s, 1);
                        } // if
                        
                        IMetadataProperty parameterData = this.parameterList.Q(s);

                        if (parameterData != null)
                        {
                            bool firstBound = KeywordValidator.sy(parameterData.sW("other:isfirstbound"), false);
                            pkTableName = parameterData.sW("other:associatedtable");

                            if (firstBound && pkTableName == null && parameterData.t() == 1 && parameterData.o().EndsWith("_table") && itemKey.KF() != null)
                            {
                                pkTableName = itemKey.KF().KW().m(null);
                                tableOptions = KeywordValidator.EZ(KeywordValidator.JA(parameterData.sW("other:values"), true));

                                if (KeywordValidator.kI(tableOptions, pkTableName, true) == false)
                                {
                                    throw ErrorMessages.CreateException("500", "Table option [ {0} ] specified for {1} is not available. Please pick from the available options of [ {2} ]", new object[] { pkTableName, parameterData.o(), parameterData.sW("other:values") });
                                }
                            } // if

                            // The scan stops at the first parameter that yields a table name, so
                            // later parameters cannot change pkTableName.
                            if (KeywordValidator.Wv(pkTableName) == false)
                            {
                                break;
                            } // if
                        } // if
                    }
                } // if

                // Note the value of the table keys that are to be passed into the function. Because you only 
                // send parameters in a get request, you only want to pass in those parameters that do not reference tables.
                foreach (IParameterInfo itemKey in collect)
                {
                    string s = itemKey.y();

                    if (s.StartsWith("@"))
                    {
                        s = StringUtil.a(s, 1);
                    } // if

                    IMetadataProperty parameterData = this.parameterList.Q(s);


					// When the procedure already has an associated table, firstBound stays false
					// and each parameter is grouped in boundTables below.
					bool firstBound = false, isCollection = false;
					if (parameterData != null && KeywordValidator.Wv(assocTableName))
					{
					    isCollection = parameterData.sW("other:odataparamtype").StartsWith("Collection(");
						firstBound = KeywordValidator.sy(parameterData.sW("other:isfirstbound"), false);
					}

                    // First-bound parameters other than the "_table" selector are kept as key
                    // inputs for addressing the base table.
                    if (firstBound && KeywordValidator.Wv(pkTableName) == false && !s.EndsWith("_table"))
                    {
                        requiredParameters.Add(itemKey);
                    } 

                    // The first non-collection bound parameter sets baseType and primaryTypeKey. A
                    // bound collection sets assocTableName while it is still null. A later bound
                    // parameter naming a different table is accepted only if it is the "_table"
                    // selector with the same OData name as primaryTypeKey. Otherwise the request
                    // fails because keys from two tables were mixed.
                    if (firstBound && KeywordValidator.Wv(pkTableName) == false && KeywordValidator.Wv(baseType) && !isCollection)
                    {
                        baseType = pkTableName;
                        primaryTypeKey = parameterData.sW("other:odataparamname");
                    } else 
					if (firstBound && KeywordValidator.Wv(pkTableName) == false && assocTableName == null &&  isCollection)
					{
					    assocTableName = pkTableName;
					    primaryTypeKey = parameterData.sW("other:odataparamname");
					} else
					if (firstBound && KeywordValidator.Wv(pkTableName) == false && !baseType.Equals(pkTableName))
                    {
                        if (!parameterData.sW("other:odataparamname").Equals(primaryTypeKey) || !s.EndsWith("_table"))
                        {
                            throw new ODataOperationException("500", string.Concat(new object[] { "Unable to honor the request. Keys from tables [", baseType, "] and [", pkTableName, "] were referenced, but only one may be used at a time." }));
                        } // if

                        baseType = pkTableName;
                    }
                    else if (!firstBound)
                    {
                        // Unbound parameters are grouped by OData parameter name. A group is
                        // created the first time a name is seen, taking that parameter's
                        // associated table, and each parameter is then mapped to its metadata
                        // inside the group.
                        string pName = parameterData.sW("other:odataparamname");
                        ProcedureParameterGroup table = null;

                        if (boundTables.ContainsKey(pName))
                        {
                            table = boundTables.bb(pName);
                        }
                        else
                        {
                            table = new ProcedureParameterGroup();
                            table.AssociatedTable = parameterData.sW("other:associatedtable");
                            table.ParameterName = pName;
                            boundTables.Q(table.ParameterName, table);
                        }

                        table.ParameterMap.Q(itemKey, parameterData);
                    } 
                } // foreach

                // Passing in the required parameter values in the querystring.
                UrlBuilder requestUrl = new UrlBuilder();
                string referenceUri = null;
                bool useUnqualifiedName = true;


                // The URL base is chosen in this order: the associated table's TableHref, then the
                // base table addressed by its key values, then djj or dji's "url". In the
                // associated-table case useUnqualifiedName becomes false, while in the djj/url
                // case it stays true.
                if (KeywordValidator.Wv(assocTableName) == false)
                {
                    IMetadataTable assocTable = MetadataHelper.y(query, assocTableName, false);

                    requestUrl.Dq(assocTable.sW("other:TableHref"));
                    useUnqualifiedName = false;
                }
                else if  (KeywordValidator.Wv(baseType) == false)
                {
                    IMetadataTable baseTable = MetadataHelper.y(query, baseType, false);
                    IMetadataTypeInfo metaLocal = MetadataHelper.N(query, baseType);

                    if (baseTable == null || metaLocal == null)
                    {
                        throw new ODataOperationException("500", string.Concat(new object[] { "Unable to find metadata for a table name matching [", baseType, "]." }));
                    } // if

                    // Every key column of the base table that passes AC must be matched by a
                    // required parameter. A match means keyColumn.e() equals StringUtil.a applied
                    // to its "other:heirarchy" value at the position after the first '.'. A key
                    // with no match, or a match whose value fails Wv, throws.
                    LookupTable<string, IParameterInfo> requiredMatchedParameters = new LookupTable<string, IParameterInfo>();

                    for (int i = 0; i < metaLocal.k(); i++)
                    {
                        if (!metaLocal.AC(i))
                        {
                            continue;
                        } // if

                        EntityLink keyColumn = metaLocal.AM(i);
                        IParameterInfo matchedParameter = null;
                        string keyName = null;

                        foreach (IParameterInfo itemKey in requiredParameters)
                        {
                            string s = itemKey.y();

                            if (s.IndexOf('@') == 0)
                            {
                                s = StringUtil.a(s, 1);
                            } // if

                            IMetadataProperty parameterData = this.parameterList.Q(s);
                            string itemKeyHeirarchy = parameterData.sW("other:heirarchy");

                            if (KeywordValidator.Wv(itemKeyHeirarchy) == false)
                            {
                                string itemHeirarchy = StringUtil.a(itemKeyHeirarchy, itemKeyHeirarchy.IndexOf('.') + 1);
                                itemKeyHeirarchy = itemKeyHeirarchy.Replace('.', '_');

                                if (KeywordValidator.sU(keyColumn.e(), itemHeirarchy) == true)
                                {
                                    matchedParameter = itemKey;
                                    keyName = keyColumn.e();
                                    break;
                                } // if
                            } // if
                        } // foreach itemKey

                        if (matchedParameter == null)
                        {
                            throw new ODataOperationException("500", string.Concat(new object[] { "Missing primary key input for [", keyColumn.N(), ".", keyColumn.e(), "]." }));
                        } // if
                        else if (KeywordValidator.Wv(matchedParameter.KF().KW().m(null)))
                        {
                            throw new ODataOperationException("500", string.Concat(new object[] { "Missing primary key input for parameter [", matchedParameter.y(), "]." }));
                        } // else if
                        requiredMatchedParameters.Q(keyName, matchedParameter);
                    } // for

                    referenceUri = baseTable.sW("other:TableHref");

                    // The first key appended, when requestUrl.H() is 0, brings TableHref and an
                    // opening '(' or '?', and later keys add ',' or '&'. One key gives only its
                    // formatted value, so a formatted 5 gives Orders(5). Several keys give
                    // name=value pairs, with each name passed through KeywordValidator.WU.
                    if (requiredMatchedParameters.L() > 0)
                    {
                        Enumerator keyEnumerator = requiredMatchedParameters.g();

                        while (keyEnumerator.VO())
                        {
                            string keyName = (string)keyEnumerator.Vi();
                            IParameterInfo matchedParameter = requiredMatchedParameters.bb(keyName);
                            string s = matchedParameter.y();

                            if (s.IndexOf('@') == 0)
                            {
                                s = StringUtil.a(s, 1);
                            } // if

                            IMetadataProperty parameterData = this.parameterList.Q(s);
                            string paramType = parameterData.sW("other:odataparamtype");
                            string formattedValue = ODataFormatter.J(paramType, matchedParameter.KF().KW().m(null), this.r(), "", false, this.Q(), m(), N(), djs, true);

                            if (requestUrl.H() == 0)
                            {
                                requestUrl.Dq(referenceUri).Dq(((this.UseParentheses) ? "(" : "?"));
                                useUnqualifiedName = false;
                            }
                            else if (this.UseParentheses)
                            {
                                requestUrl.Dq(",");
                            }
                            else
                            {
                                requestUrl.Dq("&");
                            } // else-if else-if

                            if (requiredMatchedParameters.L() > 1)
                            {
                                requestUrl.Dq(KeywordValidator.WU(keyName)).Dq("=").Dq(formattedValue);
                            }
                            else
                            {
                                requestUrl.Dq(formattedValue);
                            }
                        } // while
                        
                        // The closing ')' is added only in parentheses mode, because the '?' form
                        // needs no terminator.
                        if (this.UseParentheses)
                        {
                            requestUrl.Dq(")");
                        } // if
                    }
                    else
                    {
                        useUnqualifiedName = false;
                        requestUrl.Dq(referenceUri);
                    } // else-if
                }
                else
                {
                    if (KeywordValidator.Wv(djj) == false)
                    {
                        requestUrl.Dq(djj);
                    }
                    else if (KeywordValidator.Wv(dji.DU("url")) == false)
                    {
                        requestUrl.Dq(dji.DU("url"));
                    } // else-if
                } // else-if

                // Adds a '/' before the operation name whenever requestUrl.L("/") differs from
                // requestUrl.H() - 1.
                if (requestUrl.L("/") != requestUrl.H() - 1)
                {
                    requestUrl.Dq('/');
                } // if

                // Unless useUnqualifiedName stayed true, the operation is written as the schema
                // namespace, then ".", then columnData.m().
                requestUrl.Dq(((useUnqualifiedName) ? columnData.m() : (columnData.sW("other:schemanamespace") + "." + columnData.m())));

                // Opens the argument list in the same style as the key section. It is closed near
                // the end only in parentheses mode.
                if (this.UseParentheses)
                {
                    requestUrl.Dq("(");
                }
                else
                {
                    requestUrl.Dq("?");
                } // else-if

                string postData = "";

                // For "GET", or when IncludeKeys is set, every grouped parameter goes into the URL
                // as name=value, joined by ',' or '&'. Otherwise the parameters go into a request
                // body and the URL argument list stays empty.
                if (opName.Equals("GET") || this.IncludeKeys)
                {
                    Enumerator tableEnumerator = boundTables.g();
                    bool isFirst = true;

                    while (tableEnumerator.VO())
                    {
                        string s = (string)tableEnumerator.Vi();
                        ProcedureParameterGroup table = boundTables.bb(s);
                        Enumerator parItemsEnum = table.ParameterMap.g();


                        while (parItemsEnum.VO())
                        {
                            IParameterInfo parName = (IParameterInfo)parItemsEnum.Vi();
                            IMetadataProperty paramData = table.ParameterMap.bb(parName);
                            string paramType = paramData.sW("other:odataparamtype");

                            if (paramType.StartsWith("Collection("))
                            {
                                // Unwraps collection types, so "Collection(Edm.Int32)" loses its
                                // 11-character prefix and final ')' to give "Edm.Int32".
                                paramType = paramType.Substring(11, paramType.Length - 12);
                            } // if

                            string enumTypeName = "";
                            // For enumeration parameters, the unwrapped type is also passed as
                            // enumTypeName.
                            bool isEnum = KeywordValidator.sy(paramData.sW("other:isenumeration"), false);

                            if (isEnum)
                            {
                                enumTypeName = paramType;
                            }

                            string formattedValue = ODataFormatter.J(paramType, parName.KF().KW().m(null), this.r(), enumTypeName, false, this.Q(), m(), N(), djs, true);

                            requestUrl.Dq((isFirst) ? "" : ((this.UseParentheses) ? "," : "&")).Dq(paramData.sW("other:odataparamname")).Dq("=").Dq(formattedValue);
                            isFirst = false;
                        } // while
                    } // while
                }
                else
                {
                    UrlBuilder results_ = new UrlBuilder();
                    IMetadataTable[] intRequests_ = null;

                    // Any failure from djq.Ml is wrapped in a 500 ODataOperationException, with
                    // the original kept as the inner exception.
                    try
                    {
                        intRequests_ = djq.Ml(null, null, null);
                    }
                    catch (Exception ex)
                    {
                        throw new ODataOperationException("500", KeywordValidator.Qr(ex), ex);
                    }

                    // The body style follows this string: a value containing "xml" produces XML
                    // fragments, and anything else produces JSON.
                    string BodyFormat_ = this.o((IProcedureArray)intRequests_[0]);
                    LookupTable<string, ParameterDescriptor> boundedAttributes = new LookupTable<string, ParameterDescriptor>();

                    Enumerator tableEnumerator = boundTables.g();

                    while (tableEnumerator.VO())
                    {
                        string s = (string)tableEnumerator.Vi();
                        ProcedureParameterGroup table = boundTables.bb(s);

                        // Cleared for each group so one table's attributes do not carry over into
                        // the next group's entity.
                        boundedAttributes.Clear();
                        IMetadataTypeInfo attributeData = null;
                        IMetadataTable columnData_ = null;
                        BatchUrlBuilder entityTypeDescription = null;

                        // A group with an associated table gets that table's attribute metadata.
                        // It also gets a BatchUrlBuilder whose namespace and entity name each come
                        // from KeywordValidator.sT of the table value and the first attribute's
                        // value.
                        if (KeywordValidator.Wv(table.AssociatedTable) == false)
                        {
                            entityTypeDescription = new BatchUrlBuilder();
                            columnData_ = MetadataHelper.y(query, table.AssociatedTable, true);
                            attributeData = MetadataHelper.B(query, columnData_.bR(), columnData_.bn(), table.AssociatedTable);
                            entityTypeDescription.W = KeywordValidator.sT(columnData_.sW("other:schemanamespace"), attributeData.pq(0, "other:schemanamespace"));
                            entityTypeDescription.H = KeywordValidator.sT(columnData_.sW("other:entityname"), attributeData.pq(0, "other:entityname"));
                        }

                        Enumerator parItemsEnum = table.ParameterMap.g();

                        while (parItemsEnum.VO())
                        {
                            IParameterInfo parName = (IParameterInfo)parItemsEnum.Vi();
                            IMetadataProperty paramData = table.ParameterMap.bb(parName);
                            string heirarchy = paramData.sW("other:heirarchy");

                            // A parameter with a dotted heirarchy in a table group becomes an
                            // attribute of that entity, keyed by its lower-cased name. The
                            // remaining path, with '.' turned into '_', must name an attribute of
                            // the table, so "Address.City" is looked up as "Address_City".
                            if (attributeData != null && heirarchy != null && heirarchy.IndexOf('.') > -1)
                            {
                                heirarchy = StringUtil.a(heirarchy, heirarchy.IndexOf('.') + 1);
                                heirarchy = heirarchy.Replace('.', '_');

                                if (!attributeData.AG(heirarchy))
                                {
                                    throw new ODataOperationException("500", string.Concat(new object[] { "Unable to determine how to reference the parameter [", paramData.o(), "] against the table [",  table.AssociatedTable, "]." }));
                                } // if

                                ParameterDescriptor boundAttribute = CreateParameterDescriptor(query, attributeData.Ap(heirarchy));

                                if (parName.KF().KW().B() == ValueKind.Null)
                                {
                                    // accept a null table and reference the value locally.
                                    boundAttribute.A = null;
                                }
                                else
                                {
                                    boundAttribute.A = parName.KF().KW().m(null);
                                }

                                boundedAttributes.Q(boundAttribute.P.ToLower(), boundAttribute);
                            }
                            else
                            {
                                // Any other parameter needs an Edm type, optionally inside
                                // "Collection(" or "#Collection(", or it throws. It is written as
                                // a standalone property, and JSON properties are separated by
                                // ",\r\n".
                                string paramType = paramData.sW("other:odataparamtype");

                                if (KeywordValidator.Wv(paramType) || paramType.StartsWith("Edm.") == false && paramType.StartsWith("Collection(Edm.") == false && paramType.StartsWith("#Collection(Edm.") == false)
                                {
                                    throw new ODataOperationException("500", string.Concat(new object[] { "Unable to determine how to handle the parameter [", paramData.o(), "]." }));
                                } // if

                                ParameterDescriptor boundAttribute = new ParameterDescriptor();

                                boundAttribute.P = paramData.o();
                                boundAttribute.x = paramType;
                                boundAttribute.q = paramData.o();
                                boundAttribute.A = parName.KF().KW().m(null);

                                if (BodyFormat_.Contains("xml"))
                                {
                                    results_.Dq(ODataFormatter.a(boundAttribute, "  ", this.r()));
                                }
                                else
                                {
                                    results_.Dq((results_.H() > 0) ? ",\r\n" : "").Dq(ODataFormatter.B(boundAttribute, "  ", this.r()));
                                }
                            } // if else
                        } // while PARAM_ITERATOR

                        // After its parameters, each table group is written as one named element:
                        // "<Name>...</Name>" in XML, or "Name": followed by the ODataFormatter.s
                        // output in JSON.
                        if (attributeData != null)
                        {
                            if (BodyFormat_.Contains("xml"))
                            {
                                results_.Dq(string.Concat(new string[] { "  <", table.ParameterName, ">" }));
                                results_.Dq(ODataFormatter.m("", "", "  ", null, null, boundedAttributes, this.r(), this.GetBodyFormat(this.r()), ""));
                                results_.Dq(string.Concat(new string[] { "  </", table.ParameterName, ">" }));
                            }
                            else
                            {
                                results_.Dq((results_.H() > 0) ? ",\r\n" : "").Dq(string.Concat(new string[] { "  \"", table.ParameterName, "\": " }));
                                results_.Dq(ODataFormatter.s("", "", "  ", entityTypeDescription.W, entityTypeDescription.H, boundedAttributes, this.r(), this.GetBodyFormat(this.r()), djp, "storedprocedure"));
                            } // else-if
                        } // if
                    } // while

                    // XML fragments are used as they are. JSON properties are wrapped in braces
                    // with CRLF line breaks.
                    if (BodyFormat_.Contains("xml"))
                    {
                        postData = results_.ToString();
                    }
                    else
                    {
                        postData = string.Concat(new string[] { "{\r\n", results_.ToString(), "\r\n}" });
                    } // else-if
                } // else-if else-if

                if (this.UseParentheses)
                {
                    requestUrl.Dq(")");
                } // if
                
                // Handle situations where the result set is a complex type vs. a scalar value.
                int outputCount = 0;
                // outputCount, isArray and arrayElementName record output parameters so that a
                // single array output can set xpathentityname below.
                bool isArray = false, returnsCollection = false;
                string arrayElementName = "";
                bool isComplexType = KeywordValidator.sy(columnData.sW("other:returnscomplextype"), false);
                bool returnsScalars = KeywordValidator.sy(columnData.sW(Efo.dn), false);

                // ShouldSkipProcedure returns false here. When an override returns true, the
                // result-shape hints are skipped but the request is still built and passed on.
                bool skipProcedure = ShouldSkipProcedure();

                if (skipProcedure == false)
                {

                    // A complex return type that has a name maps the result as a navigation entity
                    // pushed under that name.
                    if (isComplexType && KeywordValidator.Wv(columnData.sW("other:returnsname")) == false)
                    {
                        dji.nY("parenttype", "NavigationEntity");
                        dji.nY("pushonnavigation", columnData.sW("other:returnsname"));
                    }
                    else if (returnsScalars)
                    {
                        // In the scalar case, the first parameter whose S(i) is 6 or 2 names the
                        // output. Element-map paths are set for both the "d/<name>" and "<name>"
                        // layouts.
                        string outputName = "";

                        for (int i = 0; i < this.parameterList.k(); i++)
                        {
                            if (this.parameterList.S(i) == 6 || this.parameterList.S(i) == 2)
                            {
                                outputName = this.parameterList.a(i);
                                break;
                            }
                        } // for i

                        dji.nh("setcustompaths", "/json/d/");
                        dji.nh("elementmap:path", "d/" + columnData.m());
                        dji.nh("elementmap:name", outputName);
                        dji.nY("repeatpath", columnData.m());
                        dji.nh("elementmap:path", columnData.m());
                        dji.nh("elementmap:name", outputName);
                    }
                    else
                    {
                        // Each parameter whose S(i) is 6 or 2 sets parenttype. A non-collection
                        // whose type is not "Collection(" or is "Collection(Edm." gives
                        // "Singleton", and any other gives "EntitySet". The loop stops after the
                        // second such parameter, so that parameter's setting wins.
                        for (int i = 0; i < this.parameterList.k(); i++)
                        {
                            if (this.parameterList.S(i) == 6 || this.parameterList.S(i) == 2)
                            {
                                outputCount++;
                                IMetadataProperty outputColumn = this.parameterList.J(i);
                                string Gd = outputColumn.sW("other:odataparamtype");
                                returnsCollection = KeywordValidator.sy(outputColumn.sW("other:iscollection"), false);

                                if(returnsCollection == false && (Gd.StartsWith("Collection(") == false || Gd.StartsWith("Collection(Edm.") == true))
                                {
                                    dji.nY("parenttype", "Singleton");
                                }
                                else
                                {
                                    dji.nY("parenttype", "EntitySet");
                                }

                                if (Gd.StartsWith("Collection(Edm."))
                                {
                                    isArray = true;
                                    arrayElementName = outputColumn.sW("other:odataparamname");
                                }

                                if (outputCount > 1)
                                {
                                    break;
                                }
                            } // if
                        } // for
                    } // if else
                } // if


                // Only exactly one output of "Collection(Edm." type sets xpathentityname, with '.'
                // in its name turned into '/', so "Result.Items" gives "/Result/Items".
                if (isArray == true && outputCount == 1)
                {
                    dji.nY("xpathentityname", "/" + arrayElementName.Replace(".", "/"));
                }

                // The URL, method, body and a "false" addHeadersToOutput flag are stored in dji
                // before query.nM receives a new ProcedureRequest.
                dji.nY("url", requestUrl.ToString());
                dji.nY("httpmethod", opName);
                dji.nY("postdata", postData);
                dji.nY("addHeadersToOutput", "false");
                
                query.nM(new ProcedureRequest(), dji);
            } // if
        } // if
    } // if

} // ExecuteProcedure


/// <summary>
/// Splits out the Filter, Results and Parameters parts of an xPath like that used to optimize a native based operation.
/// </summary>
/// <param name="query">The query instance containing the filter to analyze.</param>
protected internal void LoadProcedureMetadata(IRequestContext query)
{
    // Reads the nested "query" object. If it passes bp(), this caches the entity query, namespace,
    // container, procedure name, metadata and parameter list. Namespace and container come from
    // KeywordValidator.sT of the operation's value and djq's value.
    this.procedureQuery = (IQueryContext)query.xY("query");

    if (procedureQuery.bp())
    {
        entityQuery = procedureQuery.bh();

        try
        {
            IProcedureInfo theOperation = procedureQuery.bU();
			
            if (theOperation == null)
            {
                throw ExceptionFactory.w("GetProcedureName", "The \"{0}\" Stored Procedure is not found.", new object[] { procedureQuery.bO() });
            }
			
            this.schemaNamespace = KeywordValidator.sT(theOperation.Q(), djq.UZ());
            
            containerName = KeywordValidator.sT(theOperation.B(), djq.Ei());
            procedureName = theOperation.o();
			
            procedureMetadata = djq.Mb(this.schemaNamespace, containerName, procedureName);
            parameterList = djq.Qx(this.schemaNamespace, containerName, procedureName);

            // Exactly one metadata entry and a parameter list are required. This exception, like
            // the not-found case and any other failure in the block, is caught below and rethrown
            // wrapped in a ProcedureException.
            if (procedureMetadata == null || procedureMetadata.Length != 1 || parameterList == null)
            {
                throw new ProcedureException("Unable to retrieve metadata about the stored procedure " + procedureName + ".");
            }
        }
        catch (Exception e)
        {
            throw new ProcedureException(e);
        } // try-catch
    } // if
} // LoadProcedureMetadata


/// <summary>
/// Copies e(), N() and B() together with the internal column name, internal data type and schema
/// namespace into a new descriptor. "iscollection" is copied only when present, so otherwise the
/// descriptor's default stays. Navigation fields are filled only for navigation columns, or when a
/// navproperty value exists and djv is true.
/// </summary>
protected internal ParameterDescriptor CreateParameterDescriptor(IRequestContext query, EntityLink parameterCandidates)
{
    ParameterDescriptor result = new ParameterDescriptor();

    result.P = parameterCandidates.e();
    result.q = parameterCandidates.sW("other:internalcolumnname");
    result.l = parameterCandidates.N();
    result.M = parameterCandidates.B();

    result.x = parameterCandidates.sW("other:internaldatatype");
    result.N = parameterCandidates.sW("other:schemanamespace");

    if (KeywordValidator.Wv(parameterCandidates.sW("other:iscollection")) == false)
    {
        result.dos = KeywordValidator.sy(parameterCandidates.sW("other:iscollection"), false);
    }

    result.dor = parameterCandidates.jv();
    result.dot = KeywordValidator.sy(parameterCandidates.sW("other:isnavigation"), false);

    if (result.dot || (KeywordValidator.Wv(parameterCandidates.sW("other:navproperty")) == false && djv))
    {
        result.b = parameterCandidates.sW("other:navigationentityset");
        result.don = parameterCandidates.sW("other:naviscollection");
        result.j = parameterCandidates.sW("other:navproperty");
    }

    return result;
} // CreateParameterDescriptor


protected internal virtual bool ShouldSkipProcedure()
{
    bool result = false;

    return result;
}


/// <summary>
/// Chooses "(...)" with ',' separators over "?..." with '&amp;' for both the key section and the
/// argument section.
/// </summary>
protected internal bool UseParentheses = true;

/// <summary>
/// This field and the five below it are set by LoadProcedureMetadata. ExecuteProcedure reloads only
/// when procedureQuery, procedureMetadata and parameterList are all null.
/// </summary>
protected internal IQueryContext procedureQuery = null;

protected internal IEntityQuery entityQuery = null;

protected internal IEntityMetadata[] procedureMetadata = null;

protected internal IProcedureList parameterList = null;

protected internal string procedureName = null;

protected internal string schemaNamespace = null;

protected internal string containerName = null;

/// <summary>
/// When true, grouped parameters go into the URL even for non-"GET" operations, and no body is
/// built.
/// </summary>
protected internal bool IncludeKeys = false;


} // ProcedureRequestHandler
}

namespace App.ConnectionMetadata
{


//' <summary> 
//' The supporting table descriptions to map parameters to a table.
//' </summary>
internal sealed class ProcedureParameterGroup
{


/// <summary>
/// The OData parameter name shared by every parameter in the group. It is also the element name
/// written into the request body.
/// </summary>
public string ParameterName = null;


/// <summary>
/// Taken from the first grouped parameter's "other:associatedtable". When it passes the Wv check,
/// the group is written as an entity of this table.
/// </summary>
public string AssociatedTable = null;


/// <summary>
/// Maps each supplied parameter in the group to its metadata, which supplies its type and heirarchy
/// when the parameter is formatted.
/// </summary>
public LookupTable<IParameterInfo, IMetadataProperty> ParameterMap = new LookupTable<IParameterInfo, IMetadataProperty>();


} // ProcedureParameterGroup
}
