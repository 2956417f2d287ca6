/*
 * Serves rows from a ResultList through an integer cursor and converts column values on request.
 * The cursor starts at -1. Seek places it, HasNextRow steps it down and HasPreviousRow steps it
 * up, each within the bounds lstResults.d() sets. getValue reads the object at the cursor and
 * returns it unchanged unless a different type is asked for; otherwise it converts its string form
 * with readers[columnIndex]. After Rewind drops the list, value reads return null.
 */
namespace DataProvider
{
using System;

internal class CachedResultSet : ColumnFilteringAccessor {

		/// <summary>
		/// Null with the fetch-size constructor and after Rewind; each method that reads it treats
		/// null as no rows.
		/// </summary>
		private ResultList<TypeMappingList> lstResults;
		/// <summary>
		/// -1 means no row is positioned; GetCount returns this value directly.
		/// </summary>
		private int cursor = -1;
		/// <summary>
		/// Only reported by GetCurrentIndex; -1 unless set.
		/// </summary>
		private int fetchSize = -1;

		public CachedResultSet (IDatabaseEx inStmt, ConnectionSettings5[] columnMd, ResultList<TypeMappingList> results)
			: base (inStmt, null)
		{
			base.columns = columnMd;
			lstResults = results;	
		}

		/// <summary>
		/// Starts with no columns and no result list, so GetDepth is 0 and value reads return null.
		/// </summary>
		public CachedResultSet (IDatabaseEx inStmt, int inFetchSize)
			: base (inStmt, null)
		{
			base.columns = new ConnectionSettings5[0];
			fetchSize = inFetchSize;
		}

		public void Reset ()
		{
			BuildReaders();
		}

		public override int GetDepth()
		{
			int iNumResultSets;

			if (lstResults == null)
			{
				iNumResultSets = 0;
			}
			else
			{
				iNumResultSets = lstResults.d();
			}
			return iNumResultSets;
		}

		public override bool HasNextRow()
		{
			bool bRet;

			// Stops once the cursor reaches 0 or is below it.
			if (cursor <= 0)
			{
				bRet = false;
			}
			else
			{
				// Moving to the next row lowers the cursor: after Seek(2), calls return true
				// (cursor 1), then true (cursor 0), then false.
				cursor--;
				bRet = true;
			}
			return bRet;
		}

		public override bool HasPreviousRow()
		{
			bool advance;

			if (lstResults == null)
			{
				advance = false;
			}
			else if (cursor == (lstResults.d() - 1))
			{
				advance = false;
			}
			else
			{
				cursor++;
				advance = true;
			}
			return advance;
		}

		public override bool Seek(int inRow)
		{
			// Rows within the result list count as valid, and the cursor moves to the row.
			bool valid = (lstResults != null && inRow >= 0 && inRow < lstResults.d());
			if (valid)
			{
				cursor = inRow;
			}

			return valid;
		}

		public override void Rewind()
		{
			// rewound comes from the base. The list and cursor are cleared before base.Rewind
			// runs, and a call while rewound does nothing.
			if (!rewound)
			{
				cursor = -1;
				lstResults = null;

				base.Rewind ();
			}
		}

        public override ConnectionSettings5[] GetColumns()
        {
            ConnectionSettings5[] _retValue = base.columns;
			return _retValue;
		}

        public override object GetRawValue(int pos)
        {
            // -99 means no conversion, and -1 means the scale is taken from the column.
            return getValue(pos, -99, -1);
        }

        public override object GetNestedValue(int pos, int _type)
        {
		    return getValue (pos, _type, -1);
        }

		public override int GetColumnCount ()
		{
			// Uses the column metadata, so no current row is needed; none is left after a rewind.
			return base.columns != null ? base.columns.Length : 0;
		}

		public override int GetCurrentIndex ()
		{
            // Returns the fetch size, not the cursor.
            int _rseCounts = fetchSize;
		    return _rseCounts;
		}

		public override void Accept (IConnectionHandler mcsc)
		{
		}

		public override int GetCount ()
		{
			return cursor;
		}

        public void SetKnownRowCount(int inFetchSize)
        {
            fetchSize = inFetchSize;
        }

        private object getValue(int columnIndex, int colType, int scale)
        {
            object retValue;

            if (lstResults == null)
            {
                retValue = null;
            }
            else
            {
                object _temp = lstResults.K(cursor).q(columnIndex);

                if (_temp != null)
                {
                    ConnectionSettings5 cmd = base.columns[columnIndex];

                    // convert only if a datatype other than the column's is requested
                    if ((colType == -99) || (colType == base.columns[columnIndex].GetPort()))
                    {
                        retValue = _temp;
                    }
                    else
                    {
                        int coltype = colType;
                        switch (coltype)
                        {
                            // Need to specify scale for those get types that don't take a scale
                            case 7:
                            case 8:
                            case 15:
                            {
                                if (scale == -1)
                                {
                                    // For these requested types, an unset scale is replaced by the
                                    // column's GetPoolSize value.
                                    scale = cmd.GetPoolSize();
                                }
                                break ;
                            }
                            default:
                                break;
                        }
                        try
                        {
                            // When StringUtil.tX returns true for the column's IsUnsigned
                            // property, a requested type that TypeCoercionRules accepts against
                            // the column's standard code is replaced by that code.
                            bool signed = StringUtil.tX(cmd.ResolveName("IsUnsigned"), false);
                            if (signed)
                            {
                                int sqtype = TypeCodeMapper.MapToStandard(cmd.GetPort());
                                if ((colType != cmd.GetPort()) && (TypeCoercionRules.MatchesTypeRule(colType, sqtype)))
                                    colType = sqtype;
                            }

                            // The reader gets the value's string form together with the target
                            // type and scale.
                            retValue = readers[columnIndex].ei(System.Convert.ToString(_temp), colType, scale);
                        }
                        catch (System.Exception e)
                        {
                            String s = System.Convert.ToString(_temp);
                            SqlBuilder msg = new SqlBuilder();
                            // With hideCustomerData set, the message leaves out the raw value and
                            // the inner exception.
                            if (hideCustomerData) msg.NM("Error obtaining value for column '" + cmd.GetPassword() + "'. ");
                            else msg.NM("Error obtaining value '" + s + "' for column '" + cmd.GetPassword() + "'. ");
                            msg.NM("Failed to convert  to datatype: '" + DataTypeNames.g(colType) + "'. The original datatype of the column is: '" + DataTypeNames.g(cmd.GetPort()) + "'.");
                            if (!hideCustomerData) msg.NM(" Original Exception: " + StringUtil.xB(e));
                            // For types ContainsColumn accepts, a failed conversion is logged when
                            // typeInfo is set and yields null instead of throwing.
                            if (ContainsColumn(colType))
                            {
                                if (typeInfo != null) {
                                  typeInfo.a(0, LogEntry.SqlResultSetLog, msg.ToString(), new object[0]);
                                }

                                retValue = null;
                            }
                            else if (hideCustomerData)
                            {
                                throw new DetailedException("ValueResultSet",msg.ToString());

                            } 
                            else
                            {
                                throw new DetailedException("ValueResultSet", msg.ToString(), e);
                            }
                        }
                    }
                }
                else
                {
                    retValue = _temp;
                }
            }

            return retValue;
        }
    }
}
