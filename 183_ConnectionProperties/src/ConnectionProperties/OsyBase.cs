/*
 * Provides base classes that turn a parsed SQL statement into a request operation and translate
 * its clauses into filters. QueryOperationBase.InitializeOperation reads the connection, query and
 * property item from the context, resolves the table name and runs the authentication handler. For
 * the four accepted statement kinds it also hands the statement to a FilterTranslator through
 * ConfigureFilter. DeleteOperationBase builds on that setup to run a delete and report rows, and
 * ImmediateOperationBase adds a validation hook. FilterTranslator walks the select list, WHERE
 * tree, grouping and ordering, records accepted conditions in FilterMap and refused ones in
 * Rejections, and leaves Output to a BuildQuery that subclasses supply.
 */
#pragma warning disable 1591

using System;




namespace ConnectionProperties
{
    internal abstract class QueryOperationBase : Oss
    {
        #region Properties
        /// <summary>
        /// These fields are static, so one set of paths is shared by every subclass. The static
        /// constructor gives one error message path and one error code path and leaves the rest
        /// null, and all eight are passed to PropertyNameValidator.U during InitializeOperation.
        /// </summary>
        protected internal static String[]  ErrorMessagePaths;
	protected internal static String[]  ErrorCodePaths;
	protected internal static String[]  SuccessPaths;
	protected internal static String[]  IgnorePaths;
	protected internal static String    ResultRoot;
	protected internal static String[]  ArrayPaths;
	protected internal static String[]  RecordPaths;
	protected internal static String    RootElement;

        #endregion Properties

        #region Declarations
        public ContextHandle OperationContext;
	public SchemaConnection ConnectionHandle;
	public SqlParser Query;
	public IItem Properties;
	public OperationSettings ResultSink;
	public String TableName;
	public String Identifier;
	public String HttpMethod;
	public String RequestPath;
	public FilterTranslator FilterBuilder;
	public AuthenticationBase AuthenticationHandler;
	public RequestOperation ResultMapper;
	public gm Cursor;
        #endregion  Declarations

        public virtual void InitializeOperation(ContextHandle pd)
        {
		OperationContext = pd;
		ConnectionHandle = (SchemaConnection)pd.Co("connection");
		Query = (SqlParser)pd.Co("query");
		Properties = pd.ol();
		
		PropertyNameValidator.fE(pd.of(), Properties, false);

		// Falls back to the 'tablename' property when there is no query or Query.U() is null.
		// Otherwise it uses Query.U().K(), the same value later given to the filter builder as its
		// alias.
		TableName = Query == null || Query.U() == null ? Properties.Sm("tablename") : Query.U().K();
                 // OnPrepare runs after TableName is set but before it is passed on as
                 // 'transform:tableName' and before the authentication handler or filter builder
                 // are set up.
                 OnPrepare();
		// populate the table name for future use
		Properties.IB("transform:tableName", TableName);

		// Type mappings are registered before ResultSink is created, and a ResultSink a subclass
		// assigned earlier is kept.
		ApplyTypeMappings();
		if (ResultSink == null)
		  ResultSink = new OperationSettings();
		
		// The handler writes its settings into the same Properties item the operation uses.
		if (AuthenticationHandler != null)
		        AuthenticationHandler.Initialize(OperationContext, ConnectionHandle, Properties);
		       
		// The statement check is skipped when there is no query, when Query.g() holds or when
		// TypeMapper.P accepts the context.
		if (Query != null && !Query.g() && !TypeMapper.P(OperationContext))
        {
		        // check if the statement type is supported
		        if (IsSingleValueOperator(Query.K())) {

		                // Do endpoint specific initialization
		                ConfigureFilter();
		          }
		          else {
		                  // Any other statement kind throws this error, with the kind rendered by
		                  // TypeMapper.T.
		                  String errorCode = "Generic Core";
                                String errorTemplate = "The SQL statement '{0}' is not supported.";
                                String[] errorArgs = new String[1];
                                errorArgs[0] = TypeMapper.T(Query.K());
                                throw ErrorFactory.CreateErrorWithArgs(errorCode, errorTemplate, errorArgs);
		        }
		}
		
		 Properties.IB("_op", OperationContext.on().Sm("_op"));
		
		// get the result set schema
		PropertyNameValidator.U(Properties, ErrorMessagePaths, ErrorCodePaths, SuccessPaths, IgnorePaths, ResultRoot, ArrayPaths, RecordPaths,  RootElement);
		// The cursor is taken from the connection only after the schema setup, then handed to
		// ResultSink.
		Cursor = ConnectionHandle.ln();
		ResultSink.Up(Cursor);
        }


	public virtual void ConfigureFilter()
        {
		// FieldMap is replaced even when there is no filter builder, so later column lookups use
		// the current table's map.
		FieldMap = TypeMapper.j((ConnectionInfo)ConnectionHandle, TableName);
		if (FilterBuilder != null)
		{
			// The builder receives the source, column map, alias and statement kind before any
			// Dispatch, and Query.U() must be non-null here for the alias call.
			FilterBuilder.SetSource(Query.U());
			// the SQL specifics
		        FilterBuilder.SetColumnMap(FieldMap);
		        FilterBuilder.SetAlias(Query.U().K());
		        FilterBuilder.SetOperator(Query.K());
		}
        }

	/// <summary>
	/// Both builders are created, but only the one chosen by the format is returned: a format KR
	/// matches against 'xml' picks XML, and anything else picks JSON.
	/// </summary>
	public virtual String SerializeFilters(Object headers, String format)
        {
                
                Ca xmlResponseFormatter = new Ca();
                JsonPayloadBuilder jsonResponseFormatter = new JsonPayloadBuilder();

		bool isXml = PropertyNameValidator.KR("xml", format);
		
		// generate the response
		ChildIterator it = ((ContextVariables<String, OiB>)headers).E(); 
                while (it.Xm())
                {
                       String key = (String)it.oz();
			OiB column = (OiB)((ContextVariables<String, OiB>)headers).g(key);	
			
			if (isXml) {
				xmlResponseFormatter.j(column.y(), column.w());	
			}			
			else {
				// For JSON, a column for which aE of its 'other:aggregate' attribute is false gets
				// kind k. Otherwise TypeMapper.RU receives the column's type code and kind B to
				// pick the kind.
				if (!PropertyNameValidator.aE(column.H().hA("other:aggregate"))) {
					jsonResponseFormatter.N(column.y(), column.w(), JsonKindConstants<JsonValueKind>.k);
				}
				else {
					jsonResponseFormatter.N(column.y(), column.w(), TypeMapper.RU(column.H().y(), JsonKindConstants<JsonValueKind>.B));
				}
			}
		}
		
		String result = isXml ? xmlResponseFormatter.ToString() : jsonResponseFormatter.ToString();
		return result;
	}
        
        /// <summary>
        /// Returns true only for _SELECT, _PROCEDURE, _PASSTHRU and _INSERT, the same four kinds
        /// FilterTranslator.Dispatch handles; any other kind makes InitializeOperation throw.
        /// </summary>
        public virtual bool IsSingleValueOperator(SqlNodeKind pq)
        {
		switch (pq)
		{
			case SqlNodeKind._SELECT:
			case SqlNodeKind._PROCEDURE:
			case SqlNodeKind._PASSTHRU:
			case SqlNodeKind._INSERT:
				return true;
			default:
				return false;
		}
	}

	public void ApplyOperation(CallDefinition service, IItem ps, ILinkVisitor from, OperationSettings schema)
	{		
		// The schema is stored under 'OpSettings' before the call, so the invoked operation can
		// read it from the context. With no visitor If runs, otherwise WB runs.
		OperationContext.Il("OpSettings", schema);

		// invoke the operation
		if (from == null) {
			    OperationContext.If(service, ps);
		}
		else {
			OperationContext.WB(service, ps, from);
		}
	}

	public IItem[] GetRequestSettings(CallDefinition service, IItem ps, OperationSettings schema)
        {		
		// This takes the same 'OpSettings' step as ApplyOperation, but returns the array IW gives
		// back.
		OperationContext.Il("OpSettings", schema);

		// invoke the operation
		IItem[] pa = OperationContext.IW(service, ps);
		return pa;
	}

	protected internal virtual void ApplyTypeMappings()
        {
		if (ResultMapper != null)
	        {
                        // Nothing is registered when ResultMapper is null.
                        ResultMapper.RegisterParameter(typeof(OQE), OperationBase.PL.Id);
                         ResultMapper.RegisterParameter(typeof(OQf), OperationBase.PL.Id);
		}
		
        }
	public virtual void OnPrepare()
        {
	}

        /// <summary>
        /// Starts empty and is replaced by ConfigureFilter with the table's column map.
        /// </summary>
        public DataSource FieldMap =  new DataSource();
	public String TableAlias = "";
	/// <summary>
	/// RunDeleteWork counts the items added here to report affected rows when no data source was
	/// used.
	/// </summary>
	protected internal ItemList2<IItem> PendingConfigs = new ItemList2<IItem>();
		
	protected QueryOperationBase() {
	}

	static QueryOperationBase()
	{
		String[] unRecoverableIssues = new String[1];
		unRecoverableIssues[0] = "/json/error/message";
		ErrorMessagePaths = unRecoverableIssues;

		String[] warnings = new String[1];
		warnings[0] = "/json/error/code";
		ErrorCodePaths = warnings;

		SuccessPaths = null;

		IgnorePaths = null;

		ResultRoot = null;

		ArrayPaths = null;

		RecordPaths = null;

		RootElement = null;
	}
    }

    /// <summary>
    /// A concrete subclass with no members of its own, used as the common base of the delete and
    /// immediate operations.
    /// </summary>
    internal class CoreQueryOperation : QueryOperationBase
    {
        public CoreQueryOperation()
        {
	    
        }
    }

        
    internal abstract class DeleteOperationBase :CoreQueryOperation, IUpdateTarget, ILinkVisitor, CallDefinition
    {

        #region Declarations
        protected internal ConnectionHandle DataSource;
	protected internal String DeleteKey;
         #endregion Declarations
    	    	
        public abstract void RunDelete();

        /// <summary>
        /// InitializeDelete must run first, because RunDeleteWork needs Query, ConnectionHandle and
        /// the request fields it sets.
        /// </summary>
        public virtual void ExecuteDelete(ContextHandle pd)
        {
		InitializeDelete(pd);
		RunDeleteWork();
	}

        public virtual void InitializeDelete(ContextHandle pd)
        {
		InitializeOperation(pd);
		// These are set after InitializeOperation, so OnPrepare and ConfigureFilter still see the
		// earlier HttpMethod and RequestPath.
		HttpMethod = "delete";

		// the base URL to delete a record
		RequestPath = "/";
	}

        public virtual void RunDeleteWork()
        {
            // A non-null target means the statement's source is a CreateRowMarker. In that case
            // the key is read and the connection's data source is asked directly; otherwise the
            // subclass's RunDelete does the work.
            ParameterSetSource _fromClause = ResolveDeleteTarget(Query);

            if (_fromClause != null)
            {
                DeleteKey = Query.O().F().K();

                // execute the request
                DataSource = ConnectionHandle.lV();
                BatchRequest response;
                try
                {
                   // global:: selects the TableName type in this namespace rather than the
                   // TableName field. When aE(DeleteKey) holds, no request is made and
                   // ProcessResult gets null.
                   response = PropertyNameValidator.aE(DeleteKey) ? null : DataSource.F(global::ConnectionProperties.TableName.E(DeleteKey).U());
                }
                catch (Exception ce)
                {
                   // Any exception from the request is rethrown as OperationFailure, with text
                   // from ErrorFormatter.w.
                   throw new OperationFailure(ErrorFormatter.w(ce));
                }

                 // ProcessResult throws in this class, so a subclass that reaches this branch must
                 // override it.
                 ProcessResult(response);
            }
            else
            {
                RunDelete();
            }
    		
            if (ResultMapper != null)
            {
    		        // Identifier, path and method go into ResultSink before ApplyOperation. This
    		        // object is passed as the visitor, so the WB call path is taken.
    		        ResultSink.il(Identifier);
    		        ResultSink.AddRepeatElement(RequestPath);
    		
    		        // the HTTP method type
    		        ResultSink.SetRequestType(HttpMethod);
    		
    		        ApplyOperation(ResultMapper, Properties, this, ResultSink);
    		 }
    		
    		        // parse the result set
                    if (DataSource != null)
                    {
                          // DataSource is non-null only if the key branch above ran or a subclass
                          // set it; then rows are filled from it through TypeMapper.E with
                          // Parameters.
                          TypeMapper.E(Parameters, DataSource, Rows);
                    }
                    else
                    {
                        // Without a data source, a positive PendingConfigs.Ap() is written as the
                        // affected-row count along with the records. Otherwise a batch reports one
                        // row and a non-batch writes nothing.
                        if (PendingConfigs.Ap() > 0)
                        {
                            AffectedRowsOperation.WriteAffectedRows(OperationContext, PendingConfigs.Ap());
                            AffectedRowsOperation.WriteRecords(OperationContext, PendingConfigs);
                        }
                        else if (IsBatch)
                         {
                            AffectedRowsOperation.WriteAffectedRows(OperationContext, 1);
                         }
                    }
	
        }

        public virtual ParameterSetSource ResolveDeleteTarget(SqlParser _oQueryWalker)
        {
            ParameterSetSource result;
            ParameterSetSource _fromClause = _oQueryWalker.U();

            // Example: a statement whose U() is a CreateRowMarker yields Query.O().F(), and any
            // other source yields null.
            result = _fromClause is CreateRowMarker ? _oQueryWalker.O().F() : null;

            return result;
        }

        public virtual void ProcessResult(BatchRequest response)
        {
            // Throws QueueException, so a subclass that takes the key branch of RunDeleteWork must
            // supply its own version.
            throw new QueueException("Generic Delete", "You must override this method.");
        }

        public virtual void DeleteItem(IItem ps)
        {
            throw new QueueException("Generic Delete", "You must override this method.");
	}

        public virtual void DeleteWithProperties(IItem ps)
        {
		// Routes to DeleteItem only when a data source was obtained, and otherwise to
		// DeleteFallback, which calls OperationContext.op().
		if (DataSource != null)
                {
                    DeleteItem(ps);
		}
		else {
			DeleteFallback(ps);
		}
	}

        public virtual void DeleteFallback(IItem ps)
	{			
            OperationContext.op();
	}

        public String GetLabel()
        {
            // Delete operations return a null label, and immediate ones return an empty string.
            String result = null;
            return result;
        }

        protected internal ResultList<IItem> Rows =  new ResultList<IItem>();
	protected internal ColumnInfo[] Parameters = null;
	protected internal bool IsBatch = false;

	protected DeleteOperationBase() {

	}
    }

    internal abstract class ImmediateOperationBase: CoreQueryOperation, CallDefinition
    {
        public virtual void ExecuteSimple(ContextHandle pd)
        {
		// Validation runs after the full operation setup; then TypeMapper.O gets the context, an
		// empty variable map and a new object.
		InitializeOperation(pd);
		ValidateInput();
		TypeMapper.O(pd, new ContextVariables<String, ItemCollectionBase>(), new Object());
	}

        /// <summary>
        /// Overridden with an empty body, so immediate operations add no preparation step.
        /// </summary>
        public override void OnPrepare()
        {
		
	}

	public virtual void ValidateInput()
        {
	}

        public String GetLabel()
        {
            String result = "";
            return result;
        }

	protected ImmediateOperationBase()
        {
	}
    }

    /// <summary>
    /// Holds the statement parts set through its setters and collects results. FilterMap holds
    /// registered conditions keyed by lower-case column name, Rejections holds conditions it could
    /// not take, and filteredNames stops a second condition on the same column within one WHERE
    /// walk.
    /// </summary>
    internal class FilterTranslator
    {

        #region Declarations
        protected internal DataSource ColumnMap;
	protected internal ParameterSetSource Source;
	protected internal SqlNodeKind Operator;
	protected internal TableInfo Formatter;
	protected internal String TableAliasName;
	protected internal String Output;
	protected internal String Template;
	protected internal int RowLimit;
	protected internal ContextVariables<String, OiB> FilterMap = new ContextVariables<String, OiB>();
	protected internal bool HasAggregate = false;
	/// <summary>
	/// Private and set only by its initializer, so in this class CollectFilterFields adds headers
	/// only for columns with a non-null expression value.
	/// </summary>
	private bool o_nullWhenAbsentForAll = false;
	protected internal ItemList2<FilterIssue> Rejections = new ItemList2<FilterIssue>();
	private readonly System.Collections.Generic.HashSet<String> filteredNames = new System.Collections.Generic.HashSet<String>();
        #endregion  Declarations

    	

        public FilterTranslator()
        {
		
	}

	/// <summary>
	/// Each statement kind runs a different pass: _SELECT the full source walk, _PROCEDURE the
	/// column list only, _PASSTHRU the WHERE clause then the column list, and _INSERT the WHERE
	/// clause only. Other kinds leave Output unchanged.
	/// </summary>
	public virtual void Dispatch()
        {
		if (Operator == SqlNodeKind._SELECT)
                {
			ProcessSource(Source);
		}
		else if (Operator == SqlNodeKind._PROCEDURE)
                {
			ProcessSort();
		}
		else if (Operator == SqlNodeKind._PASSTHRU)
                {
			ProcessSelectFields();
		}
		else if (Operator == SqlNodeKind._INSERT)
                {
			ProcessFilterTree();
		}
	}

        /// <summary>
        /// insert command
        /// </summary>
	public virtual void ProcessFilterTree()
        {
		
                ItemList2<OiB> m_headerskey;
		
                // The key list is dropped after the walk, and accepted conditions land in
                // FilterMap. filteredNames is cleared for each walk, but FilterMap is never
                // cleared in this class, so a reused translator keeps earlier entries.
                if (Source.uI() != null)
                {
		    	m_headerskey =  new ItemList2<OiB>();
		    	filteredNames.Clear();
		    	ProcessFilterExpression(Source.uI(),  m_headerskey, false);
		}

		// BuildQuery throws in this class, so every pass needs a subclass override.
		Output = this.BuildQuery();
	}

	public virtual void ProcessSelectFields()
        {			

                ItemList2<OiB> m_headerskey;
		
		if (Source.uI() != null)
                {
			m_headerskey =  new ItemList2<OiB>();
			filteredNames.Clear();
			ProcessFilterExpression(Source.uI(), m_headerskey, false);
		}

		// Columns are collected after the WHERE walk and go into the same FilterMap.
		CollectFilters();
		Output = this.BuildQuery();
	}

	public virtual void ProcessSort()
        {
		CollectFilters();
		Output = this.BuildQuery();
	}

	public virtual void CollectFilters()
        {
		CollectFilterFields(FilterMap);
    	}

        /// <summary>
        /// Parse the DML statement
        /// </summary>
	public virtual void CollectFilterFields(ContextVariables<String, OiB> headers)
        {		

		// get the SELECT columns list
		ColumnEnumerator2<ColumnDefinition2> columns = Source.ut().c();

                try
                {
		    while (columns.MoveNext()) 
                    {
                          ColumnDefinition2 current = columns.get_Current();
			 ExpressionBuilder expression = new ExpressionBuilder();

			// return if the all
			if (current.uk() == null) {
				// A column with no expression is skipped; the columns after it are still collected.
				continue;
			}
		
			// ignore function expressions
			TypeMapper.P((ColumnDefinition)current.uk(), expression);
		
			// add the header
			if (expression.V != null || o_nullWhenAbsentForAll) {
				OiB header = new OiB();
				// The column is looked up in ColumnMap by current.P(). Header keys are
				// lower-cased, so names that differ only in case share a key.
				ColumnInfo column = ColumnMap.i(current.P());
	
				// set the attribute values
				header.K(column.s());
				header.E(column);
				header.L(expression.V);
				
				// Date formatting runs before the header is stored, so stored values are already
				// formatted.
				FormatDateValue(header);
			
				// add the header for future use
				headers.w(header.c().ToLower(), header);
			}

		    }
                }
                finally
                {
                    if (columns != null) columns.Dispose();
                }
        }

        /// <summary>
        /// format the column value based on the data type
        /// </summary>
        /// <param name="header"></param>
	public virtual void FormatDateValue(OiB header)
        {
		String value = header.w();

		// format the date times
		int type = header.H().y();

		// This applies only for type codes 5 and 6 and a value whose aE check fails. Such a value
		// is parsed and rewritten with the pattern yyyy-MM-dd'T'HH:mm:ssZ, and any other value is
		// written back unchanged.
		if (!PropertyNameValidator.aE(value) && (type == 5 || type == 6))
                {
			value = DateTimeValue.O(value, false, true).fq("yyyy-MM-dd'T'HH:mm:ssZ");
		}

		header.L(value);
	}

	public virtual void ProcessSource(ParameterSetSource fromClause)
        {

		// The select list is walked first. IsSelectable, IsGroupable, IsProjectable and
		// IsOrderable return true here and their results are ignored, so they serve only as
		// override points.
		ProcessProjection(fromClause.ut());

		// parse criteria
		ItemList2<OiB> m_headerskey;
		
		if (fromClause.uI() != null)
                {
			m_headerskey =  new ItemList2<OiB>();
			filteredNames.Clear();
			ProcessFilterExpression(fromClause.uI(), m_headerskey, false);
		}
		
		// parse group criteria
		if (((ElementNode)fromClause).M() != null)
                {
			this.IsGroupable(((ElementNode)fromClause).M());
		}
			
		// parse sort criteria
		if (((ElementNode)fromClause).s() != null)
                {
			this.IsProjectable(((ElementNode)fromClause).s());
		}
		
		// parse grouping and then sort
		if (((ElementNode)fromClause).uV() != null)
                {
			
			// Each ordering item is checked in turn, and the enumerator is disposed even when a
			// check throws.
			ColumnEnumerator2<OrderByItem> orderItems = ((ElementNode)fromClause).uV().c();

                        try
                        {
			    while (orderItems.MoveNext())
                            {
                                  OrderByItem current = orderItems.get_Current();
			
				 IsOrderable(current);
		        }
			
                        }
                        finally
                        {
                             if (orderItems != null) orderItems.Dispose();
                        }
		}

		Output = this.BuildQuery();
	}
        public virtual String BuildQuery()
        {
            throw new QueueException("Generic Core", "You must override this method.");
        }

	public virtual void ProcessProjection(ColumnCollection<ColumnDefinition2> selectColumns)
	{
		// add the select columns
		ColumnEnumerator2<ColumnDefinition2> selected = selectColumns.c(); 
                try
                {
                    while (selected.MoveNext())
                    {
                            ColumnDefinition2 current = selected.get_Current();

		         // parse columns list
		         IsSelectable(current);
		     }
		}
                finally
                {
		    if (selected != null) selected.Dispose();
		}
	}

	public virtual bool IsSelectable(ColumnDefinition2 column)
        {
		bool result = true;
		return result;
	}

	public virtual bool ProcessFilterExpression(FilterNode filterCriteria, ItemList2<OiB> filterKeys, bool supressFilterErrors)
        {
		bool result = false;
		// pattern match logical operations
		if (filterCriteria is CompositeFilter)
                {
			CompositeFilter composite = (CompositeFilter)filterCriteria;
			ItemList2<OiB> leftKeys = new ItemList2<OiB>();
			bool leftResult = false;
			bool rightResult = false;
			// Only AND is accepted. Both sides are walked, left first with its own key list, so on
			// a repeated column the left condition is registered. Example: a = 1 AND a = 2
			// registers a = 1, rejects a = 2 and makes the result false.
			if (composite.K() == LogicalOperator._AND)
			{
				leftResult = ProcessFilterExpression(composite.L(), leftKeys, supressFilterErrors);
				rightResult = ProcessFilterExpression(composite.v(), filterKeys, supressFilterErrors);
			}
			else
			{
				// Any other logical operator rejects the whole composite without visiting its
				// children, so the result stays false.
				RejectExpression(composite);
			}
			result = rightResult && leftResult;
			
		}
		//pattern match NOT operation
		else if (filterCriteria is fpa)
                {
			// A NOT operand is processed as negated, so its conditions are not registered as filters.
			result = ProcessFilterExpression(((fpa)filterCriteria).N(), filterKeys, true);
		}
		//pattern match comparison expression
		else
                {
			// Anything that is neither composite nor fpa must be a ColumnFilter, or the cast
			// throws InvalidCastException.
			ColumnFilter fpOperator = (ColumnFilter)filterCriteria;
			if (fpOperator.g() is AggregateNode)
			{
				// Function conditions are matched by upper-cased name, so CONTAINS is handled and
				// every other function is rejected.
				String functionName = fpOperator.R().ToUpper();
				if (functionName.Equals("CONTAINS"))
                                {
					result = ProcessContainsFilter(fpOperator);
				}
				else
                                {
					result = RejectContainsFilter(fpOperator);
				}
			}
			else
			{
				ComparisonOperator m_qto = fpOperator.D();
				ExpressionBuilder columnName = new ExpressionBuilder();
				ExpressionBuilder value = new ExpressionBuilder();
				//pattern match simple comparison expression
				if (m_qto == ComparisonOperator._IN)
                                {
					// In this class TryParseFilter returns false and records no rejection, so IN
					// conditions are dropped unless it is overridden.
					result = TryParseFilter(fpOperator,  columnName, value, ColumnMap, m_qto, "other:internalname", fpOperator.w());
				}
				else if (TypeMapper.t(fpOperator, columnName, value, ColumnMap, m_qto, "other:internalname"))
				{
					// The negation flag travels as the sign argument. Example: NOT (a = 1) reaches
					// here with true, RegisterFilter refuses it, TryAddFilter records a rejection
					// and false is returned.
					result = TryAddFilter(m_qto, columnName, value, supressFilterErrors, filterCriteria);
				}
				else
				{
					// TypeMapper.t could not resolve the column and value, so the condition is
					// rejected.
					Rejections.Add( new FilterIssue(filterCriteria, IssueKind._ERROR));
					result = false;
				}
			}
		}
		

		return result;
	}

	public virtual void RejectExpression(CompositeFilter filterCriteria)
        {
		Rejections.Add( new FilterIssue(filterCriteria, IssueKind._ERROR));
	}

	public virtual bool TryParseFilter(ColumnFilter filter, ExpressionBuilder columnName, ExpressionBuilder value, DataSource columnMap, ComparisonOperator qt, String schemaPath, String rawValue)
	{
		bool result = false;
		return result;
	}

	/// <summary>
	/// A filter is registered only when it is not negated and its column is marked filterable and
	/// supports the operator; a later filter on the same column, in lower case, is not registered.
	/// </summary>
	public virtual bool RegisterFilter(ComparisonOperator m_qto, ExpressionBuilder columnName, ExpressionBuilder value, bool sign)
        {
		
		// The checks short-circuit in order, so filteredNames.Add runs only when the others pass,
		// and a refused condition does not reserve its column name.
		bool result = true;

		// check if the operator is supported
		if (sign || !PropertyNameValidator.Kp(columnName.K.hA("other:filterable"), false) || !TypeMapper.RF(columnName.K.hA("other:supportedoperators"), m_qto) || !filteredNames.Add(columnName.K.s().ToLower()))
                {
			result = false;
		}
		// add to the list of filters
		else
                {
			FilterMap.w(columnName.K.s().ToLower(), new OiB(columnName.V, value.V, m_qto,  columnName.K));
		}
		
		return result;
	}

	public virtual bool TryAddFilter(ComparisonOperator m_qto, ExpressionBuilder columnName, ExpressionBuilder value, bool sign, FilterNode filterCriteria)
        {
		//add to the list of filters
		bool result = RegisterFilter(m_qto, columnName, value, sign);
		
		// otherwise
		bool supressFilterErrors = result;
		// The local holds the registration result, so every refused condition, whatever the
		// reason, adds exactly one rejection.
		if (!supressFilterErrors)
                {
			// error message
			Rejections.Add( new FilterIssue(filterCriteria, IssueKind._ERROR));
	    	}
	
		return result;
	}

	public virtual bool RejectContainsFilter(ColumnFilter filterCriteria)
        {
		// not supported
		Rejections.Add( new FilterIssue(filterCriteria, IssueKind._ERROR));
		bool result = false;
		return result;
	}

        public virtual bool ProcessContainsFilter(ColumnFilter filterCriteria)
        {
                ExpressionBuilder columnName = new ExpressionBuilder();
		ExpressionBuilder value = new ExpressionBuilder();
		
		ColumnCollection<FilterNode> outParameters = ((AggregateNode)filterCriteria.g()).U();
		// The first function argument is resolved against ColumnMap through 'other:filtername',
		// and the second supplies the value.
		TypeMapper.x((EntityReference)outParameters.x(0), columnName, ColumnMap, "other:filtername");
		TypeMapper.P((ColumnDefinition)outParameters.x(1), value);

		// The comparison's x().M() string is read through Kp with true as the default. When that
		// yields false, the condition is treated as negated and refused.
		bool supressFilterErrors = PropertyNameValidator.Kp((String)((ColumnDefinition)filterCriteria.x()).M(), true);
		bool result = TryAddFilter(ComparisonOperator._CONTAINS, columnName, value, !supressFilterErrors, filterCriteria);
		return result;
	}

	public virtual bool IsOrderable(OrderByItem select)
        {
		bool result = true;	
		return result;
	}

	public virtual bool IsGroupable(FilterNode sortSpecification)
        {
		bool result = true;
		return result;
	}

	public virtual bool IsProjectable(FilterNode criteria)
        {
		bool result = true;
		return result;
	}

	public void SetSource(ParameterSetSource sc)
        {
		this.Source = sc;
	}

	public void SetColumnMap(DataSource columns)
        {
		ColumnMap = columns;
	}

	public virtual void SetFormatter(TableInfo tableInfo)
        {
		this.Formatter = tableInfo;
	}

	public void SetAlias(String alias)
        {
		this.TableAliasName = alias;
	}

	public void SetOperator(SqlNodeKind op)
        {
		this.Operator = op;
	}

	public virtual void SetTemplate(String template)
        {
		this.Template = template;
    	}

	public virtual void SetRowLimit(int searchColumnIndex)
        {
		this.RowLimit = searchColumnIndex;
	}

	public ContextVariables<String, OiB> GetFilterMap()
        {
		ContextVariables<String, OiB> result = FilterMap;	
		return result;
	}

	public ItemList2<FilterIssue> GetRejections()
        {
		ItemList2<FilterIssue> result = Rejections;
		return result;
	}

        /// <summary>
        /// create a URL query string with the parameters
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public virtual String BuildWhereClause(ItemList2<OiB> keys)
        {
                // No keys means no '?'. Example with keys a and b: '?', then 'a=' plus an(value of
                // a) plus '&', then 'b=' plus an(value of b), with no trailing '&'.
                SqlTextBuilder _url = new SqlTextBuilder();
		int size = keys.Ap();

		if (size > 0)
                {
			_url.SS("?");
		}

		int i = 0;
       		while (i < size)
                {
			String key = keys.Ik(i).c() + "=" +PropertyNameValidator.an(keys.Ik(i).w());
			_url.SS(i == size - 1 ? key : key + "&");
            	        i++;   
        	}
		String result = _url.ToString();
		return result;
    	}
	
    }

}

#pragma warning restore 1591
