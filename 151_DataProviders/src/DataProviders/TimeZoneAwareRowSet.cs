/*
 * Returns column values of the current row from a Thrift row set, converted to a requested type
 * code. Both constructors read the ServerTimeZone setting once, derive an offset suffix from it
 * with GetTimeZoneOffset and get a converter from Ec.G. GetValue looks at whichever typed vector
 * is set on the column and returns null for null entries. It returns the raw element when the
 * source and target codes match, and otherwise passes the value as text to converter.oJ. String
 * values with source code 6 get the offset suffix before conversion.
 */
using System;
using EvdeFen.ODBCm;
using EvdeFen.Thrift;

namespace DataProviders
{
    using EvdeFen.Sql;
    
    internal class TimeZoneAwareRowSet : ResultSetBase {
        
        /// <summary>
        /// Raw setting; GetValue compares it with LOCAL again to pick the conversion path for
        /// target code 6.
        /// </summary>
        private readonly string serverTimeZone;
        
        /// <summary>
        /// Suffix from GetTimeZoneOffset, appended to string values whose source type code is 6.
        /// </summary>
        private readonly string offsetSuffix;
        
        private readonly Ec converter;

        public TimeZoneAwareRowSet(ExecuteCommand command, TTableSchema schema, TRowSet rowSet, NameResolver nameResolver, DatabaseContext connection) : 
                base(command, schema, rowSet, nameResolver, connection) {
            this.serverTimeZone = connection.LL("ServerTimeZone");
            this.offsetSuffix = GetTimeZoneOffset(this.serverTimeZone);
            this.converter = Ec.G(connection);
        }
        
        public TimeZoneAwareRowSet(ExecuteCommand command, TTableSchema schema, TRowSet rowSet, TOperationHandle handle, 
                ISessionContext session, int fetchSize, int rowLimit, NameResolver nameResolver, DatabaseContext connection) : 
                base(command, schema, rowSet, handle, session, fetchSize, rowLimit, nameResolver, connection) {
            this.serverTimeZone = connection.LL("ServerTimeZone");
            this.offsetSuffix = GetTimeZoneOffset(this.serverTimeZone);
            this.converter = Ec.G(connection);
        }
        
        /// <summary>
        /// Only LOCAL gives an empty suffix; UTC and any other value, including null, give +00:00.
        /// </summary>
        public static string GetTimeZoneOffset(string timeZone) {
            string offset;
            if ((KeywordValidator.QO(timeZone, "UTC") == true)) {
                offset = "+00:00";
            }
            else {
                if ((KeywordValidator.QO(timeZone, "LOCAL") == true)) {
                    offset = "";
                }
                else {
                    offset = "+00:00";
                }
            }
            return offset;
        }
        
        /// <summary>
        /// A targetType of -99 means the column's own type code. String vectors are checked first
        /// and then the other vector kinds in a fixed order; a column with none of them set throws.
        /// </summary>
        public override object GetValue(int columnIndex, int targetType) {
            TColumn column = this.currentRowSet.O()[columnIndex];
            object value;
            int sourceType = this.columns[columnIndex].VE();
            if ((targetType == -99)) {
                targetType = sourceType;
            }
            if ((column.__isset.stringVal == true)) {
                TStringColumn stringColumn = column.K();
                // The null check runs before any conversion, so a null entry returns null for
                // every target type.
                if ((ResultSetBase.IsNull(rowIndex, stringColumn.j()) == true)) {
                    return null;
                }
                value = stringColumn.X()[rowIndex];
                // With ServerTimeZone UTC, a code 6 value v becomes v+00:00 before conversion;
                // with LOCAL it is left unchanged.
                if ((sourceType == 6)) {
                    value = (string)value + offsetSuffix;
                }
                else if ((sourceType == 5) && (targetType == 5 || targetType == 6)) {
                    // DateTime.Parse uses the current culture, and SpecifyKind only marks the
                    // result as UTC without shifting its clock value.
                    System.DateTime dateTime = System.DateTime.Parse(value.ToString());
                    dateTime = System.DateTime.SpecifyKind(dateTime, System.DateTimeKind.Utc);
                    return dateTime;
                }
                
                // For target code 6, LOCAL sends the text to ConfigStore.m; other zones call oJ
                // with 6 as the second argument instead of ResolveLength.
                if ((targetType == 6)) {
                    if ((KeywordValidator.QO(serverTimeZone, "LOCAL") == true)) {
                        return ConfigStore.m((string)value);
                    }
                    else {
                        return converter.oJ(value.ToString(), 6, this.columns[columnIndex].VS());
                    }
                }
                else {
                    return converter.oJ(value.ToString(), ResolveLength(targetType, columnIndex), this.columns[columnIndex].VS());
                }
            }
            else {
							if ((column.__isset.binaryVal == true)){
								if((ResultSetBase.IsNull(rowIndex,column.T().Q()) == true)){
									return null;
								} else if ((this.columns[columnIndex].VE() == targetType)){
									return column.T().m()[rowIndex];
								} else {
									// A binary value whose type codes differ is decoded as UTF-8
									// text before conversion.
									value = System.Text.Encoding.UTF8.GetString(column.T().m()[rowIndex]);
								}
							} else if ((column.__isset.boolVal == true)){
								if((ResultSetBase.IsNull(rowIndex,column.v().O()) == true)){
									return null;
								} else if ((this.columns[columnIndex].VE() == targetType)){
									return column.v().W()[rowIndex];
								} else {
									value = column.v().W()[rowIndex];
								}
							} else if ((column.__isset.byteVal == true)){
								if((ResultSetBase.IsNull(rowIndex,column.e().Q()) == true)){
									return null;
								} else if ((this.columns[columnIndex].VE() == targetType)){
									return column.e().K()[rowIndex];
								} else {
									value = column.e().K()[rowIndex];
								}
							} else if ((column.__isset.doubleVal == true)){
								if((ResultSetBase.IsNull(rowIndex,column.s().D()) == true)){
									return null;
								} else if((this.columns[columnIndex].VE() == 8) && (this.columns[columnIndex].VE() == targetType)){
									return column.s().h()[rowIndex];
								} else {
									value = column.s().h()[rowIndex];
								}
							} else if ((column.__isset.i16Val == true)){
								if((ResultSetBase.IsNull(rowIndex,column.F().C()) == true)){
									return null;
								} else if ((this.columns[columnIndex].VE() == targetType)){
									return column.F().e()[rowIndex];
								} else {
									value = column.F().e()[rowIndex];
								}
							} else if ((column.__isset.i32Val == true)){
								if((ResultSetBase.IsNull(rowIndex,column.i().B()) == true)){
									return null;
								} else if ((this.columns[columnIndex].VE() == targetType)){
									return column.i().v()[rowIndex];
								} else {
									value = column.i().v()[rowIndex];
								}
							} else if ((column.__isset.i64Val == true)){
								if((ResultSetBase.IsNull(rowIndex,column.N().N()) == true)){
									return null;
								} else if ((this.columns[columnIndex].VE() == targetType)){
									return column.N().e()[rowIndex];
								} else {
									value = column.N().e()[rowIndex];
								}
							} else {
								// The message names the column's type code so that the missing
								// vector kind can be traced.
								throw new NotSupportedException2("ResultSet", String.Concat("It doesn\'t support the data type [",System.Convert.ToString(this.columns[columnIndex].VE()),"]."));
							}
							// value.ToString() formats numbers with the current culture and turns
							// a bool true into the text True before oJ receives it.
							return converter.oJ(value.ToString(), ResolveLength(targetType, columnIndex), this.columns[columnIndex].VS());
						}
        }
    }
}
