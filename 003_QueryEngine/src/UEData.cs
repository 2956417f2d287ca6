/*
 * Holds the keyed metadata collections, the stored-procedure commands and a sync-script pipeline
 * used by the query engine. ItemCollection, ColumnCollection and RowCollection extend
 * NamedCollection; each keys its items by one string field and orders them either by catalog,
 * schema and table or by a single field. StoredProcedureCommand loads a procedure's column
 * metadata once and uses it in Prepare to rename numeric parameters before binding, and
 * ParameterBindingCommand first rebuilds the parameter list from the call's arguments.
 * SyncScriptParser receives markup callbacks and turns sync, before and after elements into
 * SyncBlock rows; each SyncStatement renders parameterized INSERT, UPSERT, UPDATE or DELETE text.
 * SqlBatch groups consecutive rows of one kind and table into batches that are staged through a
 * #Temp table, and RowCursor is a reader that reports no rows and keeps only a column count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
   /**
 *  Collection of table references.
 */

   internal class ItemCollection : NamedCollection<TableReference>
   {

      public ItemCollection( TableReference[] items )
         : base( items )
      {
      }

      public TableReference GetItem2( int index )
      {
         TableReference item = this.GetItem( index );
         return item;
      }

      /// <summary>
      /// GetDisplayName, GetDataType and GetDefaultValue return the catalog, schema and table of
      /// the item at index, in that order; the index is passed straight to the base GetItem.
      /// </summary>
      public string GetDisplayName( int index )
      {
         string catalog = this.GetItem( index ).GetCatalog();
         return catalog;
      }

      public string GetDataType( int index )
      {
         string schema = this.GetItem( index ).GetSchema();
         return schema;
      }

      public string GetDefaultValue( int index )
      {
         string table = this.GetItem( index ).GetTable();
         return table;
      }

      /**
     * Returns the value of the specified column for the element at the given index.
     */
      public override string GetColumnNameByIndex( int index, string column )
      {
         // GetAttribute is called on the indexed item, so any range check on index comes from the
         // base GetItem.
         string value = this.GetItem( index ).GetAttribute( column );
         return value;
      }

      /**
    * Returns the value of the specified column for the element with the given name.
    */
      public override string GetColumnNameByName( string name, string column )
      {
         // The item is found through the base key lookup, which this class feeds with table names
         // from GetItemName, so only the table part of a reference is matched.
         string value = GetItemByKey( name ).GetAttribute( column );
         return value;
      }

      public override string[] GetColumnNamesByIndex( int index, string column )
      {
         string[] values = this.GetItem( index ).GetAttributeValues();
         return values;
      }

      public override string[] GetColumnNamesByName( string name )
      {
         string[] values = GetItemByKey( name ).GetAttributeValues();
         return values;
      }

      /**
    * Sorts the collection. This is done by comparing catalogs. If they are
    * the same, schemas, and then by name.
    * @return -1 if a should come before b, 1 if a should come after b,
    * 0 if they are the same.
    */
      public override int CompareItems( TableReference left, TableReference right )
      {
         int compared, result;
         // If either side is null the pair is reported equal (0), so nulls are neither pushed to
         // the front nor the back and keep no defined order.
         bool missing = left == null || right == null;
         if ( ! missing )
         {
            // Ordering is lexicographic by catalog, then schema, then table: for (c1, s1, b)
            // against (c1, s2, a) the catalogs tie, the schemas decide, and the table names are
            // never compared.
            compared = this.CompareKeys( left.GetCatalog(), right.GetCatalog() );
            if ( compared != 0 )
            {
               result = compared;
            }
            else
            {
               compared = this.CompareKeys( left.GetSchema(), right.GetSchema() );
               if ( compared != 0 )
               {
                  result = compared;
               }
               else
               {
                  result = this.CompareKeys( left.GetTable(), right.GetTable() );
               }
            }
         }
         else
         {
            result = 0;
         }
         return result;
      }

      protected internal override string GetItemName( TableReference item )
      {
         // The key is the bare table name, so references that differ only in catalog or schema
         // share the same key.
         string name = item.GetTable();
         return name;
      }

   }

   /**
 *  Collection of StoredProcedure objects.
 */

   internal class ColumnCollection : NamedCollection<ColumnSpec>
   {
      /// <summary>
      /// Starts with an empty array, so a collection built this way has no items until the base
      /// class adds some.
      /// </summary>
      public ColumnCollection()
         : base( new ColumnSpec[0] )
      {
      }

      public ColumnCollection( ColumnSpec[] items )
         : base( items )
      {
      }

      public ColumnSpec GetEntry( int index )
      {
         ColumnSpec entry = this.GetItem( index );
         return entry;
      }

      public string GetSchema( int index )
      {
         // GetSchema, GetTable, GetPath and GetOwner return the item's label, kind, detail and
         // unit respectively; the method names do not match the fields they read.
         string value = this.GetItem( index ).GetLabel();
         return value;
      }

      public string GetTable( int index )
      {
         string value = this.GetItem( index ).GetKind();
         return value;
      }

      public string GetPath( int index )
      {
         string value = this.GetItem( index ).GetDetail();
         return value;
      }

      public string GetOwner( int index )
      {
         string value = this.GetItem( index ).GetUnit();
         return value;
      }

      public string GetName( int index )
      {
         // Returns the note, which is also the key (GetItemName) and the sort field;
         // StoredProcedureCommand.Prepare uses this value as the new parameter name.
         string value = this.GetItem( index ).GetNote();
         return value;
      }

      public int GetLength( int index )
      {
         // GetLength, GetPosition, GetFlags and GetCount return the item's scale, offset,
         // precision and ordinal respectively.
         int value = this.GetItem( index ).GetScale();
         return value;
      }

      public string GetTitle( int index )
      {
         string value = this.GetItem( index ).GetDefault();
         return value;
      }

      public int GetPosition( int index )
      {
         int value = this.GetItem( index ).GetOffset();
         return value;
      }

      public int GetFlags( int index )
      {
         int value = this.GetItem( index ).GetPrecision();
         return value;
      }

      public int GetCount( int index )
      {
         int value = this.GetItem( index ).GetOrdinal();
         return value;
      }

      /**
     * Returns the value of the specified column for the element at the given index.
     */
      public override string GetColumnNameByIndex( int index, string column )
      {
         // Unlike ItemCollection, this looks the column up with FindAttribute rather than
         // GetAttribute.
         string value = this.GetItem( index ).FindAttribute( column );
         return value;
      }

      /**
    * Returns the value of the specified column for the element with the given name.
    */
      public override string GetColumnNameByName( string name, string column )
      {
         string value = GetItemByKey( name ).FindAttribute( column );
         return value;
      }

      public override string[] GetColumnNamesByIndex( int index, string column )
      {
         string[] values = this.GetItem( index ).GetAttributeValues();
         return values;
      }

      public override string[] GetColumnNamesByName( string name )
      {
         string[] values = GetItemByKey( name ).GetAttributeValues();
         return values;
      }

      /**
    * Sorts the collection. This is done by comparing names.
    * @return -1 if a should come before b, 1 if a should come after b,
    * 0 if they are the same.
    */
      public override int CompareItems( ColumnSpec left, ColumnSpec right )
      {
         int result;
         bool missing = left == null || right == null;
         if ( ! missing )
         {
            // Uses string.CompareTo on the notes, which is culture-sensitive, whereas the other
            // collections go through the base CompareKeys.
            result = left.GetNote().CompareTo( right.GetNote() );
         }
         else
         {
            result = 0;
         }
         return result;
      }

      protected internal override string GetItemName( ColumnSpec item )
      {
         // The note serves as the lookup key, so two column specs with the same note share a key.
         string name = item.GetNote();
         return name;
      }

   }

   /**
 * Command that executes a stored procedure.
 */
   internal class StoredProcedureCommand : QueryStatement
   {
      /// <summary>
      /// Cached procedure columns; null means not loaded yet, and PreEvaluate fills it at most once
      /// per command instance.
      /// </summary>
      protected internal ColumnCollection StoredProcedure;

      public StoredProcedureCommand()
      {
      }

      /**
     * Loads the columns of the stored procedure once and caches them.
     */
      public ColumnCollection PreEvaluate()
      {
         TableReference2 table;
         string catalog, schema, name;
         // The lookup runs only while the cache is null. A failed lookup leaves it null, so the
         // next call tries again instead of caching a failure.
         if ( StoredProcedure == null )
         {
            // OpenConnection does not open anything here; it only yields the table reference that
            // names the procedure, and subclasses override it to take the name from elsewhere.
            table = OpenConnection();
            try
            {
               catalog = table.GetCatalog();
               schema = table.GetSchema();
               name = table.GetTableName();
               // Fetches the column list for the catalog, schema and name from the context's
               // metadata; these columns are what numeric parameter names are mapped against in
               // Prepare.
               StoredProcedure = context.GetProcedureColumns( catalog, schema, name );
            }
            catch ( System.Exception ex )
            {
               // Any failure during the lookup is rethrown as a MetadataException carrying the
               // mapped message, so callers see one exception type.
               throw new MetadataException( "StoredProcedureStatement", ExceptionMapper.GetMessage( ex ) );
            }
         }
         ColumnCollection result = StoredProcedure;
         return result;
      }

      /**
     * Performs the execution.
     * @return Data with the result set.
     */
      protected internal override IRowSet Execute()
      {
         // Execute wraps the query and the command timeout in an ExpressionContext and hands it to
         // the execution context's writer together with the bound parameters and flags; the
         // returned row set comes directly from that writer.
         IExecutionContext executionContext = context.GetExecutionContext();
         ExpressionContext expressionContext = new ExpressionContext( query, GetTimeout() );
         int queryFlags = GetFlags();
         IRowSet rows = executionContext.CreateWriter( expressionContext, parameters, queryFlags );
         return rows;
      }

      protected internal override void ValidateParameters()
      {
         // Execution is allowed unless the "readonly" setting is true (default false); even then,
         // a context that reports itself updatable still passes.
         bool allowed = ! context.GetBoolean( "readonly", false ) || context.IsUpdatable();
         if ( ! allowed )
            throw ErrorFactory.Create( "ExecuteException", "The read-only data source supports only SELECT queries.", new object[0] );
      }

      protected internal override void Prepare()
      {
         // Columns are loaded lazily, only when the first positional parameter appears, so
         // commands with purely named parameters never query metadata.
         ColumnCollection columns = null;
         QueryParameter parameter;
         string name;
         int position;
         char first;
         if ( parameters != null )
         {
            Cursor<QueryParameter> cursor = parameters.GetCursor();
            try
            {
               while ( cursor.MoveNext() )
               {
                  parameter = cursor.Current;
                  name = parameter.GetName();
                  // Parameters with a null or empty name are skipped and keep their name.
                  if ( name != null && name.Length > 0 )
                  {
                     // A leading "@" is dropped before the positional test, so "@2" and "2" are
                     // treated alike.
                     if ( name.StartsWith( "@" ) )
                     {
                        name = StringUtil2.Substring( name, 1 );
                     }
                     position = -1;
                     bool notPositional;
                     // A name counts as positional only if its first character lies between '1'
                     // and '9'; "0", "07" and "x1" stay as they are because '0' and letters fail
                     // this test.
                     if ( name.Length > 0 && ( first = name[0] ) >= '1' )
                     {
                        notPositional = first > '9';
                     }
                     else
                     {
                        notPositional = true;
                     }
                     if ( ! notPositional )
                     {
                        // Anything that fails in here, such as int.Parse on "1a" or a metadata
                        // error from PreEvaluate, is swallowed and the parameter keeps its
                        // original name.
                        try
                        {
                           position = int.Parse( name );
                           if ( columns == null )
                           {
                              columns = PreEvaluate();
                           }
                           // Positions are 1-based: for "@2" the parameter is renamed to the note
                           // of column index 1. A position past the column count, such as 9 with 3
                           // columns, leaves the name unchanged.
                           if ( position - 1 < columns.CountItems() )
                           {
                              parameter.SetName( columns.GetName( position - 1 ) );
                           }
                        }
                        catch ( System.Exception )
                        {
                        }
                     }
                  }
               }
            }
            finally
            {
               // The cursor is disposed even when the loop exits through an exception.
               if ( cursor != null )
               {
                  ( ( System.IDisposable )cursor ).Dispose();
               }
            }
         }
         // Binding runs even when parameters is null; the mode string is read from the connector
         // configuration for SettingKey.ParameterMode on every call.
         IntParser.BindParameters( query, parameters, ConnectorRegistry.ConfigurationLookup.GetString( SettingKey.ParameterMode, new string[0] ) );
      }

      protected internal virtual TableReference2 OpenConnection()
      {
         TableReference2 table;
         // With a FROM source the table comes from the query's FROM clause; otherwise the query's
         // own name is wrapped as a table reference.
         if ( query.GetSource() != null )
         {
            table = query.GetFrom().GetTable();
         }
         else
         {
            table = new TableReference2( query.GetName() );
         }
         return table;
      }

   }

   /*
 * Executes the underlying stored procedure, binding each argument by name.
 */
   internal sealed class ParameterBindingCommand : StoredProcedureCommand
   {
      public ParameterBindingCommand()
      {
      }

      /// <summary>
      /// The procedure name is taken from the query's call clause instead of its FROM clause or
      /// name, which also changes what PreEvaluate looks up.
      /// </summary>
      protected internal override TableReference2 OpenConnection()
      {
         TableReference2 table = query.GetCall().GetTable();
         return table;
      }

      protected internal override void Prepare()
      {
         // RecordParameters runs before the existing parameters list is replaced at the end of
         // this method.
         RecordParameters();
         ResultList<QueryParameter> bound = new ResultList<QueryParameter>();
         NamedExpression argument;
         string name;
         object value;
         string sourceName;
         QueryParameter source;
         DataValue evaluated;
         QueryParameter parameter;
         // Each call argument yields exactly one new parameter, in argument order; the old list is
         // consulted only for aliased arguments.
         ListEnumerator<NamedExpression> arguments = query.GetCall().GetArguments().GetCursor();
         try
         {
            while ( arguments.MoveNext() )
            {
               argument = arguments.Current;
               name = argument.Name();
               // The "@" prefix is removed so the new parameter name matches the form that
               // base.Prepare expects.
               if ( name.StartsWith( "@" ) )
                  name = StringUtil2.Substring( name, 1 );
               // An aliased argument copies its value from an existing parameter named by the
               // argument's source name; the argument itself is cast to CommandType to read that
               // name.
               if ( argument.IsAliased() )
               {
                  sourceName = ( ( CommandType )argument ).GetSourceName();
                  source = IntParser.FindParameter( parameters, sourceName );
                  // A missing source parameter stops Prepare with a CommandException that names
                  // the argument, not the source, for example "Unable to bind the parameter:
                  // total." for argument "@total".
                  if ( source == null )
                  {
                     string errorType = "CommandException";
                     string message = "Unable to bind the parameter: {0}.";
                     object[] arguments2 = new object[1];
                     arguments2[0] = name;
                     throw ErrorFactory.Create( errorType, message, arguments2 );
                  }
                  value = source.GetValue();
               }
               else
               {
                  // A non-aliased argument is evaluated now; a missing expression or a null
                  // evaluation both bind a null value rather than failing.
                  evaluated = argument.Source() == null ? null : argument.Source().Evaluate();
                  value = evaluated == null ? null : evaluated.GetRawValue();
               }
               parameter = new QueryParameter( name, value );
               // Every rebuilt parameter gets the configured parameter mode, the same setting that
               // base.Prepare later passes to BindParameters.
               parameter.SetMode( ConnectorRegistry.ConfigurationLookup.GetString( SettingKey.ParameterMode, new string[0] ) );
               bound.Add( parameter );
            }
         }
         finally
         {
            if ( arguments != null )
            {
               ( ( System.IDisposable )arguments ).Dispose();
            }
         }
         // The rebuilt list replaces the original before base.Prepare runs, so any positional
         // renaming in the base applies to the argument names, not to the caller's parameters.
         parameters = bound;
         base.Prepare();
      }

   }

   /// <summary>
   /// Same pattern as ItemCollection but over SchemaObject items: catalog, schema and table
   /// accessors, table-name keys and a three-level ordering.
   /// </summary>
   internal class RowCollection : NamedCollection<SchemaObject>
   {

      public RowCollection( SchemaObject[] items )
         : base( items )
      {
      }

      public RowCollection()
         : base( new SchemaObject[0] )
      {
      }

      public SchemaObject GetRow( int index )
      {
         SchemaObject row = this.GetItem( index );
         return row;
      }

      /// <summary>
      /// GetKeyName, GetColumnName and GetColumnType return the catalog, schema and table of the
      /// indexed item, in that order.
      /// </summary>
      public string GetKeyName( int index )
      {
         string value = this.GetItem( index ).GetCatalog();
         return value;
      }

      public string GetColumnName( int index )
      {
         string value = this.GetItem( index ).GetSchema();
         return value;
      }

      public string GetColumnType( int index )
      {
         string value = this.GetItem( index ).GetTable();
         return value;
      }

      public override string GetColumnNameByIndex( int index, string column )
      {
         string value = this.GetItem( index ).FindAttribute( column );
         return value;
      }

      public override string GetColumnNameByName( string name, string column )
      {
         string value = GetItemByKey( name ).FindAttribute( column );
         return value;
      }

      public override string[] GetColumnNamesByIndex( int index, string column )
      {
         string[] values = this.GetItem( index ).GetAttributeValues();
         return values;
      }

      public override string[] GetColumnNamesByName( string name )
      {
         string[] values = GetItemByKey( name ).GetAttributeValues();
         return values;
      }

      public override int CompareItems( SchemaObject left, SchemaObject right )
      {
         int compared, result;
         // As in ItemCollection, a null on either side yields 0; otherwise catalog, then schema,
         // then table decide.
         bool missing = left == null || right == null;
         if ( ! missing )
         {
            compared = this.CompareKeys( left.GetCatalog(), right.GetCatalog() );
            if ( compared != 0 )
            {
               result = compared;
            }
            else
            {
               compared = this.CompareKeys( left.GetSchema(), right.GetSchema() );
               if ( compared != 0 )
               {
                  result = compared;
               }
               else
               {
                  result = this.CompareKeys( left.GetTable(), right.GetTable() );
               }
            }
         }
         else
         {
            result = 0;
         }
         return result;
      }

      protected internal override string GetItemName( SchemaObject item )
      {
         // The table name is the key, so objects from different schemas with the same table name
         // collide.
         string name = item.GetTable();
         return name;
      }

   }

   /// <summary>
   /// A callback-driven state machine. ApplyInfoSection creates blocks and rows and fills values
   /// from attributes, OnBeginGroup captures text, and HandleStartElement closes column values and
   /// resets state. Errors are stored in a field rather than thrown, and GetBlocks raises them
   /// after parsing.
   /// </summary>
   internal class SyncScriptParser : IMessageWriter
   {
      /// <summary>
      /// States: 0 outside sync, 4 inside sync, 1 inside before, 2 inside after, 3 inside a table
      /// element where column values are collected.
      /// </summary>
      private int state;
      private MarkupParser parser;
      /// <summary>
      /// The first error recorded; once set, every element callback returns without changes, so
      /// later markup cannot overwrite it.
      /// </summary>
      private System.Exception error;
      /// <summary>
      /// Points at either SetValues or WhereValues of the current statement, chosen when a table
      /// element is entered.
      /// </summary>
      private ResultList<ColumnValue> currentValues;
      private string script = null;
      /// <summary>
      /// currentColumn and currentText hold the column element name and its unescaped text until
      /// HandleStartElement pairs them into a ColumnValue.
      /// </summary>
      private string currentColumn = "";
      private string currentText = "";
      private ResultList<SyncBlock> blocks = new ResultList<SyncBlock>();
      private SyncBlock currentBlock = null;

      public SyncScriptParser( string script )
      {
         // The parser reports back to this object through the IMessageWriter callbacks, so this
         // instance and its parser are paired one to one.
         parser = new MarkupParser( this, new object() );
         parser.Initialize();
         ( ( MarkupParserBase )parser ).Configure( "CacheContent=false" );
         state = 0;
         this.script = script;
      }

      /**
     * Parses the script and returns the sync blocks it contains.
     */
      public SyncBlock[] GetBlocks()
      {
         // Parsing and collecting happen in one pass; blocks is never cleared, so calling
         // GetBlocks again reparses and appends a second copy of every block.
         parser.Parse( this.script );
         SyncBlock[] result;
         if ( this.error != null )
         {
            // An error stored during any callback surfaces here as the original exception, and no
            // partial block list is returned.
            throw this.error;
         }
         result = blocks.ToArray( typeof( SyncBlock ) );
         return result;
      }

      public void OnBeginGroup( string text )
      {
         // Text is captured only while a table element is open (state 3); text elsewhere is
         // ignored.
         if ( state == 3 )
         {
            this.currentText = MetadataHelper.Unescape( text );
         }
      }

      public void OnEndGroup( string text )
      {
      }

      public void HandleStartElement( string namespaceUri, string elementName, string qualifiedName, bool isEmpty )
      {
         string tag;
         if ( this.error == null )
         {
            tag = StripPrefix( elementName );
            // In state 3 an element whose name matches currentColumn (ignoring case) finishes that
            // column: the captured text is added under that name to the active value list.
            if ( state == 3 && StringUtil2.EqualsIgnoreCase( tag, this.currentColumn ) )
            {
               if ( currentValues != null )
               {
                  currentValues.Add( new ColumnValue( this.currentColumn, this.currentText ) );
               }
            }
            else
            {
               if ( StringUtil2.EqualsIgnoreCase( tag, "after" ) )
               {
                  if ( currentBlock != null )
                  {
                     // Clearing Statement after an after element means the next after without a
                     // preceding before starts a new row, and a table element met with no row
                     // raises the pairing error in ApplyInfoSection.
                     currentBlock.Statement = null;
                  }
                  state = 2;
               }
               else
               {
                  if ( StringUtil2.EqualsIgnoreCase( tag, "before" ) )
                  {
                     state = 1;
                  }
                  else
                  {
                     if ( StringUtil2.EqualsIgnoreCase( tag, "sync" ) )
                     {
                        // Leaving a sync element drops the current block and value list and
                        // returns to state 0, where unknown elements are ignored.
                        currentBlock = null;
                        currentValues = null;
                        state = 0;
                     }
                  }
               }
            }
         }

      }

      public void OnText( string text )
      {
      }

      public void OnIndexedValue( int index, string value )
      {
      }

      public void OnArrayValue( string name, string[] values )
      {
      }

      public void OnComment( string text )
      {
      }

      public void OnProcessingInstruction( string text )
      {
      }

      public void OnDocumentType( string text )
      {
      }

      public void OnNamedValue( string name, string value )
      {
      }

      public void ApplyInfoSection( string namespaceUri, string elementName, string qualifiedName, bool isEmpty )
      {
         string tag;
         int index;
         SyncStatement statement;
         string tableName;
         if ( this.error == null )
         {
            // Namespace prefixes are removed first, so "x:after" and "after" are handled the same
            // way.
            tag = StripPrefix( elementName );
            if ( StringUtil2.EqualsIgnoreCase( tag, "after" ) )
            {
               // An after that follows a before reuses that row, pairing both halves into one
               // SyncStatement; an after on its own gets a fresh row.
               if ( currentBlock.Statement == null )
               {
                  currentBlock.Statement = currentBlock.AddRow();
               }
               state = 2;
               // The isupsert attribute is read only while the row is not yet an upsert; the first
               // attribute whose name matches and parses true sets the flag, and parse errors are
               // ignored.
               if ( ! currentBlock.Statement.IsUpsert )
               {
                  for ( index = 0; index < parser.GetAttributeCount(); index++ )
                  {
                     try
                     {
                        if ( MetadataHelper.EqualsIgnoreCase( parser.GetAttributeName( index ), "isupsert" ) && MetadataHelper.ParseBool( MetadataHelper.Unescape( parser.GetAttributeValue( index ) ), false ) )
                        {
                           currentBlock.Statement.IsUpsert = true;
                           break;
                        }
                     }
                     catch ( System.Exception )
                     {
                     }
                  }
               }
            }
            else
            {
               if ( StringUtil2.EqualsIgnoreCase( tag, "before" ) )
               {
                  // Every before element starts a new row, so before elements never share a
                  // statement with earlier ones.
                  currentBlock.Statement = currentBlock.AddRow();
                  state = 1;
               }
               else
               {
                  if ( StringUtil2.EqualsIgnoreCase( tag, "sync" ) )
                  {
                     // Each sync element opens a new block that is added to the result at once,
                     // before any of its rows exist.
                     currentBlock = new SyncBlock();
                     blocks.Add( currentBlock );
                     state = 4;
                  }
                  else
                  {
                     // Any other element inside before or after names the table of the current
                     // row.
                     if ( state == 2 || state == 1 )
                     {
                        object[] message;
                        if ( currentBlock.Statement == null )
                        {
                           message = new object[5];
                           message[0] = "The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (";
                           message[1] = parser.Line;
                           message[2] = ",";
                           message[3] = parser.GetColumn();
                           message[4] = ").";
                           this.error = new System.Exception( string.Concat( message ) );
                        }
                        else
                        {
                           statement = currentBlock.Statement;
                           tableName = statement.TableName;

                           // The first table element fixes the row's table name; later ones must
                           // match it ignoring case, so before "Orders" then after "orders" passes
                           // but after "Items" records a mismatch error.
                           if ( tableName.Length == 0 )
                           {
                              statement.TableName = tag;
                           }
                           else
                           {
                              if ( ! StringUtil2.EqualsIgnoreCase( tableName, tag ) )
                              {
                                 message = new object[7];
                                 message[0] = "The table name does not match. Expected: [";
                                 message[1] = tableName;
                                 message[2] = "]. Error Position: (";
                                 message[3] = parser.Line;
                                 message[4] = ",";
                                 message[5] = parser.GetColumn();
                                 message[6] = ").";
                                 this.error = new System.Exception( string.Concat( message ) );
                              }
                           }

                           // State 2 (after) fills SetValues and state 1 (before) fills
                           // WhereValues; for after with Orders id="5" name="x", SetValues
                           // receives id=5 and name=x.
                           currentValues = state == 2 ? statement.SetValues : statement.WhereValues;
                           for ( index = 0; index < parser.GetAttributeCount(); index++ )
                           {
                              // Attribute values are unescaped but attribute names are stored as
                              // written; quotes are removed later by SyncStatement.Unquote.
                              currentValues.Add( new ColumnValue( parser.GetAttributeName( index ), MetadataHelper.Unescape( parser.GetAttributeValue( index ) ) ) );
                           }
                           // Entering state 3 makes nested elements column names and routes their
                           // text into the same value list.
                           state = 3;
                        }
                     }
                     else
                     {
                        if ( state == 3 )
                        {
                           // In state 3 a nested element names a column; its value arrives through
                           // OnBeginGroup and is stored when HandleStartElement sees the same
                           // name.
                           this.currentColumn = tag;
                        }
                        else
                        {
                           // In state 4, directly inside sync, any other element is an error; in
                           // state 0 unknown elements are ignored.
                           if ( state != 0 )
                           {
                              this.error = new System.Exception( "Unexpected element encountered: [" + elementName + "]" );
                           }
                        }
                     }
                  }
               }
            }
         }
      }

      public void OnEntity( string name, string value )
      {
      }

      private static string StripPrefix( string name )
      {
         // Keeps the text after the first colon, so "ns:Orders" becomes "Orders"; a name without a
         // colon is returned unchanged.
         string result = name;
         int colon;
         if ( ( colon = result.IndexOf( ':' ) ) > -1 )
         {
            result = StringUtil2.Substring( name, colon + 1 );
         }
         return result;
      }

   }


   /**
 * A collection of {@link SyncStatement} elements of one sync block.
 */

   internal class SyncBlock
   {
      public SyncBlock()
      {
      }

      /**
     * Returns the number of SyncStatement elements in this sync operation.
     */
      public int GetRowCount()
      {
         int count = statements.Size();
         return count;
      }
      /**
     * Returns the {@link SyncStatement} element stored at the passed index.
     * @param index The index of the desired SyncStatement element to be returned.
     */
      public SyncStatement GetRow( int index )
      {
         SyncStatement statement = statements.Get( index );
         return statement;
      }
      /**
     * Adds a {@link SyncStatement} element to this collection.
     * @return SyncStatement A new SyncStatement added to this object for caller to populate with data.
     */
      public SyncStatement AddRow()
      {
         // The new row is stored before it is returned, so the caller fills an object that the
         // block already holds.
         SyncStatement statement = new SyncStatement();
         statements.Add( statement );
         SyncStatement added = statement;
         return added;
      }
      private ResultList<SyncStatement> statements = new ResultList<SyncStatement>();
      /// <summary>
      /// The row being filled while parsing; SyncScriptParser sets and clears it to pair a before
      /// element with the after element that follows it.
      /// </summary>
      public SyncStatement Statement = null;
   }

   /**
 * A column name with its value.
 */
   internal class ColumnValue
   {

      public string ColumnName;

      public string Value;

      public ColumnValue( string columnName, string value )
      {
         this.ColumnName = columnName;
         Value = value;
      }
   }

   /**
 * One row change of a sync block.
 */
   internal class SyncStatement
   {
      public SyncStatement()
      {
      }

      /**
     * Sync operations, based on the before and after states, may require
     * one of the following actions:<ul>
     * <li><b>Insert</b> - when results before are empty or the row is an upsert.
     * <li><b>Delete</b> - when results after are empty.
     * <li><b>Update</b> - when non empty before and after.
     * </ul>
     * With a temporary table the values are inserted into the temporary table instead.
     *
     * @return SQL String containing the insert, update or delete statement to execute.
     */
      public string BuildSql( bool useTempTable )
      {
         string sql;
         // A row with neither before nor after values cannot produce a statement and stops with an
         // exception.
         if ( SetValues.Size() == 0 && WhereValues.Size() == 0 )
         {
            throw new System.Exception( "Unable to execute the command. Either 'after' or 'before' element must be presented." );
         }
         // Only before values means the row was removed: DELETE normally, or staging of the before
         // values into the temp table.
         if ( SetValues.Size() == 0 )
         {
            if ( useTempTable )
            {
               sql = BuildTempInsert( false );
            }
            else
            {
               sql = BuildDelete();
            }
         }
         else
         {
            if ( useTempTable )
            {
               sql = BuildTempInsert( true );
            }
            else
            {
               // Upsert rows and rows without before values become INSERT or UPSERT; rows with
               // both sides become UPDATE. For Set {a} and Where {} the result is INSERT; for Set
               // {a} and Where {id} it is UPDATE.
               if ( IsUpsert || WhereValues.Size() == 0 )
               {
                  sql = BuildInsert();
               }
               else
               {
                  sql = BuildUpdate();
               }
            }
         }
         return sql;
      }

      /**
     * Create an update statement.
     */
      private string BuildUpdate()
      {
         // The WHERE clause is built first, so its values take the low parameter numbers and the
         // SET values follow; with Where {id, name} and Set {name}, the WHERE parameters are @_0
         // and @_1 and SET uses @_2.
         string whereClause = BuildWhereClause();
         SqlBuilder setClause = new SqlBuilder();
         ColumnValue setValue;
         string newValue;
         bool unchanged;
         ColumnValue whereValue;
         int index;
         SqlBuilder statement;
         string sql;
         Cursor<ColumnValue> setCursor = SetValues.GetCursor();
         Cursor<ColumnValue> whereCursor;
         try
         {
            while ( setCursor.MoveNext() )
            {
               setValue = setCursor.Current;
               newValue = setValue.Value;
               // A column whose after value equals its before value under the same column name
               // (exact, case-sensitive match) is left out of SET.
               unchanged = false;
               whereCursor = WhereValues.GetCursor();
               try
               {
                  while ( whereCursor.MoveNext() )
                  {
                     whereValue = whereCursor.Current;
                     if ( whereValue.ColumnName.Equals( setValue.ColumnName ) )
                     {
                        if ( whereValue.Value.Equals( newValue ) )
                           unchanged = true;
                        break;
                     }
                  }
               }
               finally
               {
                  if ( whereCursor != null )
                  {
                     ( ( System.IDisposable )whereCursor ).Dispose();
                  }
               }
               if ( ! unchanged )
               {
                  if ( setClause.Length() > 0 )
                  {
                     setClause.Append( "," );
                  }
                  // The index is read before the value is added, so placeholder @_n and the
                  // Parameters entry named _n always refer to the same position.
                  index = this.Parameters.Size();
                  setClause.Append( "[" ).Append( EscapeName( Unquote( setValue.ColumnName ) ) ).Append( "]" ).Append( "=" ).Append( "@_" ).Append( index );
                  this.Parameters.Add( new ColumnValue( "_" + index, Unquote( setValue.Value ) ) );
               }
            }
         }
         finally
         {
            if ( setCursor != null )
            {
               ( ( System.IDisposable )setCursor ).Dispose();
            }
         }
         statement = new SqlBuilder();
         // If every after value equals its before value, nothing was appended above and the SET
         // clause stays empty.
         statement.Append( "UPDATE " ).Append( "[" ).Append( EscapeName( this.TableName ) ).Append( "]" ).Append( " SET " ).Append( setClause ).Append( " WHERE " ).Append( whereClause );
         sql = statement.ToString();
         return sql;
      }

      /**
     * Create an Insert statement. The sync element must contain only the 'after' element.
     */
      private string BuildInsert()
      {
         SqlBuilder columns = new SqlBuilder();
         SqlBuilder values = new SqlBuilder();
         ColumnValue column;
         int index;
         SqlBuilder statement;
         string sql;
         Cursor<ColumnValue> cursor = SetValues.GetCursor();
         try
         {
            while ( cursor.MoveNext() )
            {
               column = cursor.Current;
               if ( columns.Length() > 0 )
               {
                  columns.Append( "," );
                  values.Append( "," );
               }
               // Parameter numbers continue from whatever Parameters already holds; nothing here
               // resets the list, so a repeated BuildSql call keeps numbering upward.
               index = this.Parameters.Size();
               columns.Append( "[" ).Append( EscapeName( Unquote( column.ColumnName ) ) ).Append( "]" );
               values.Append( "@_" ).Append( index );
               this.Parameters.Add( new ColumnValue( "_" + index, Unquote( column.Value ) ) );
            }
         }
         finally
         {
            if ( cursor != null )
            {
               ( ( System.IDisposable )cursor ).Dispose();
            }
         }
         statement = new SqlBuilder();
         // The same column and value layout serves both keywords, for example UPSERT INTO [T]
         // ([a],[b]) VALUES(@_0,@_1).
         statement.Append( IsUpsert ? "UPSERT" : "INSERT" ).Append( " INTO [" ).Append( EscapeName( this.TableName ) ).Append( "] " ).Append( "(" ).Append( columns.ToString() ).Append( ") " ).Append( "VALUES(" ).Append( values.ToString() ).Append( ")" );
         sql = statement.ToString();
         return sql;
      }


      /**
     * Trims the {@link String} to remove escaped double-quotes from the beginning
     * and the end of the string.
     *
     * @return The {@link String} with the quotes removed. Or the original {@link String}
     * if it was at most 2-characters long or was not escaped with double-quotes.
     */
      protected internal static string Unquote( string text )
      {
         string result;
         // Only strings longer than two characters are unquoted, so "\"\"" and "\"" come back
         // unchanged; a null text would fail on Length.
         bool quoted = text.Length > 2 && text.StartsWith( "\"" ) && text.EndsWith( "\"" );
         if ( quoted )
         {
            result = StringUtil2.Slice( text, 1, text.Length - 1 );
         }
         else
         {
            result = text;
         }
         return result;
      }

      /**
     * Doubles closing brackets so that a name stays inside its [ ] delimiters.
     */
      protected internal static string EscapeName( string name )
      {
         // A name such as a]b becomes a]]b; null passes through as null.
         return name == null ? null : name.Replace( "]", "]]" );
      }

      /**
     * Create a temporary Insert statement from the 'after' or the 'before' values.
     */
      private string BuildTempInsert( bool useSetValues )
      {
         SqlBuilder statement = new SqlBuilder();
         SqlBuilder columns = new SqlBuilder();
         SqlBuilder values = new SqlBuilder();
         // For before-only rows the before values are staged, otherwise the after values are
         // staged; SqlBatch calls this through BuildSql(true).
         ResultList<ColumnValue> source = useSetValues ? SetValues : WhereValues;
         ColumnValue column;
         int index;
         string sql;
         Cursor<ColumnValue> cursor = source.GetCursor();
         try
         {
            while ( cursor.MoveNext() )
            {
               column = cursor.Current;
               if ( columns.Length() > 0 )
               {
                  columns.Append( "," );
                  values.Append( "," );
               }
               columns.Append( "[" ).Append( EscapeName( Unquote( column.ColumnName ) ) ).Append( "]" );
               index = this.Parameters.Size();
               values.Append( "@_" ).Append( index );
               this.Parameters.Add( new ColumnValue( "_" + index, Unquote( column.Value ) ) );
            }
         }
         finally
         {
            if ( cursor != null )
            {
               ( ( System.IDisposable )cursor ).Dispose();
            }
         }
         // The staging table is the escaped table name plus "#Temp" inside one pair of brackets,
         // for example [Orders#Temp].
         statement.Append( "INSERT INTO [" ).Append( EscapeName( this.TableName ) ).Append( "#Temp" ).Append( "] " ).Append( "(" ).Append( columns.ToString() ).Append( ") " ).Append( "VALUES(" ).Append( values.ToString() ).Append( ")" );
         sql = statement.ToString();
         return sql;
      }

      /**
     * Create a delete statement. The sync element must contain only the 'before' elements.
     */
      private string BuildDelete()
      {
         string whereClause = BuildWhereClause();
         SqlBuilder statement = new SqlBuilder();
         statement.Append( "DELETE FROM [" ).Append( EscapeName( this.TableName ) ).Append( "] " ).Append( "WHERE " ).Append( whereClause );
         string sql = statement.ToString();
         return sql;
      }

      /**
     * Constructs the constraint for identifying the row.
     * This constraint is used in the 'UPDATE' or 'DELETE' command.
     */
      private string BuildWhereClause()
      {
         SqlBuilder clause = new SqlBuilder();
         ColumnValue column;
         int index;
         string sql;
         Cursor<ColumnValue> cursor = WhereValues.GetCursor();
         try
         {
            while ( cursor.MoveNext() )
            {
               column = cursor.Current;
               if ( clause.Length() > 0 )
               {
                  clause.Append( " AND " );
               }
               // Each before column adds one equality joined by AND, for example [id]=@_0 AND
               // [rev]=@_1.
               index = this.Parameters.Size();
               clause.Append( "[" ).Append( EscapeName( Unquote( column.ColumnName ) ) ).Append( "]" ).Append( "=" ).Append( "@_" ).Append( index );
               this.Parameters.Add( new ColumnValue( "_" + index, Unquote( column.Value ) ) );
            }
         }
         finally
         {
            if ( cursor != null )
            {
               ( ( System.IDisposable )cursor ).Dispose();
            }
         }
         sql = clause.ToString();
         return sql;
      }

      /// <summary>
      /// Stays empty until the parser sees the first table element; BuildSql also uses this empty
      /// name when no table element appeared.
      /// </summary>
      public string TableName = "";

      /**
     * Column values of the 'before' element, used to identify the row.
     */
      public ResultList<ColumnValue> WhereValues = new ResultList<ColumnValue>();

      /**
     * Column values of the 'after' element.
     */
      public ResultList<ColumnValue> SetValues = new ResultList<ColumnValue>();

      /**
     * Bind variable table. It is an ordered collection. The entry "_0" corresponds to
     * the "@_0" parameter in the statement and so forth.
     */
      public ResultList<ColumnValue> Parameters = new ResultList<ColumnValue>();

      /// <summary>
      /// Set from the isupsert attribute; it makes BuildSql choose BuildInsert with the UPSERT
      /// keyword even when before values exist.
      /// </summary>
      public bool IsUpsert = false;
   }

   /**
 * Factory to create 'Insert', 'Update' or 'Delete' statements from a list of {@link SyncStatement} objects.
 */
   internal class SqlBatch
   {
      public SqlBatch()
      {
      }

      /**
     * Returns a SQL Statement string.
     */
      public string BuildStatement()
      {
         SqlBuilder statement = new SqlBuilder();
         // Uses the names from after values when any were collected; a delete batch has none, so
         // it falls back to the before-value names.
         ResultList<string> columns = this.KeyColumns.Size() == 0 ? Columns : this.KeyColumns;
         SqlBuilder columnList = new SqlBuilder();
         string column, sql;
         Cursor<string> cursor = columns.GetCursor();
         try
         {
            while ( cursor.MoveNext() )
            {
               column = cursor.Current;
               if ( columnList.Length() > 0 )
               {
                  columnList.Append( "," );
               }
               columnList.Append( "[" ).Append( SyncStatement.EscapeName( SyncStatement.Unquote( column ) ) ).Append( "]" );
            }
         }
         finally
         {
            if ( cursor != null )
            {
               ( ( System.IDisposable )cursor ).Dispose();
            }
         }
         // Both names go through the same escaping as single statements, so this text targets the
         // table that the staged inserts from BuildTempInsert wrote to.
         string table = "[" + SyncStatement.EscapeName( TableName ) + "]";
         string tempTable = "[" + SyncStatement.EscapeName( TableName ) + "#Temp]";
         // Delete batches check rows against the staging table; all other kinds copy the chosen
         // columns from it.
         if ( commandKind == KindDelete )
         {
            statement.Append( "DELETE FROM " ).Append( table ).Append( " WHERE EXISTS SELECT " );
            statement.Append( columnList.ToString() ).Append( " FROM " ).Append( tempTable );
            sql = statement.ToString();
         }
         else
         {
            if ( commandKind == KindInsert || commandKind == KindUpsert )
            {
               // Insert and upsert batches differ only in the keyword, for example INSERT INTO [T]
               // ([a],[b] ) SELECT [a],[b] FROM [T#Temp].
               statement.Append( commandKind == KindUpsert ? "UPSERT" : "INSERT" ).Append( " INTO " ).Append( table ).Append( " (" ).Append( columnList.ToString() ).Append( " ) SELECT " );
               statement.Append( columnList.ToString() ).Append( " FROM " ).Append( tempTable );
               sql = statement.ToString();
            }
            else
            {
               // Every remaining kind, which here means update batches, gets this UPDATE text with
               // the column list in parentheses.
               statement.Append( "UPDATE " );
               statement.Append( table ).Append( " (" ).Append( columnList.ToString() ).Append( " ) SELECT " );
               statement.Append( columnList.ToString() ).Append( " FROM " ).Append( tempTable );
               sql = statement.ToString();
            }
         }
         return sql;
      }

      /**
     * Returns a collection of batches, combining consecutive statements of the same
     * command type on the same table to minimize round-trips.
     *
     * @param block the {@link SyncBlock} construct containing {@link SyncStatement} objects.
     */
      public static ResultList<SqlBatch> Split( SyncBlock block )
      {
         ResultList<SqlBatch> batches = new ResultList<SqlBatch>();
         SqlBatch current = null;
         int index = 0;
         // Rows are visited in block order and never reordered, so only adjacent rows can share a
         // batch.
         while ( index < block.GetRowCount() )
         {
            SyncStatement statement = block.GetRow( index );
            // For rows insert T, insert T, update T, insert U this yields three batches: two
            // inserts on T, one update on T, and one insert on U.
            bool merge = current != null && current.CanMerge( statement );
            if ( ! merge )
            {
               current = new SqlBatch();
               batches.Add( current );
            }
            current.AddStatement( statement );
            index++;
         }
         ResultList<SqlBatch> result = batches;
         return result;
      }

      /**
     * Checks whether or not the passed statement can be added to this batch.
     *
     * @return <b>true</b> If the statement can be added to this batch.
     * <b>false</b> If the statement needs a new batch.
     */
      private bool CanMerge( SyncStatement statement )
      {
         int kind;
         bool result;
         // Empty rows are rejected here as well as in BuildSql, so the exception is raised
         // whichever path sees the row first.
         if ( statement.SetValues.Size() == 0 && statement.WhereValues.Size() == 0 )
         {
            throw new System.Exception( "Unable to execute the command. Either 'after' or 'before' element must be presented." );
         }
         kind = this.GetCommandKind( statement );
         // A batch that already has a kind accepts only rows of that kind; commandKind 0 means no
         // row has been added yet.
         if ( ! ( commandKind == 0 || commandKind == kind ) )
         {
            result = false;
         }
         else
         {
            // When the kinds match the table names must also match ignoring case, so insert into
            // Orders followed by insert into orders merges.
            if ( ! ( commandKind != kind || MetadataHelper.EqualsIgnoreCase( TableName, statement.TableName ) ) )
            {
               result = false;
            }
            else
            {
               result = true;
            }
         }
         return result;
      }

      /**
     * Adds the statement to this batch, collecting its columns and parameters.
     */
      private void AddStatement( SyncStatement statement )
      {
         // The kind and table name are overwritten by every added row; merging guarantees they
         // agree with the earlier rows.
         commandKind = this.GetCommandKind( statement );
         TableName = statement.TableName;
         int index = 0;
         string column;
         while ( index < statement.WhereValues.Size() )
         {
            // Names are normalized before the duplicate check, so the check and the column list
            // see normalized names.
            column = MetadataHelper.Normalize( statement.WhereValues.Get( index ).ColumnName );
            if ( ! Columns.Contains( column ) )
            {
               Columns.Add( column );
            }
            index++;
         }
         index = 0;
         while ( index < statement.SetValues.Size() )
         {
            // After-value column names go into KeyColumns, which BuildStatement prefers over
            // Columns when it is not empty.
            column = MetadataHelper.Normalize( statement.SetValues.Get( index ).ColumnName );
            if ( ! this.KeyColumns.Contains( column ) )
            {
               this.KeyColumns.Add( column );
            }
            index++;
         }
         // Statements[i] and Changes[i] describe the same row; the stored SQL always targets the
         // temp table because true is passed.
         Statements.Add( statement.BuildSql( true ) );
         // The row's own Parameters list is added, not a copy made here, so later changes to that
         // row's list show up in Changes.
         this.Changes.Add( statement.Parameters );
      }


      /**
     * Identifies the type of command based on the input data.
     */
      private int GetCommandKind( SyncStatement statement )
      {
         // The same decision order as BuildSql: no after values means delete, then upsert, then
         // insert when there are no before values, else update.
         int kind;
         if ( statement.SetValues.Size() == 0 )
         {
            kind = KindDelete;
         }
         else
         {
            if ( statement.IsUpsert )
            {
               kind = KindUpsert;
            }
            else
            {
               if ( statement.WhereValues.Size() == 0 )
               {
                  kind = KindInsert;
               }
               else
               {
                  kind = KindUpdate;
               }
            }
         }
         return kind;
      }

      public string TableName = "";

      /**
     * SQL Strings containing the statements to execute.
     */
      public ResultList<string> Statements = new ResultList<string>();

      /**
     * List of values mapped to the column list.
     */
      public ResultList<ResultList<ColumnValue>> Changes = new ResultList<ResultList<ColumnValue>>();


      /// <summary>
      /// Distinct normalized column names from before values, in first-seen order across all rows
      /// of the batch.
      /// </summary>
      public ResultList<string> Columns = new ResultList<string>();


      /// <summary>
      /// Distinct normalized column names from after values, in first-seen order across all rows of
      /// the batch.
      /// </summary>
      public ResultList<string> KeyColumns = new ResultList<string>();


      /// <summary>
      /// 0 marks a batch with no rows yet; every kind constant below is nonzero, so it cannot
      /// collide with them.
      /// </summary>
      private int commandKind = 0;

      private static int KindInsert = 1;
      private static int KindUpdate = 2;
      private static int KindUpsert = 3;
      private static int KindDelete = 4;
   }

   /// <summary>
   /// A reader with fixed answers: no rows, never at end, no movement, row 0; it only holds a
   /// column count and an optional list of parameter rows.
   /// </summary>
   internal class RowCursor : CachedReaderBase
   {
      private int columnCount;
      private ResultList<IRequestParameters> rows;

      /// <summary>
      /// Built this way the row list is null, so GetItems returns null.
      /// </summary>
      public RowCursor( int columnCount )
         : this( null, columnCount )
      {
      }

      public RowCursor( ResultList<IRequestParameters> rows, int columnCount )
      {
         this.rows = rows;
         this.columnCount = columnCount;
      }

      internal RowCursor( RowCursor other )
         : this( other.rows, other.columnCount )
      {
      }

      public override void Accept( ICompletable target )
      {
      }

      public override bool HasRows()
      {
         bool result = false;
         return result;
      }

      public override bool IsAtEnd()
      {
         bool result = false;
         return result;
      }

      public override bool MoveToIndex( int index )
      {
         bool result = false;
         return result;
      }

      /// <summary>
      /// After Reset the column count reads -1 until another instance is built.
      /// </summary>
      public override void Reset()
      {
         columnCount = -1;
         base.Reset();
      }

      public override int GetRow()
      {
         int row = 0;
         return row;
      }

      public override int GetColumnCount()
      {
         int count = columnCount;
         return count;
      }

      public override CachedReaderBase Clone()
      {
         // The clone gets only the column count through the constructor; any further state is left
         // to CopyTo.
         RowCursor copy = new RowCursor( columnCount );
         CopyTo( copy );
         CachedReaderBase result = copy;
         return result;
      }

      internal ResultList<IRequestParameters> GetItems()
      {
         // Returns the list handed to the constructor; it may be null.
         ResultList<IRequestParameters> result = rows;
         return result;
      }
   }
}
