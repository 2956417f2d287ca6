/*
 * Presents one table's row changes from a downloaded MySQL binlog as a forward-only result set.
 * The constructor builds the column descriptors: the table-map columns, then a log_pos column,
 * then a deleted-flag column if any expected field is hidden. SetBinlogPosition supplies the dump
 * parameters that the first MoveNext uses. MoveNext runs a state machine: it has the provider
 * download the binlog, reads events until it finds a rows event for the target table, steps
 * through that event's rows, and follows rotate events to the next file. GetColumnValue reads the
 * current row through ConvertValue, and Close releases the reader.
 */
using System;

namespace QueryEngine
{
	// The result set of MySQL/MariaDB CDC row events.
	internal class CdcResultSet : DbConnection2
	{
		private int serverId;                               // Input of SYS_COM_BINLOG_DUMP.
		private string binlogFileName;                      // Input of SYS_COM_BINLOG_DUMP.
		private int binlogPosition;                         // Input of SYS_COM_BINLOG_DUMP.
		private BinlogReader binlogReader;                  // Reader of the downloaded binlog file.
		private TypedList<object[]> rows;                   // Rows in the current rows event.
		private int rowCursor;                              // Cursor of the rows in the current rows event.
		private MySqlDataProvider provider;
		/// <summary>
		/// MoveNext matches the table map's table name against GetColumnName and its database name
		/// against GetTableName.
		/// </summary>
		private QueryField tableField;
		private ExtendedDescriptor[] columns;
		private string cdcKey;                              // Log file and position of the current rows event.
		private bool isDeleted;                             // Is the current rows event a delete?
		/// <summary>
		/// Goes up by one on the first row of each rows event and on each later advance, so it
		/// counts every row handed out.
		/// </summary>
		private int rowsRead;
		/// <summary>
		/// For each table-map column, this holds the index of the first expected field whose
		/// display name matches. ConvertValue uses it to index into the row data.
		/// </summary>
		private int[] columnMap;
		private object eventTime;

		// Build the CDC key from the binlog file name and position.
		public static string BuildCdcKey(string b, string c) {
			// Example: ("f1", "120") gives "mysql_cdc,f1,120".
			string d = "mysql_cdc," + b + "," + c;
			return d;
		}

		// Split a CDC key into its parts.
		public static string[] SplitFields(string b) {
			string[] c = StringUtil2.L(b, ","); 

			return c;
		}

		private int state = 1;                              // 1: download binlog,
		                                                    // 2: read next rows event,
		                                                    // 3: deliver rows,
		                                                    // 4: end.
		private string downloadFolder = StringUtil.i();
		private bool hasDeletedColumn = false;
		private SqlDialect2 dialect = new DefaultValueConverter();
		private ValueConverter3 converter = new ValueConverter3();

		#region Constructors
		public CdcResultSet(MySqlDataProvider mysqlCDCAction, QueryField mysqlBinlogResultSetMeta,
		                  ColumnMetadata[] rowEventTableMapMeta,
		                  ColumnMetadata[] rowEventExpectFieldMeta) {
			#region Precheck whether the deleted flag column is requested
			// A single hidden expected field is enough to add the deleted-flag column.
			for (int index = 0; index < rowEventExpectFieldMeta.Length; index++) {
				if (rowEventExpectFieldMeta[index].IsHidden()) {
					hasDeletedColumn = true;
					break;
				}
			}
			// Example: with 5 table-map columns the result has 7 columns (log_pos at 5, deleted
			// flag at 6) with the flag, or 6 without it.
			int numCol = hasDeletedColumn
			             ? rowEventTableMapMeta.Length + 2
			             : rowEventTableMapMeta.Length + 1;
			#endregion

			#region Generate the column descriptors
			ExtendedDescriptor[] descriptors = new ExtendedDescriptor[numCol];
			ColumnMetadata meta;
			// The table-map metadata must not be empty, or reading element 0 throws.
			int maxOrdinal = rowEventTableMapMeta[0].GetOrdinal();
			columnMap = new int[rowEventTableMapMeta.Length];

			for (int col = 0; col < rowEventTableMapMeta.Length; col++) {
				meta = rowEventTableMapMeta[col];
				int dataType = meta.GetSystemType();
				int length = meta.GetMaxLength();
				// Type 3 becomes type 12, sized by the field size, so ConvertValue handles these
				// columns in its case-12 branch.
				if (dataType == 3) {
					dataType = 12;
					length = meta.GetFieldSize();
				}
				descriptors[col] = new ExtendedDescriptor(meta.GetOrdinal(),
				                          meta.GetName(),
				                          meta.GetQualifier(),
				                          meta.GetSchemaName(),
				                          meta.GetSchemaName(),
				                          meta.GetDisplayName(),
				                          meta.GetDisplayName(),
				                          dataType,
				                          meta.GetScale(),
				                          length,
				                          meta.GetFieldSize(),
				                          meta.GetStoreIndex(),
				                          false,
				                          false,
				                          false,
				                          true,
				                          false,
				                          false,
				                          false,
				                          meta.GetStoreTypeName(),
				                          meta.GetCollationName(),
				                          NameValueHelper.ToPairList(meta)
				                         );

				// Tracks the largest ordinal, so log_pos and the deleted flag get ordinals after
				// every table column.
				maxOrdinal = meta.GetOrdinal() > maxOrdinal ? meta.GetOrdinal() : maxOrdinal;

				for (int ii = 0; ii < rowEventExpectFieldMeta.Length; ii++) {
					if (StringUtil.Qn(rowEventExpectFieldMeta[ii].GetDisplayName(),
					                  meta.GetDisplayName())) {
						columnMap[col] = ii;
						break;
					}
				}
			}

			// The log_pos column borrows its table identity from the first column. Its value is
			// the cdcKey string, which ConvertValue returns before any type switch.
			descriptors[rowEventTableMapMeta.Length] = new ExtendedDescriptor(maxOrdinal + 1, rowEventTableMapMeta[0].GetName(),
			    rowEventTableMapMeta[0].GetQualifier(), rowEventTableMapMeta[0].GetSchemaName(),
			    rowEventTableMapMeta[0].GetSchemaName(), "log_pos", "log_pos", 16, 0, 10,
			    0, 0, false, false, false, true, false, false, false,
			    "", null, null);

			// The flag column's value is isDeleted, which ConvertValue returns for the last index.
			if (hasDeletedColumn) {
				descriptors[rowEventTableMapMeta.Length + 1] =
				    new ExtendedDescriptor(maxOrdinal + 2,
				rowEventTableMapMeta[0].GetName(),
				rowEventTableMapMeta[0].GetQualifier(),
				rowEventTableMapMeta[0].GetSchemaName(), rowEventTableMapMeta[0].GetSchemaName(),
				"_cdatasync_deleted",
				"_cdatasync_deleted", 3,
				0,
				5,
				0,
				0,
				false,
				false,
				false,
				true,
				false,
				false,
				false,
				"",
				null,
				null
				);
			}

			this.columns = descriptors;
			#endregion

			this.provider = mysqlCDCAction;
			tableField = mysqlBinlogResultSetMeta;
		}

		public void SetBinlogPosition(int serverId, String filename, int nextPos) {
			this.serverId = serverId;
			binlogFileName = filename;
			binlogPosition = nextPos;
		}
		#endregion

		#region Result set methods
		public bool IsAtEnd() {
			bool b = false;
			return b;
		}

		public bool MoveNext() {
			bool b;
			if (state == 1) {
				// A stored position above 4 means the reader resumes there. Otherwise it is opened
				// with -1.
				bool resume = binlogPosition > 4;
				SessionContext session = new SessionContext(SqlText.g("SYS_COM_BINLOG_DUMP"), 4);
				ConnectionHandle request = new QueryInfo(null, session);
				DataValueCollection parameters = new DataValueCollection();
				parameters.Add(new DataValue("server_id", 11, serverId));
				parameters.Add(new DataValue("binlog_filename", 16, binlogFileName));
				parameters.Add(new DataValue("binlog_pos", 11, binlogPosition));
				parameters.Add(new DataValue("download_folder", 16, downloadFolder));
				DbConnection2 dump = null;
				try {
					// The dump query only fetches the file into downloadFolder. Its own result is
					// never read and is closed in the finally block, whether the call succeeds or
					// fails.
					dump = provider.ExecuteQuery(request, parameters, 0);
				} catch (Exception ex) {
					string[] args = new string[] {
						StringUtil.vb(ex),
						"" + serverId,
						binlogFileName,
						"" + binlogPosition,
						downloadFolder
					};
					// Wraps any failure together with every dump parameter, so the message shows
					// what was requested.
					throw new SinkException("[MySQLCDCResultSet]",
					    StringUtil.mw("Failed to call SYS_COM_BINLOG_DUMP, error: {0}. Parameters: server_id={1}, binlog_filename={2}, binlog_pos={3}, download_folder={4}.", args),
					    ex);
				} finally {
					if (dump != null) {
						dump.Close();
					}
				}
				binlogReader = new BinlogReader();
				binlogReader.Open(StringUtil.R(downloadFolder, binlogFileName), resume ? binlogPosition : -1);
				// Enables rows events, which the loop below depends on.
				binlogReader.SetReadRowEvents(true);
				state = 2;
			}

			if (state == 2) {
				BinlogEvent evt;
				while ((evt = binlogReader.NextEvent()) != null) {
					if (evt is RowsEvent) {
						TableMapEvent tableMap = binlogReader.GetTableMap();
						// A rows event for another table is passed over without reading its body.
						if (!(tableMap.TableName.Equals(tableField.GetColumnName())
						      && tableMap.DatabaseName.Equals(tableField.GetTableName()))) {
							binlogReader.SkipEventTail();
							continue;
						}
						// The body is read only after the table matches, which fills Rows and
						// UpdatedRows on the event.
						binlogReader.ReadRowsBody();
						RowsEvent rowsEvent = (RowsEvent)evt;
						switch (rowsEvent.EventType) {
							case 20:
							case 23:
							case 30:
								isDeleted = false;
								rows = rowsEvent.Rows;
								// The event timestamp is in seconds and is scaled to milliseconds.
								// Example: 12 becomes the string "12000".
								eventTime = DateTimeValue.t("" + (rowsEvent.Timestamp * 1000L), "UNIXMILIS");
								break;
							case 21:
							case 24:
							case 31:
								isDeleted = false;
								// This group takes its rows from UpdatedRows, not Rows.
								rows = rowsEvent.UpdatedRows;
								eventTime = DateTimeValue.t("" + (rowsEvent.Timestamp * 1000L), "UNIXMILIS");
								break;
							case 22:
							case 25:
							case 32:
								if (!hasDeletedColumn) {
									// When there is no deleted-flag column, this continue goes to
									// the next event in the while loop, so rows of this group are
									// dropped.
									continue;
								}
								isDeleted = true;
								rows = rowsEvent.Rows;
								eventTime = DateTimeValue.t("" + (rowsEvent.Timestamp * 1000L), "UNIXMILIS");
								break;
							default:
								throw new SinkException("[MySQLCDCResultSet]", "The type of ROW_EVENT is unknown.");
						}
						// Skip empty rows events.
						if (rows == null || rows.CountItems() == 0) {
							continue;
						}
						// The key records where this event ends in the file, so each row of the
						// event shares the same log_pos value.
						cdcKey = BuildCdcKey(binlogFileName, StringUtil.cd(binlogReader.GetEventEnd()));
						rowCursor = 0;
						rowsRead++;
						state = 3;
						// The first row, at cursor 0, is ready on this call. Later calls advance
						// through state 3.
						return true;
					}
					if (evt is RotateEvent) {
						binlogReader.Close();
						// Hands the current file's path to StringUtil.cx before moving on to the
						// next file name.
						StringUtil.cx(StringUtil.R(downloadFolder, binlogFileName));
						RotateEvent rotate = (RotateEvent)evt;
						binlogFileName = rotate.NextFileName;
						// Setting 4 makes the next download open the new file without a start
						// position, because resume needs a value above 4.
						binlogPosition = 4;
						state = 1;
						if (provider != null) {
							provider.LogInfo("This is a ROTATE_EVENT, will download the next binlog file: " + rotate.NextFileName, 2);
						}
						// Each rotation adds one level of recursion, which downloads and reads the
						// next file.
						return MoveNext();
					}
				}
				// When the reader has no more events, the result set ends. State 4 falls through
				// to the false return.
				state = 4;
			}

			if (state == 3) {
				// Example: for 3 rows, the cursor goes 0, 1, 2. At 2 (equal to 3 - 1) control goes
				// back to state 2 to find the next rows event.
				if (rowCursor == rows.CountItems() - 1) {
					state = 2;
					b = MoveNext();
				}
				else {
					rowCursor++;
					rowsRead++;
					b = true;
				}
			}
			else {
				b = false;
			}
			return b;
		}

		/// <summary>
		/// Always returns false, whatever count is passed. The end is signalled only by MoveNext
		/// returning false.
		/// </summary>
		public bool IsAtEnd(int lastCount) {
			bool b = false;
			return b;
		}

		/// <summary>
		/// The reader exists only after the first download, so closing earlier does nothing.
		/// </summary>
		public void Close() {
			bool b = binlogReader == null;
			if (!b) {
				binlogReader.Close();
				StringUtil.cx(StringUtil.R(downloadFolder, binlogFileName));
			}
		}
		#endregion

		#region Metadata
		public ColumnMetadata[] GetColumns() {
			ColumnMetadata[] b = columns;
			return b;
		}
		#endregion

		#region Column values
		public object GetColumnValue(int OQS) {
			// Passes the descriptor's type, so the type rewrite done in the constructor decides
			// the conversion branch.
			object b1 = ConvertValue(OQS, columns[OQS].GetSystemType());
			return b1;
		}

		#endregion

		#region Column values - Refine
		// Field value refiner.
		public object ConvertValue(int i, int jdbcDataType) {
			object b2 = null;
			// The trailing synthetic columns are served from per-event state before the row is
			// touched.
			if (hasDeletedColumn) {
				if (i == columns.Length - 1) {
					return isDeleted;
				}
				if (i == columns.Length - 2) {
					return cdcKey;
				}
			}
			else if (i == columns.Length - 1) {
				return cdcKey;
			}

			#region Retrieve object via column type...
			// An index at or beyond the row's length yields null.
			if (i >= rows.GetAt(rowCursor).Length) {
				return null;
			}
			int type;
			type = columnMap[i];
			object xo = rows.GetAt(rowCursor)[type];
			if (xo == null) {
				return null;
			}

			switch (jdbcDataType) {
				case 2:
					b2 = converter.ToByte(xo, 0);
					break;
				case 10:
					b2 = (short)converter.ToInt32(xo, 0);
					break;
				case 11:
					b2 = converter.ToInt32(xo, 0);
					break;
				case 12:
					// A byte array is read most significant byte first. Example: {0x01, 0x02}
					// gives (1 << 8) + 2 = 258.
					if (xo is byte[]) {
						byte[] m = (byte[])xo;
						long v = 0L;
						for(int i1 = m.Length - 1, j = 0; i1 >= 0; i1-- , j++){
							v += (long)m[i1] << (j * 8);
						}
						b2 = v;
					}
					else b2 = converter.ToInt64(xo, 0L);
					break;
				case 7:
				case 21:
					b2 = converter.ToDecimal(xo, 0m);
					break;
				case 15:
					b2 = converter.ToSingle(xo, 0f);
					break;
				case 8:
					b2 = converter.ToDouble(xo, 0d);
					break;
				case 16:
					if (xo is byte[]) {
						b2 = StringUtil.vr((byte[])xo);
					} else {
						b2 = converter.ToText(xo, null);
					}
					break;
				case 1:
					if (xo is byte[]) {
						b2 = xo;
					} else if (xo is string) {
						b2 = StringUtil.vO((String)xo);
					} else {
						b2 = converter.ToBytes(xo, null);
					}
					break;
				case 17:
					// The value must be a TimeValue2, or the cast throws. Days and IsNegative are
					// not passed on.
					TimeValue2 anVSleepTime;
					anVSleepTime = (TimeValue2)xo;
					TimeValue eea = TimeValue.FromComponents(anVSleepTime.Hours,
					                            anVSleepTime.Minutes, anVSleepTime.Seconds, anVSleepTime.Fraction);
					b2 = eea;
					break;
				case 5:
					// A DateTimeParts value uses only year, month and day. An int value is taken
					// as a year and becomes January 1 of that year.
					if (xo is DateTimeParts) {
						DateTimeParts agb = (DateTimeParts)xo;
						DateTimeValue kRV = new DateTimeValue(agb.Year, agb.Month, agb.Day);
						kRV.QC(1);
						b2 = kRV;
					}
					else if (xo is int) {
						DateTimeValue kRV = new DateTimeValue((int)xo, 1, 1);
						kRV.QC(1);
						b2 = kRV;
					}
					else {
						b2 = converter.ToDateTimeValue(xo, null);
					}
					break;
				case 6:
					if (xo is DateTimeParts) {
						DateTimeParts agb = (DateTimeParts)xo;
						DateTimeValue kOU = new DateTimeValue(agb.Year, agb.Month, agb.Day, agb.Hour, agb.Minute,
						                  agb.Second, agb.Microseconds);
						kOU.k(kOU.Ft());
						b2 = kOU;
					} else if (xo is UnixTimestamp) {
						UnixTimestamp twl = (UnixTimestamp)xo;
						// A fixed base is added to seconds times 10,000,000 and milliseconds times
						// 10,000. Example: Seconds=1, Milliseconds=5 adds 10,050,000 to the base.
						long mmga = 621355968000000000L;
						long gg = 10000L;
						b2 = new DateTimeValue(mmga + twl.Seconds * 1000L * gg + twl.Milliseconds * gg);
					} else {
						b2 = converter.ToDateTimeValue(xo, null);
					}
					break;
				case 3:
					b2 = converter.ToBoolean(xo, false);
					break;
				default:
					// Types with no branch of their own are returned as stored.
					b2 = xo;
					break;
			}
			#endregion
			return b2;
		}
		#endregion

		// Return the number of columns.
		public int GetColumnCount() {
			int h = columns.Length;
			return h;
		}

		// Get the number of rows read.
		public int GetRowsRead() {
			int b = rowsRead;
			return b;
		}

		/// <summary>
		/// Does nothing with the sink, and unlike Close() it leaves the reader open.
		/// </summary>
		public void Close(IStateSink sink) {

		}

		// Time of the current rows event.
		public object GetEventTime() {
			// Set from the most recent rows event handed out. It stays null until the first one.
			object b = eventTime;
			return b;
		}
	}
}
