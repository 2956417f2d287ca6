/*
 * Turns one request's inputs into the parameter set for an entity operation, and turns the
 * returned rows back into output rows. F(rEY) must run first, because every other instance method
 * reads the state it sets: W, dzc, dzd, y, v and dze. Before rows are read, g builds PV
 * descriptors for child tables and h loads each child's XML lines into dzc. V(rEY, dsr) adds
 * property#, propertytype# and propertyvalue# triplets, and P splits an id of the form
 * "id|linevalue". After the rows are in j, one of C(), V(), A or B(string) writes them through
 * W.Ws, and each output row is closed with W.Oy.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Globalization;

using rom100w;
using rON100w;

using rfC160w;
using rzV160w;
using rSn160w;



namespace rqo160w
{
	/// <summary>
	/// W is the request input, dzc the parameter set being built and dzd the connection, all set by
	/// F. j holds the result rows (cast to rEa) that the writer methods walk. l holds the PV
	/// descriptors that g adds and V() reads.
	/// </summary>
	internal class raM
	{
		protected internal rst j = new rst();
        protected internal rst l = new rst();

		protected internal rEY W = null;
		protected internal rHK dzc = null;
        protected internal dCr dzd = null;

		/// <summary>
		/// y is the entity name, v the object type and dze the line key, all set by F. O is the
		/// part after the "|" of the last composite id given to P; while O is empty, A and
		/// B(string) accept every row.
		/// </summary>
		protected internal string y = "";
		protected internal string v = "";
        protected internal string O = "";
        protected internal string dze = "";

        /// <summary>
        /// Shared by J(string) and V(string) to read date and datetime values.
        /// </summary>
        private dpb dateParser = new dpb();

        /// <summary>
        /// Describes one child table. R is its table name, also used as the wrapper element, and K
        /// is the aggregate column whose input holds its lines and whose output receives its rows.
        /// C receives, from g, the lowercased and original name of each column marked islist. W
        /// gathers the elements for one value index and g the finished Row blocks. m is the child
        /// line key given to h.
        /// </summary>
        protected internal sealed class PV
        {
            public PV() { }

            public string R = "";
            public string K = "";
            public rsa C = new rsa();
            public roC W = new roC( 512 );
            public roC g = new roC( 512 );
            public string m =  "";
        }

        /// <summary>
        /// Throws a 500 error when entityname is not given. It also throws when objecttype is
        /// "LineItem" and linekey is not given; that comparison is case-sensitive, so "lineitem"
        /// does not trigger it.
        /// </summary>
        protected internal void F(rEY input)
		{
			W = input;
			// The explicit cast throws InvalidCastException if the stored "connection" object is
			// not a dCr.
			dzd = ( dCr ) input.Nc( "connection" );

			dzc = input.Ob();

			dLp.h( W.OH(), dzc, false );

			raZ.C( input, dzc );

			y = W.Ni( "entityname" );
			if (dLp.ST( y ))
			{
				throw nqq.C( "500", "The name of the entity must be specified to perform a delete.");
			}

			v = W.Ni( "objecttype" );
			dze = W.Ni( "linekey" );
			if (dLp.ST( dze ) && v.Equals( "LineItem" ))
			{
				throw nqq.C( "500", "The line key must be specified if the object type is LineItem.");
			}
		}

        /// <summary>
        /// Returns 8 unless text still has content once the loop stops. The loop calls ron.m until
        /// the text is empty or begins with a digit. Whatever remains goes to dLp.S with 8 as the
        /// fallback and the invariant culture, so local culture settings do not change the result.
        /// </summary>
        public static double q( string text )
        {
            double result = 8d;
            text = text.ToLower();
            while ( text.Length > 0 && ( text[ 0 ] < '0' || text[ 0 ] > '9' ) )
                text = ron.m( text, 0, text.Length - 1 );

            if ( text.Length > 0 )
                result = dLp.S( text, 8d, CultureInfo.InvariantCulture );

            return result;
        }

        static protected internal rsa x = new rsa();
        static protected internal rUK dzf = new rUK();

        /// <summary>
        /// Writes the same behavior under a numbered name for every value position. Example: if the
        /// input with the most values has 3 and dze is "ExpenseLineID", expensebehavior#1 to #3 are
        /// set to behavior. With no inputs, maxCount stays 0 and nothing is written.
        /// </summary>
        protected internal void J( rEY input, string behavior )
        {
            rHK inputs = input.OH();

            string[] names = inputs.Qv();
            int maxCount = 0;
            for ( int index = 0; index < names.Length; ++index )
                if ( inputs.NZ( names[ index ] ) > maxCount )
                    maxCount = inputs.NZ( names[ index ] );

            // Line keys that match no branch below fall back to item_behavior.
            string behaviorName = "item_behavior";
            if ( dze.ToLower().Equals( "itemlineid" ) ||
                dze.ToLower().Equals( "lineitemid" ) ) behaviorName = "item_behavior";
            else if ( dze.ToLower().Equals( "expenselineid" ) ) behaviorName = "expensebehavior";
            else if ( dze.ToLower().Equals( "appliedtorefid" ) ) behaviorName = "appliedto_behavior";
            else if ( dze.ToLower().Equals( "earningsid" ) ) behaviorName = "earningsbehavior";
            else if ( dze.ToLower().Equals( "lineid" ) ) behaviorName = "linebehavior";
            else if ( dze.ToLower().Equals( "shiptoname" ) ) behaviorName = "shiptobehavior";
            else if ( dze.ToLower().Equals( "noteid" ) ) behaviorName = "notebehavior";
            else if ( dze.ToLower().Equals( "contactid" ) ) behaviorName = "contactbehavior";

            for ( int index = 0; index < maxCount; ++index )
                dzc.Wb( behaviorName + "#" + ( index + 1 ), behavior );
        }

        /// <summary>
        /// Uses the same mapping as J, but returns "" for unknown keys, and "contactid" has no
        /// branch here, so it also gives "". h treats "" as a signal to write no behaviors.
        /// </summary>
        protected internal string C( string lineKey )
        {
            string behaviorName = "";

            if ( lineKey.ToLower().Equals( "itemlineid" ) ||
                lineKey.ToLower().Equals( "lineitemid" ) ) behaviorName = "item_behavior";
            else if ( lineKey.ToLower().Equals( "expenselineid" ) ) behaviorName = "expensebehavior";
            else if ( lineKey.ToLower().Equals( "appliedtorefid" ) ) behaviorName = "appliedto_behavior";
            else if ( lineKey.ToLower().Equals( "earningsid" ) ) behaviorName = "earningsbehavior";
            else if ( lineKey.ToLower().Equals( "lineid" ) ) behaviorName = "linebehavior";
            else if ( lineKey.ToLower().Equals( "shiptoname" ) ) behaviorName = "shiptobehavior";
            else if ( lineKey.ToLower().Equals( "noteid" ) ) behaviorName = "notebehavior";

            return behaviorName;
        }

        /// <summary>
        /// Example: "80-1|5" sets id to "80-1", stores "5" in O and writes "5" under the dze name.
        /// Parts after the second are ignored. Without a "|", O keeps whatever value it had before.
        /// </summary>
        protected internal void P( string id )
        {
            string[] parts = dLp.fV( id, "|" );

            dzc.Wb( "id", parts[ 0 ] );
            if ( parts.Length <= 1 )
                return;

            O = parts[ 1 ];

            dzc.Wb( dze, O );
        }

        /// <summary>
        /// Gives the column descriptions that V(rEY, dsr) and g walk for a table.
        /// </summary>
        protected internal static dXU[] I( rEY input, string table )
        {
            return dHq.T( input, table );
        }

        protected internal static dYK e( rEY input, string table )
        {
            return dHq.D( input, table );
        }

		/// <summary>
		/// Maps a numeric type code to a property type name. Example: n(7) gives "decimal", and any
		/// code not listed, such as 99, gives "string".
		/// </summary>
		public static string n(int dataType)
		{
			string typeName = "string";
			if (dataType == 8)
			{
				typeName = "double";
			}
			else if (dataType == 7)
			{
				typeName = "decimal";
			}
			else if (dataType == 3)
			{
				typeName = "boolean";
			}
			else if (dataType == 17)
			{
				typeName = "time";
			}
			else if (dataType == 5)
			{
				typeName = "date";
			}
			else if (dataType == 6)
			{
				typeName = "datetime";
			}
			else if (dataType == 11)
			{
				typeName = "integer";
			}
			else if (dataType == 12)
			{
				typeName = "long";
			}
			else
			{
				typeName = "string";
			}

			return typeName;
		}

        /// <summary>
        /// The object type comes from listtype if it is given; otherwise it is "List" when v is
        /// "List", and "Txn" for every other v.
        /// </summary>
        protected internal void V( rEY input, dsr schema )
        {
            if ( !dLp.ST( W.Ni( "listtype" ) ) )
                dzc.Wb( "objecttype", W.Ni( "listtype" ) );
            else if ( v.Equals( "List" ) )
                dzc.Wb( "objecttype", "List" );
            else
                dzc.Wb( "objecttype", "Txn" );

            dzc.Wb( "objectname", y );

            // The column list comes from the table named by the query input, so only that table's
            // columns can become properties.
            string tableName = ( ( dFo ) W.Nc( "query" ) ).r().o();
            dXU[] columns = I( W, tableName );

            rHK inputs = input.OH();

            rst collections = new rst();

            int i;
            for ( i = 0; i < inputs.NZ( "qbcollections" ); ++i )
                collections.Add( inputs.Wp( "qbcollections", i ) );

            // The default single "" keeps the aggregate loop valid when no aggregatecolumns are
            // given.
            string[] aggregates = new string[ 1 ] { "" };
            if ( !dLp.ST( input.Ni( "aggregatecolumns" ) ) )
                aggregates = dLp.fV( input.Ni( "aggregatecolumns" ), "," );

            dXU column;
            for ( i = 0; i < columns.Length; ++i )
            {
                column = columns[ i ];
                string columnName = column.n();
                string propertyType = n( column.J() );
                // The first input check uses the raw column name, but the value count and values
                // are read under the name after D is applied with "#". Columns for which qK is
                // true are skipped.
                columnName = D( columnName, "#", "" );
                if ( inputs.NZ( column.n() ) != 0 && !column.qK() )
                {
                    for ( int valueIndex = 0; valueIndex < inputs.NZ( columnName ); ++valueIndex )
                    {
                        string propertyName = columnName;
                        int index;
                        // A column listed in aggregatecolumns is typed "aggregate", overriding its
                        // data type. Names ending in "Aggregate" also go through D with
                        // "Aggregate" and "Ret".
                        for ( index = 0; index < aggregates.Length; ++index )
                        {
                            if ( aggregates[ index ].Equals( columnName ) )
                            {
                                propertyType = "aggregate";
                                if ( columnName.EndsWith( "Aggregate" ) )
                                    propertyName = D( columnName, "Aggregate", "Ret" );
                            }
                        }

                        // Only the first collection whose name starts the column name is applied.
                        // The collection part is given a 1-based position: the second value of a
                        // column becomes collection#2.
                        for ( index = 0; index < collections.h(); ++index )
                        {
                            string collection = ( string ) collections.X( index );
                            if ( columnName.StartsWith( collection ) )
                            {
                                propertyName = D( columnName, collection, collection + "#" + ( valueIndex + 1 ) );
                                break;
                            }
                        }

                        string value = inputs.Wp( columnName, valueIndex );
                        dzc.Wb( "property#", propertyName );
                        dzc.Wb( "propertytype#", propertyType );
                        // Date values are written through J(string) in yyyy-MM-dd form, datetime
                        // values through V(string), and every other type as given.
                        if ( propertyType.Equals( "date" ) )
                            dzc.Wb( "propertyvalue#", J( value ) );
                        else if ( propertyType.Equals( "datetime" ) )
                            dzc.Wb( "propertyvalue#", V( value ) );
                        else
                            dzc.Wb( "propertyvalue#", value );
                    }
                }
            }
        }

        /// <summary>
        /// Writes one output row per row in j, copying the row's contents into a new row from
        /// W.OK() cast to rHt. When v is "List" or "Transaction", the listid or txnid value is also
        /// written as id.
        /// </summary>
        public void C()
        {
            string[] renames = new string[ 0 ];
            if ( !dLp.ST( W.Ni( "renameoutputs" ) ) )
                renames = dLp.fw( W.Ni( "renameoutputs" ), ',' );

            // The connection setting read through raZ.L, or raZ.f when it is not set, decides
            // whether custom fields are written as JSON or XML.
            string format = dzd.jp( raZ.L );
            if ( dLp.ST( format ) )
                format = raZ.f;

            for ( int rowIndex = 0; rowIndex < j.h(); ++rowIndex )
            {
                rEa result = ( rEa ) j.X( rowIndex );
                rEa output = ( ( rHt ) W.OK() ).e();
                output.e( result.D() );
                if ( !dLp.ST( output.X( "customfield_name", 1 ) ) )
                    WriteCustomFields( output, "customfield_name", format );

                if ( v.Equals( "List" ) )
                {
                    string listId = output.C( "listid" );
                    if ( !dLp.ST( listId ) )
                        W.Ws( "id", listId );
                }
                else if ( v.Equals( "Transaction" ) )
                {
                    string txnId = output.C( "txnid" );
                    if ( !dLp.ST( txnId ) )
                        W.Ws( "id", txnId );
                }

                // renameoutputs is read as old,new pairs: "a,b,c,d" writes b with the value of a
                // and d with the value of c.
                for ( int index = 0; index < renames.Length; index += 2 )
                    W.Ws( renames[ index + 1 ], W.OK().Ny( renames[ index ] ) );

                W.Oy();
            }
        }

		/// <summary>
		/// Writes each row in j flat, except for the list columns, which are nested into their
		/// child table's XML. Example: a child with R "Lines" and K "LinesXml", holding one list
		/// column with two values, gives LinesXml as "&lt;Lines&gt;" around two "  &lt;Row&gt;"
		/// blocks. Needs g to have filled l first.
		/// </summary>
		public void V()
		{
            rsJ<string> listColumns = new rsJ<string>();
			
			for (int index = 0; index < l.h(); ++index)
			{
				PV child = (PV) l.X(index);
				rsX enumerator = child.C.r();
				while (enumerator.QE())
					listColumns.Add((string) enumerator.Qx());
			}

            for (int rowIndex = 0; rowIndex < j.h(); ++rowIndex)
			{
				rEa result = (rEa) j.X(rowIndex);
				string format = dzd.jp(raZ.L);
				if (dLp.ST(format))
					format = raZ.f;

                // maxCount, the largest value count over all names, sets how many Row blocks each
                // child can receive.
                rst names = result.o("*");
				int maxCount = 0;
				for (int index = 0; index < names.h(); ++index)
				{
					if (result.F((string) names.F(index)) > maxCount)
						maxCount = result.F((string) names.F(index));
				}

				int nameCount = names.h();
				int nameIndex = 0;
				while (nameIndex < nameCount)
				{
					string name = (string) names.F(nameIndex);
					// List columns are left out here; they are written in the nested pass below.
					if (!listColumns.Contains((object) name))
					{
						if (v.Equals("List"))
						{
							if (name.Equals("listid"))
								W.Ws("id", result.C(name));
						}
						else if (v.Equals("Transaction"))
						{
							if (name.Equals("txnid"))
								W.Ws("id", result.C(name));
						}
						
						// customfield_name is expanded into customfields. Other names are written
						// with their first value only.
						if (name.Equals("customfield_name"))
							WriteCustomFields(result, name, format);
						else
						    W.Ws(name, result.X(name, 1));
					}

					++nameIndex;
				}

				int listColumnCount = listColumns.J();

                for ( int valueIndex = 1; valueIndex <= maxCount; ++valueIndex )
				{
					int columnIndex = 0;
					while (columnIndex < listColumnCount)
					{
						string columnName = listColumns.I(columnIndex);

						// Only values that exist at this position and are not empty become
						// elements.
						if (result.F(columnName) >= valueIndex)
						{
							string value = result.X(columnName, valueIndex);
							if (!dLp.ST(value))
							{
								string elementName = columnName;
								// The first child whose C holds the name takes the value, under
								// the name mapped in C.
								for ( int childIndex = 0; childIndex < l.h(); ++childIndex )
								{
									PV child = ( PV ) l.X( childIndex );
									if (child.C.ContainsKey((object) elementName))
									{
										elementName = (string) child.C.h(elementName);
										AppendElement(child.W, elementName, value);
										break;
									}
								}
							}
						}

						++columnIndex;
					}

                    // Each child that gathered elements for this value index closes them into one
                    // Row block. A child with nothing for this index gets no Row.
                    for ( int childIndex = 0; childIndex < l.h(); ++childIndex )
					{
						PV child = (PV) l.X(childIndex);
						if (child.W.J() > 0)
						{
							child.g.OQ("  <Row>\r\n" + (object) child.W + "  </Row>\r\n");
							child.W.I(0);
						}
					}
				} // for ( int valueIndex = 1; valueIndex <= maxCount; ++valueIndex )

                // A child with no rows writes nothing, so its K output stays unset for that row.
                for ( int childIndex = 0; childIndex < l.h(); ++childIndex )
				{
					PV child = (PV) l.X(childIndex);
					if (child.g.J() > 0)
					{
						W.Ws(child.K, "<" + child.R + ">\r\n" + (object) child.g + "</" + child.R + ">");
						child.g.I(0);
					}
				}

				W.Oy();
			}
		}

        /// <summary>
        /// Writes the rows whose lineKey value matches O, or all rows while O is empty. With
        /// lastOnly, only the last row of j is checked. Returns the rows@next value of a row that
        /// has no id value, but only if no row was written; each written row sets the result back
        /// to "".
        /// </summary>
        public string A( string lineKey, bool lastOnly )
        {
            string format = dzd.jp( raZ.L );
            if ( dLp.ST( format ) )
                format = raZ.f;

            string nextPage = "";
            bool written = false;
            int index = 0;
            if ( lastOnly && j.h() > 0 )
                index = j.h() - 1;

            for ( ; index < j.h(); ++index )
            {
                rEa result = ( rEa ) j.X( index );
                if ( O.Equals( "" ) || result.C( lineKey ).Equals( O ) )
                {
                    rEa output = ( ( rHt ) W.OK() ).e();
                    output.e( result.D() );
                    string idName = "";
                    // The id column is chosen in this order: id, then txnid, then listid.
                    if ( !dLp.ST( output.C( "id" ) ) )
                        idName = "id";
                    else if ( !dLp.ST( output.C( "txnid" ) ) )
                        idName = "txnid";
                    else if (!dLp.ST( output.C( "listid" ) ) )
                        idName = "listid";

                    // Writes the plain id under the B() prefix, and a composite "id|linevalue"
                    // under id in the shape P splits. Example: for BillPaymentCheck with id 10 and
                    // line value 3, BillPaymentid is 10 and id is "10|3".
                    if (!dLp.ST( idName ) && !dLp.ST( lineKey ) && !dLp.ST( output.C( lineKey ) ) )
                    {
                        W.Ws( B() + "id", output.C( idName ) );
                        W.Ws( "id", output.C( idName ) + "|" + output.C( lineKey ) );
                    }

                    // The custom fields are read from result rather than from the copied output
                    // row.
                    if (!dLp.ST( output.X( "customfield_name", 1 ) ) )
                        WriteCustomFields( result, "customfield_name", format );

                    // Rows without an id value are not written.
                    if (!dLp.ST( output.C( idName ) ) )
                    {
                        W.Oy();
                        nextPage = "";
                        written = true;
                    }
                    else if ( !written )
                        nextPage = output.C( "rows@next" );
                }
            }

            return nextPage;
        }

        /// <summary>
        /// Writes one output row per lineKey value of each row in j. Each row only needs to match
        /// O, or O must be empty. Example: txnid T with line values L1 and L2, while O is empty,
        /// gives two rows with ids "T|L1" and "T|L2". Columns with one value repeat on every line;
        /// others take the value at that line's position.
        /// </summary>
        public void B(string lineKey)
        {
            for ( int rowIndex = 0; rowIndex < j.h(); ++rowIndex )
            {
                rEa result = (rEa) j.X(rowIndex);
                rst names = result.o("*");
                int lineIndex = 1;
                while (lineIndex <= result.F(lineKey))
                {
                    if (O.Equals("") || result.X(lineKey, lineIndex).Equals(O))
                    {
                        for (int index = 0; index < names.h(); ++index)
                        {
                            string name = (string) names.F(index);
                            if (name.Equals("id") || name.Equals("txnid") || name.Equals("listid"))
                            {
                                W.Ws(B() + "id", (object) result.C(name));
                                W.Ws("id", (object) (result.C(name) + "|" + result.X(lineKey, lineIndex)));
                            }
                            else if (result.F(name) == 1)
                                W.Ws(name, (object) result.C(name));
                            else
                                W.Ws(name, (object) result.X(name, lineIndex));
                        }
                        W.Oy();
                    }
                    ++lineIndex;
                }
            }
        }

		/// <summary>
		/// The value passes through dLp.Sx and the name is used as given. The four-space indent
		/// nests the element inside the two-space Row block built in V().
		/// </summary>
		private void AppendElement(roC builder, string name, string value)
		{
			builder.OQ("    <" + name + ">" + dLp.Sx(value) + "</" + name + ">\r\n");
		}

		/// <summary>
		/// Reads startdate and enddate through dpb.T and writes them as yyyy-MM-dd under
		/// starttxndate and endtxndate. An input that is not given leaves its parameter unset.
		/// </summary>
		public void e(rHK parameters)
		{
			if (!dLp.ST(W.Ni("startdate")))
				parameters.Wb("starttxndate", dpb.T(W.Ni("startdate")).z("yyyy-MM-dd"));

			if (!dLp.ST(W.Ni("enddate")))
				parameters.Wb("endtxndate", dpb.T(W.Ni("enddate")).z("yyyy-MM-dd"));
		}

		/// <summary>
		/// Child descriptors are built only when childtables is not empty and has as many entries
		/// as aggregatecolumns. deleteabsentlines is written whenever either input is given, and is
		/// "" if the counts differ. Example: childtables "A,B" and aggregatecolumns "AX,BX", with
		/// only AX given, gives "A,".
		/// </summary>
		public void g(dsr schema)
		{
			if (!dLp.ST(W.Ni("aggregatecolumns")) || !dLp.ST(W.Ni("childtables")))
			{
                string tablesWithLines = "";
				string[] aggregateColumns = dLp.fV(W.Ni("aggregatecolumns"), ",");
				string[] childTables = dLp.fV(W.Ni("childtables"), ",");
				string[] childLineKeys = dLp.fV(W.Ni("childlinekeys"), ",");
				if (childTables.Length > 0 && aggregateColumns.Length == childTables.Length)
				{
					for (int index = 0; index < childTables.Length; ++index)
					{
                        PV child = new PV();
						child.R = childTables[index];
						child.K = aggregateColumns[index];
						child.m = childLineKeys[index];
						dXU[] columns = I(W, child.R);
						for (int columnIndex = 0; columnIndex < columns.Length; ++columnIndex)
						{
							dXU column = columns[columnIndex];
							string columnName = column.n();
							string isList = column.T("islist");
							// Only the exact text "true" marks a list column.
							if (!dLp.ST(isList) && isList.Equals("true"))
								child.C.e(columnName.ToLower(), columnName);
						}
						// When the aggregate input has content, its lines are loaded into dzc by
						// h, and dzc.OL is then called with the aggregate name.
						string lines = W.Ni(child.K);
						if (!dLp.ST(lines))
						{
							tablesWithLines = tablesWithLines + child.R + ",";
							h(child.R, child.K, lines, child.m);
							dzc.OL(child.K);
						}

						l.Add(child);
					}
				}

				dzc.Wb("deleteabsentlines", tablesWithLines);
			}
		}

		/// <summary>
		/// Pairs customfield_name and customfield_value by their shared 1-based position. JSON
		/// output is "name:value" pairs passed through dLp.So, joined with ", " and wrapped in
		/// braces. XML output is one CustomField element per pair; the name is written as given and
		/// the value goes through dLp.Sx.
		/// </summary>
		private void WriteCustomFields(rEa result, string name, string format)
		{
            roC fields = new roC();

            int index = 1;
			while (index <= result.F(name))
			{
				string fieldName = result.X(name, index);
				string fieldValue = result.X("customfield_value", index);
				if (ron.A(format, "JSON"))
				{
					if (index > 1)
						fields.OQ(", ");
					fields.OQ(string.Format("{0}:{1}", (object)dLp.So(fieldName), (object)dLp.So(fieldValue)));
				}
				else
					fields.OQ("<CustomField><Name>" + fieldName + "</Name><Value>" + dLp.Sx(fieldValue) + "</Value></CustomField>");
				++index;
			}
			if (ron.A(format, "JSON"))
				W.Ws("customfields", "{" + (object) fields + "}");
			else
				W.Ws("customfields", (object) fields.ToString());
		}

        /// <summary>
        /// Reads a custom fields input and adds numbered name and value entries under nameKey# and
        /// valueKey#. An input that is not given adds nothing. In JSON, an empty name still adds
        /// its value entry. In XML, an empty name skips both entries, and any exception becomes a
        /// 500 error.
        /// </summary>
        protected internal void F( rHK parameters, rEY input, string inputName, string elementName, string nameKey, string valueKey, string format )
        {
            string fields = input.Ni( inputName );
            if (dLp.ST(fields))
                return;

            if ( ron.A( format, "JSON" ) )
            {
                dra json = new dra();
                json.h( fields );
                json.Y( "/json/" );
                int count = json.h();

                string fieldValue;
                for ( int index = 1; index < count + 1; ++index )
                {
                    json.Y( "/json/[" + index + "]" );
                    string fieldName = json.F();
                    if ( !dLp.ST( fieldName ) )
                        parameters.Wb( nameKey + "#", StripQuotes( dLp.Sa( fieldName ) ) );

                    fieldValue = json.I();
                    if ( dLp.ST( fieldValue ) )
                        parameters.Wb( valueKey + "#", "" );
                    else
                        parameters.Wb( valueKey + "#", StripQuotes( dLp.Sa( fieldValue ) ) );
                }
            }
            else
            {
                drC xml = new drC();
                // Wrapping the input in Item gives a single root element even when it lists
                // several sibling elements.
                xml.z( "<Item>" + fields + "</Item>" );
                xml.l( "/" );
                int count = xml.Y();
                try
                {
                    string fieldValue;
                    string fieldName;
                    for ( int index = 1; index < count + 1; ++index )
                    {
                        xml.l( "/Item/" + elementName + "[" + index + "]/Name" );
                        fieldName = xml.z();
                        if ( !dLp.ST( fieldName ) )
                            parameters.Wb( nameKey + "#", dLp.SK( fieldName ) );
                        else
                            continue;

                        xml.l( "/Item/" + elementName + "[" + index + "]/Value" );
                        fieldValue = xml.z();
                        if ( dLp.ST( fieldValue ) )
                            parameters.Wb( valueKey + "#", "" );
                        else
                            parameters.Wb( valueKey + "#", dLp.SK( fieldValue ) );
                    }
                }
                catch ( Exception )
                {
                    throw nqq.C( "500", "The custom fields have an invalid format.");
                }
            }
        }

		/// <summary>
		/// When the text begins with '"' and its last '"' is the final character, ron.m is applied
		/// from 1 to Length - 1. A lone '"' also meets this test.
		/// </summary>
		private string StripQuotes(string text)
		{
            string result = text;
			if (!dLp.ST(text) && text.IndexOf('"') == 0 && (text.LastIndexOf('"') == text.Length - 1))
				result = ron.m(text, 1, text.Length - 1);

			return result;
		}

        /// <summary>
        /// Loads each Row under the table root into dzc through LH, writing each child element's
        /// name and value at the 0-based row index. When C gives a behavior name for the line key,
        /// the row is marked UPDATE if it contains the line key and ADD if not. Example: with
        /// ItemLineID, a row holding ItemLineID gets item_behavior UPDATE. Any failure becomes a
        /// 500 error naming inputName.
        /// </summary>
        protected internal void h( string tableName, string inputName, string lines, string lineKey )
        {
            drC xml = new drC();
            xml.z( lines );
            // Both sides are lowercased, so the line key matches element names regardless of case.
            lineKey = lineKey.ToLower();
            string behaviorName = C( lineKey );
            try
            {
                string path = "/" + tableName;
                xml.l( path );
                // Adding 1 lets both loops run over the 1-based positions 1 to Y inclusive.
                int rowCount = xml.Y() + 1;
                for ( int rowIndex = 1; rowIndex < rowCount; ++rowIndex )
                {
                    xml.l( path + "/Row[" + rowIndex + "]" );
                    int columnCount = xml.Y() + 1;
                    bool hasLineKey = false;
                    for ( int columnIndex = 1; columnIndex < columnCount; ++columnIndex )
                    {
                        xml.l( path + "/Row[" + rowIndex + "]/[" + columnIndex + "]" );
                        dzc.LH( xml.e(), dLp.SK( xml.z() ), rowIndex - 1 );
                        if ( xml.e().ToLower().Equals( lineKey ) )
                            hasLineKey = true;
                    }
                    if ( !behaviorName.Equals( "" ) )
                    {
                        if ( hasLineKey )
                            dzc.LH( behaviorName, "UPDATE", rowIndex - 1 );
                        else
                            dzc.LH( behaviorName, "ADD", rowIndex - 1 );
                    }
                }
            }
            catch ( Exception )
            {
                throw nqq.C( "500", "The input for {0} could not be parsed.", ( object ) inputName );
            }
        }

		/// <summary>
		/// Gives the prefix for the plain-id output in A and B(string). Example: CreditCardCharge
		/// becomes CCCharge, so the output is CCChargeid. Other names pass through unchanged.
		/// </summary>
		protected internal string B()
		{
			string entityName = y;
            if ( y.Equals( "BillPaymentCheck" ) || y.Equals( "BillPaymentCreditCard" ) )
				entityName = "BillPayment";
			else if (y.Equals("CreditCardCredit"))
				entityName = "CCCredit";
			else if (y.Equals("CreditCardCharge"))
				entityName = "CCCharge";

			return entityName;
		}

        /// <summary>
        /// When oldValue fails the dLp.ST test, text is returned unchanged; otherwise the result
        /// comes from dLp.b.
        /// </summary>
        public string D( string text, string oldValue, string newValue )
        {
            if ( dLp.ST( oldValue ) )
                return text;

            return dLp.b( text, oldValue, newValue );
        }

        /// <summary>
        /// Reads value with dateParser and formats it as yyyy-MM-dd; V(string) below uses the empty
        /// format instead.
        /// </summary>
        protected internal string J( string value )
        {
            return dateParser.q( value ).z( "yyyy-MM-dd" );
        }

        protected internal string V( string value )
        {
            return dateParser.q( value ).z( "" );
        }

    } // class raM
} // namespace rqo160w
