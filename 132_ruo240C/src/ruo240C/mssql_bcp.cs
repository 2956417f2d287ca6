/*
 * Collects INSERT work for one batch and runs it later, either as raw SQL text grouped into KxF
 * batches or as bound parameter rows. BulkCopyBatch turns bound rows into BulkLoadRequest objects,
 * which send a bulk-insert command and then stream column metadata and row values. ParameterBatch
 * groups bound rows into Kxt requests instead. In both classes sZ and se fill the groups, PZ runs
 * every group in order and stores each result by position in updateCounts or errors, and XR and XM
 * read those slots afterwards. Raw SQL and bound rows cannot be mixed until Ph clears the state.
 */
using System;

namespace ruo240C {
   /// <summary>
   /// Only one kind of work is held at a time: sZ fills sqlBatches and se fills bulkRequests, and
   /// each refuses to run while the other kind is pending. count is the number of statements or
   /// rows added since the last Ph.
   /// </summary>
   internal sealed class BulkCopyBatch : mv {
      private readonly il connection;
      private readonly KdE session;
      private readonly KWi options;
      /// <summary>
      /// Read once from the options; a value of zero or less keeps every statement or row in a
      /// single group.
      /// </summary>
      private readonly int batchSize;
      private vzU preparedStatement;
      private vaG<BulkLoadRequest> bulkRequests;
      private vaG<KxF> sqlBatches;
      /// <summary>
      /// PZ sizes updateCounts and errors from this, and the grouping test uses it to decide when a
      /// new group starts.
      /// </summary>
      private int count;
      private vzq targetTable;
      private GGH[] targetColumns;
      /// <summary>
      /// Created only by PZ, so it stays null until the batch has run; se relies on this to tell a
      /// pending batch from a finished one.
      /// </summary>
      private int[] updateCounts;
      private Exception[] errors;
      /// <summary>
      /// Next free slot in updateCounts or errors; it keeps counting across all groups, so results
      /// are stored in the order they are read.
      /// </summary>
      private int resultIndex;
      public BulkCopyBatch( il connection, KdE session, KWi options ) {
         this.connection = connection;
         this.session = session;
         this.options = options;
         batchSize = this.options.BK().V;
      }
      /// <summary>
      /// The first statement starts a new KxF and later ones are appended to the last group until
      /// count reaches a multiple of batchSize. With batchSize 3, statements 0, 1 and 2 share one
      /// group and statement 3 starts the next one.
      /// </summary>
      public void sZ( iW context, vzU statement ) {
         if ( statement.C() != GHP.Insert ) {
            throw new vls( "BCP batch mode only supports INSERT statement." );
         }
         if ( preparedStatement != null ) {
            throw new tE( "TDSBatchOperationImpl", "prepare mode not allow mixed SQL" );
         }
         KxF batch;
         if ( sqlBatches == null ) {
            sqlBatches = new vaG<KxF>();
            batch = new KxF( session, options, string.Concat( statement.U() ) );
            sqlBatches.Add( batch );
         }
         else {
            // count still holds the number of statements already added, because the increment
            // comes after this test.
            if ( batchSize <= 0 || count % batchSize != 0 ) {
               sqlBatches.Vc( sqlBatches.Rl() - 1 ).G( string.Concat( statement.U() ), true );
            }
            else {
               batch = new KxF( session, options, string.Concat( statement.U() ) );
               sqlBatches.Add( batch );
            }
         }
         count++;
      }
      /// <summary>
      /// Resolves the target table and column list before storing the row, so that each
      /// BulkLoadRequest can describe exactly the columns its values belong to.
      /// </summary>
      public void se( iW context, vzU statement, GKt parameters ) {
         if ( statement.C() != GHP.Insert ) {
            throw new vls( "BCP batch mode only supports INSERT statement." );
         }
         // Binding a different statement object is rejected while rows have not been executed,
         // before the target table and columns are changed.
         if ( preparedStatement != null && object.ReferenceEquals( preparedStatement, statement ) == false && updateCounts == null ) {
            throw new tE( "TDSBatchOperationImpl", "prepare mode not allow mixed statement" );
         }
         // The target table is re-read whenever the name changes, and targetColumns is rebuilt
         // whenever the table or the bound statement changes.
         if ( targetTable == null || !UK.Xd( targetTable.C(), statement.U().NY().C() ) ) {
            targetTable = statement.U().NY();
            targetColumns = null;
         }
         // On the first bound row preparedStatement is null, so the columns are always looked up
         // then. When the INSERT lists no columns, tableInfo.O() supplies them; otherwise only the
         // listed columns are used, in the statement's order, which must match the order of the
         // parameter values.
         if ( targetColumns == null || object.ReferenceEquals( preparedStatement, statement ) == false ) {
            cy tableInfo = BH.dd( connection, targetTable.C() );
            vsl<vdd> columnList = statement.U().Ng();
            if ( columnList.H() == 0 ) {
               targetColumns = tableInfo.O();
            }
            else {
               vaG<GGH> columns = new vaG<GGH>();
               for ( int index = 0;index < columnList.H();index++ ) {
                  GGH column = tableInfo.f( columnList.x( index ).I() );
                  columns.Add( column );
               }
               targetColumns = columns.m();
            }
         }
         // This test comes after the column lookup, so a call rejected here may already have
         // replaced targetTable and targetColumns.
         if ( sqlBatches != null ) {
            throw new tE( "TDSBatchOperationImpl", "mixed SQL mode not allow prepare param" );
         }
         // Once the batch has run, binding a different statement object first discards
         // everything gathered so far.
         if ( preparedStatement != null && object.ReferenceEquals( preparedStatement, statement ) == false ) {
            Ph();
         }
         // Values are kept in parameter order, and BulkLoadRequest pairs them index by index with
         // targetColumns.
         GKN[] row = new GKN[parameters.H()];
         for ( int index = 0;index < parameters.H();index++ ) {
            row[index] = (GKN)parameters.x( index ).H();
         }
         // The first row also records preparedStatement, which later calls compare by reference to
         // detect a different statement.
         if ( bulkRequests == null ) {
            preparedStatement = statement;
            bulkRequests = new vaG<BulkLoadRequest>();
            BulkLoadRequest request = new BulkLoadRequest( session, options, targetTable, targetColumns, new vaG<GKN[]>() );
            request.AddRow( row );
            bulkRequests.Add( request );
         }
         else {
            // Uses the same grouping as sZ. Each request captures the table and columns that are
            // current when it is created, so rows bound after a table change go into a new request
            // only when a group boundary is reached.
            if ( batchSize <= 0 || count % batchSize != 0 ) {
               bulkRequests.Vc( bulkRequests.Rl() - 1 ).AddRow( row );
            }
            else {
               BulkLoadRequest request = new BulkLoadRequest( session, options, targetTable, targetColumns, new vaG<GKN[]>() );
               request.AddRow( row );
               bulkRequests.Add( request );
            }
         }
         count++;
      }
      /// <summary>
      /// Clears pending work and results. targetTable and targetColumns are kept, but they are
      /// looked up again on the next bound row, because preparedStatement becomes null.
      /// </summary>
      public void Ph() {
         preparedStatement = null;
         bulkRequests = null;
         sqlBatches = null;
         count = 0;
         resultIndex = 0;
         updateCounts = null;
         errors = null;
      }
      /// <summary>
      /// Runs the groups in the order they were added and returns updateCounts. A slot that
      /// received an error keeps 0 there and has its exception in errors. With nothing added, both
      /// arrays are empty.
      /// </summary>
      public int[] PZ() {
         updateCounts = new int[count];
         errors = new Exception[count];
         resultIndex = 0;
         if ( preparedStatement != null && bulkRequests != null ) {
            foreach ( BulkLoadRequest request in bulkRequests ) {
               // Bh sends the bulk-insert command and then the rows; its result is cast to KWO so
               // ReadResults can walk it.
               ReadResults( (KWO)request.Bh() );
            }
         }
         else if ( sqlBatches != null ) {
            foreach ( KxF batch in sqlBatches ) {
               ReadResults( batch.t() );
            }
         }
         int[] result = updateCounts;
         return result;
      }
      /// <summary>
      /// Valid only after PZ has created updateCounts.
      /// </summary>
      public int XR( int index ) {
         int result = updateCounts[index];
         return result;
      }
      public Exception XM( int index ) {
         Exception result = errors[index];
         return result;
      }
      public int Xd() {
         int result = count;
         return result;
      }
      public void Pd( string name, string value ) {
      }
      /// <summary>
      /// Walks every result of one group, storing an error as a tE in errors or a count in
      /// updateCounts at the shared resultIndex, and calls q on the results once they are
      /// exhausted.
      /// </summary>
      private void ReadResults( KWO results ) {
         while ( results.Ta() ) {
            if ( results.t() ) {
               errors[resultIndex++] = new tE( "TDSBatchOperationImpl", results.y() );
            }
            else {
               updateCounts[resultIndex++] = results.O();
            }
         }
         results.q();
      }
   }
   /// <summary>
   /// Follows the same batch rules as BulkCopyBatch, but it accepts any statement type and stores
   /// bound rows in Kxt requests built from the statement itself.
   /// </summary>
   internal sealed class ParameterBatch : mv {
      private readonly il connection;
      private readonly KdE session;
      private readonly KWi options;
      private int[] updateCounts;
      private Exception[] errors;
      private vzU preparedStatement;
      private vaG<Kxt> requests;
      private vaG<KxF> sqlBatches;
      private int count;
      private int resultIndex;
      private int batchSize;
      public ParameterBatch( il connection, KdE session, KWi options ) {
         this.connection = connection;
         this.session = session;
         this.options = options;
         this.batchSize = this.options.BK().V;
      }
      public void sZ( iW context, vzU statement ) {
         if ( preparedStatement != null ) {
            throw new tE( "TDSBatchOperationImpl", "prepare mode not allow mixed SQL" );
         }
         KxF batch;
         if ( sqlBatches == null ) {
            sqlBatches = new vaG<KxF>();
            batch = new KxF( session, options, string.Concat( statement.U() ) );
            sqlBatches.Add( batch );
         }
         else {
            if ( batchSize <= 0 || count % batchSize != 0 ) {
               sqlBatches.Vc( sqlBatches.Rl() - 1 ).G( string.Concat( statement.U() ), true );
            }
            else {
               batch = new KxF( session, options, string.Concat( statement.U() ) );
               sqlBatches.Add( batch );
            }
         }
         count++;
      }
      public void se( iW context, vzU statement, GKt parameters ) {
         if ( sqlBatches != null ) {
            throw new tE( "TDSBatchOperationImpl", "mixed SQL mode not allow prepare param" );
         }
         // A different statement object is rejected while the batch is still pending. Once PZ has
         // run, the old batch is cleared and the new statement starts fresh.
         if ( preparedStatement != null && object.ReferenceEquals( preparedStatement, statement ) == false ) {
            if ( updateCounts == null ) {
               throw new tE( "TDSBatchOperationImpl", "prepare mode not allow mixed statement" );
            }
            Ph();
         }
         if ( requests == null ) {
            preparedStatement = statement;
            requests = new vaG<Kxt>();
            // A new request receives the row's parameters through f once and then takes the row
            // through y. Later rows in the same group go through y only.
            Kxt request = new Kxt( session, connection, options, statement );
            request.f( parameters );
            request.y( parameters );
            requests.Add( request );
         }
         else {
            if ( batchSize <= 0 || count % batchSize != 0 ) {
               requests.Vc( requests.Rl() - 1 ).y( parameters );
            }
            else {
               Kxt request = new Kxt( session, connection, options, statement );
               request.f( parameters );
               request.y( parameters );
               requests.Add( request );
            }
         }
         count++;
      }
      public void Ph() {
         preparedStatement = null;
         requests = null;
         sqlBatches = null;
         count = 0;
         resultIndex = 0;
         updateCounts = null;
         errors = null;
      }
      public int[] PZ() {
         updateCounts = new int[count];
         errors = new Exception[count];
         resultIndex = 0;
         if ( preparedStatement != null && requests != null ) {
            foreach ( Kxt request in requests ) {
               ReadResults( request.E() );
            }
         }
         else if ( sqlBatches != null ) {
            foreach ( KxF batch in sqlBatches ) {
               ReadResults( batch.t() );
            }
         }
         int[] result = updateCounts;
         return result;
      }
      private void ReadResults( KWO results ) {
         while ( results.Ta() ) {
            if ( results.t() ) {
               errors[resultIndex++] = new tE( "TDSBatchOperationImpl", results.y() );
            }
            else {
               updateCounts[resultIndex++] = results.O();
            }
         }
         results.q();
      }
      /// <summary>
      /// Returns 0 when PZ has not run yet or Ph has cleared the results.
      /// </summary>
      public int XR( int index ) {
         int result;
         if ( updateCounts != null ) {
            result = updateCounts[index];
         }
         else {
            result = 0;
         }
         return result;
      }
      /// <summary>
      /// Returns null when no results exist.
      /// </summary>
      public Exception XM( int index ) {
         Exception result;
         if ( errors != null ) {
            result = errors[index];
         }
         else {
            result = null;
         }
         return result;
      }
      public int Xd() {
         int result = count;
         return result;
      }
      public void Pd( string name, string value ) {
      }
   }
   /// <summary>
   /// Sends one group of bound rows in two exchanges: a separate bulk-insert command first, then a
   /// message holding column metadata, the rows and a trailing row count.
   /// </summary>
   internal sealed class BulkLoadRequest : KxN {
      private readonly vzq table;
      private readonly GGH[] columns;
      private readonly vaG<GKN[]> rows;
      protected internal BulkLoadRequest( KdE session, KWi options, vzq table, GGH[] columns, vaG<GKN[]> rows )
         : base( session, options ) {
         this.table = table;
         this.columns = columns;
         this.rows = rows;
      }
      public override KWt Bh() {
         // The insert command completes, and its response is closed inside SendInsertBulk, before
         // the data message is built.
         this.SendInsertBulk();
         KWU writer = new KWU();
         writer.ia( 129 );
         writer.iQ( columns.Length );
         string[] tableName = KqB.O( table );
         RHU[] columnTypes = new RHU[columns.Length];
         for ( int index = 0;index < columns.Length;index++ ) {
            GGH column = columns[index];
            // flags gets 1 when column.uI() is true and 8 when column.uu() is false. A column
            // meeting both conditions therefore yields 9.
            short flags = 0;
            if ( column.uI() ) {
               flags |= 1;
            }
            if ( column.uu() == false ) {
               flags |= 8;
            }
            // Each column's type is kept in columnTypes so the row loop encodes values with the
            // same settings. The collation is replaced with KqG.BX(T.m).
            columnTypes[index] = Kqd.r( column.A(), T.dir, column.b(), (byte)column.E(), (byte)column.k(), column.uI(), column.MV( "SystemDataType" ), true );
            columnTypes[index].dnd = KqG.BX( T.m );
            KqF.l( writer, T.dir, tableName, column.G(), 0, columnTypes[index], flags );
         }
         for ( int rowIndex = 0;rowIndex < this.rows.Rl();rowIndex++ ) {
            GKN[] row = this.rows.Vc( rowIndex );
            writer.ia( 209 );
            // Values are paired with columnTypes by position, so a row must not hold more values
            // than there are columns.
            for ( int index = 0;index < row.Length;index++ ) {
               KqF.c( writer, T.dir, columnTypes[index].dnc, columnTypes[index].dnd, (int)columnTypes[index].o, columnTypes[index].V, columnTypes[index].dne, row[index].t(), true );
            }
         }
         // The count of buffered rows is written once, after the last row.
         KqF.t( writer, T.dir, (short)1, (short)0, (long)this.rows.Rl() );
         Kdl response = this.B.n( writer.Th(), 7 );
         KWt result = new KWO( response, this.t );
         return result;
      }
      public void AddRow( GKN[] row ) {
         this.rows.Add( row );
      }
      /// <summary>
      /// Builds the command text with KCl from the same columns and table, runs it as a plain KxF
      /// batch and calls q on the response straight away.
      /// </summary>
      private void SendInsertBulk() {
         KCl command = new KCl( columns, table, null );
         KxF batch = new KxF( this.B, this.t, command.ad() );
         KWt response = batch.Bh();
         response.q();
      }
   }
}
