using System;
using System.Collections;

namespace calleVik {
	// Keeps the replication status table current and carries status rows over from older table layouts.
	internal class StatusTableManager {
		private Ew agent;
		private ww connection;
		// The preferred names of the database status tables.
		private tEh statusTable;
		private tEh backupTable;
		private Mbp settings;
		/**
		 * Carries the status row of a replication query from the backup status table into the current one.
		 * @param query The replicated query.
		 * @param source Replication Source.
		 * @param destination Replication Destination.
		 * @return 1 if a status row was written; otherwise 0.
		 */
		public int Upgrade(tEi query, string source, string destination) {
			// Stays 0 when no backup table exists or it holds no row for this query; each
			// successful Save sets it to 1.
			int num = 0;
			StatusRow row;

			// Find the EVDEFEN_SYNC_STATUS table (current or otherwise).
			StatusFormat status = this.Find(this.statusTable);
			// A null result covers both a missing table and a table whose columns match no known
			// layout; either way it counts as absent.
			if (status == null) {
				// Try for the EVDEFEN_SYNC_STATUS_BACKUP table if the preferred wasn't found.
				StatusFormat backup = this.Find(this.backupTable);
				if (backup != null) {
					try {
						row = backup.FindRow(query, source, destination);
					} catch (Exception ex) {
						throw new Exception("Unable to query the status table.", ex);
					}
					if (row != null) {
						try {
							// status is null on this path, so Save creates the table in the latest
							// layout before inserting the row.
							num = this.Save(status, row, query, source, destination); // Create the table and insert the status row.
						} catch (Exception ex) {
							throw new Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", ex);
						}
					}
				}
			} else {
				// A current table is never renamed; rows are only carried over from a backup left
				// by an earlier upgrade.
				if (status.IsLatest()) {
					// If the table is current (already the latest version).
					StatusFormat backup = this.Find(this.backupTable);
					if (backup != null) {
						try {
							// Get the old status from the backup table.
							row = backup.FindRow(query, source, destination);
						} catch (Exception ex2) {
							throw new Exception("Unable to query the status table.", ex2);
						}
						if (row != null) {
							try {
								// The current table may already hold a row for this query, so Save
								// looks it up and chooses between update and insert.
								num = this.Save(status, row, query, source, destination); // Insert or update the status row.
							} catch (Exception ex2) {
								throw new Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", ex2);
							}
						}
					}
				} else {
					// If the preferred EVDEFEN_SYNC_STATUS table is out-of-date (not latest version).

					// If the old EVDEFEN_SYNC_STATUS_BACKUP table also exists, delete it.
					StatusFormat backup = this.Find(this.backupTable);
					if (backup != null) {
						// Any earlier backup is dropped first so the rename into the backup name
						// has no existing table in the way; its rows are lost.
						backup.Drop();
						backup = null;
					}

					// Rename the "EVDEFEN_SYNC_STATUS" table to "EVDEFEN_SYNC_STATUS_BACKUP".
					try {
						// Backup throws if the table is already the latest, so this branch relies
						// on IsLatest having returned false above.
						backup = this.Backup(status);
						// Clearing status makes the later Save treat the current table as absent,
						// so it creates the table in the latest layout and inserts the carried row
						// instead of updating the renamed one.
						status = null;
					} catch (Exception ex) {
						throw new Exception("Failed to backup the old status row.", ex);
					}

					// Get the status row that needs to be carried over.
					try {
						row = backup.FindRow(query, source, destination);
					} catch (Exception ex) {
						throw new Exception("Unable to query the status table.", ex);
					}

					// Create the new status table and insert the status row.
					if (row != null) {
						try {
							num = this.Save(status, row, query, source, destination);
						} catch (Exception ex) {
							throw new Exception("Unable to update the 'EVDEFEN_SYNC_STATUS' table.", ex);
						}
					}
				}
			}

			// Returns 0 or 1.
			return num;
		}

		/**
		 * Checks whether the status table exists in an older layout and needs an upgrade.
		 */
		public bool NeedsUpgrade() {
			// Find the EVDEFEN_SYNC_STATUS table.
			StatusFormat status = this.Find(this.statusTable);
			// A missing or unrecognised table reports false, because Find returns null for both.
			bool result = status != null && !status.IsLatest();
			return result;
		}

		// The latest status table layout.
		internal static StatusFormat Latest() {
			// Formats is ordered latest first, so index 0 is always the current layout; adding a
			// newer layout means putting it at the front, which makes every other layout's
			// IsLatest return false.
			return StatusTableManager.Formats[0];
		}

		// Find the layout of the given status table; null if the table doesn't exist or no layout matches.
		private StatusFormat Find(tEh table) {
			tzK[] columns;
			try {
				// Any failure reading the column list, such as a missing table, is treated as "no
				// table" rather than raised.
				columns = this.connection.D(table.W(), table.Q(), table.F(), null);
			} catch (Exception) {
				return null;
			}
			StatusFormat result = null;
			StatusFormat[] formats = StatusTableManager.Formats;
			for (int i = 0; i < formats.Length; i++) {
				StatusFormat format = formats[i];
				// Layouts are tried latest first and the first match wins, so two layouts with the
				// same column set would resolve to the newer one.
				if (format.Matches(columns)) {
					// The returned layout is a fresh instance bound to this table; the shared
					// instances in Formats hold no connection.
					result = format.Create(this.agent, this.connection, table, this.settings);
					break;
				}
			}
			return result;
		}

		// Write the status row into the EVDEFEN_SYNC_STATUS table.
		private int Save(StatusFormat format, StatusRow row, tEi query, string source, string destination) {
			// If the table isn't yet created
			if (format == null) {
				// Only the latest layout is ever created, and it is bound to the current table
				// name, never to the backup name.
				format = StatusTableManager.Latest().Create(this.agent, this.connection, this.statusTable, this.settings);
				format.CreateTable();
				format.Insert(row);
			} else {
				// Already up-to-date: update or insert the status information
				if (format.IsLatest()) {
					// If the status is already recorded, update it.
					if (format.FindRow(query, source, destination) != null) {
						// FindRow is run against the current table here, so a row carried from the
						// backup replaces one already recorded for the same key.
						format.Update(row);
					} else {
						// Otherwise, insert new status.
						format.Insert(row);
					}
				} else {
					// Rows are only written into a latest-layout table; older layouts have no
					// Insert or Update of their own.
					throw new Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table is not the latest version.");
				}
			}
			// Every path that gets here has written exactly one row, so the result is 1.
			return 1;
		}

		// Rename the EVDEFEN_SYNC_STATUS to EVDEFEN_SYNC_STATUS_BACKUP
		private StatusFormat Backup(StatusFormat format) {
			// If the table isn't yet created
			if (format == null) {
				throw new Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table does not exist.");
			}

			// Already up-to-date
			if (format.IsLatest()) {
				throw new Exception("Internal error: The 'EVDEFEN_SYNC_STATUS' table is already the latest version.");
			}

			// Otherwise, rename the older table.
			Mbz.t(this.connection, this.statusTable, this.backupTable);
			// Bind the old layout to the renamed table.
			StatusFormat result = format.Create(this.agent, this.connection, this.backupTable, this.settings);
			return result;
		}


		// Preferred name of the EVDEFEN_SYNC_STATUS table.
		private static string StatusTableName = "EVDEFEN_SYNC_STATUS";

		// Preferred name of the EVDEFEN_SYNC_STATUS_BACKUP table.
		private static string BackupTableName = "EVDEFEN_SYNC_STATUS_BACKUP";

		// Known status table layouts, latest first.
		private static StatusFormat[] Formats = new StatusFormat[]{
			new StatusFormatV4(),
			new StatusFormatV3(),
			new StatusFormatV2(),
			new StatusFormatV1()
		};

		public StatusTableManager(Ew agent, ww conn, Mbp settings) {
			this.agent = agent;

			this.connection = conn;

			this.settings = settings;

			// Both tables share these two schema parts and differ only in name.
			string providerSchema = this.agent.lT();
			string databaseSchema = this.agent.ld();

			// The current replication status table (preferred EVDEFEN_SYNC_STATUS).
			this.statusTable = new tEh(providerSchema, databaseSchema, StatusTableManager.StatusTableName);

			// The previous replication status table (EVDEFEN_SYNC_STATUS_BACKUP).
			this.backupTable = new tEh(providerSchema, databaseSchema, StatusTableManager.BackupTableName);
		}
	}
	internal abstract class StatusFormat {

		// Whether this is the latest status table layout.
		public abstract bool IsLatest();

		// Compare the columns of this layout to the columns of an existing table.
		public abstract bool Matches(tzK[] columns);

		// Creates an instance of this layout bound to the given table.
		public abstract StatusFormat Create(Ew agent, ww conn, tEh table, Mbp settings);

		// Gets the value of the specified column of a status row.
		public abstract object GetValue(string colName, StatusRow row);

		// Creates an empty status log table.
		public virtual void CreateTable() {
		}

		// Removes/drops the status log table.
		public virtual void Drop() {
		}

		// Retrieves the current status row for the replication query specified.
		public virtual StatusRow FindRow(tEi query, string source, string destination) {
			StatusRow result = null;
			return result;
		}

		// Inserts a new status row for the replication queries.
		public virtual void Insert(StatusRow row) {
		}

		// Updates an existing status row for the replication queries.
		public virtual void Update(StatusRow row) {
		}

		protected internal static bool SameColumns(tzK[] columns, tzK[] other) {
			bool result;
			// Only names are compared; type, size and order are ignored, so a reordered table
			// still matches.
			if (columns.Length != other.Length) {
				result = false;
			} else {
				// Membership is checked one way only; with equal counts this is a set match unless
				// a name repeats.
				py names = new py(columns);
				int i;
				for (i = 0; i < columns.Length; i++) {
					if (!names.d(other[i].E())) {
						result = false;
						return result;
					}
				}
				result = true;
			}
			return result;
		}

		// Comma separated list of the column names.
		protected internal static string ColumnList(tzK[] columns) {
			ccQ list = new ccQ();
			for (int i = 0; i < columns.Length; i++) {
				// A separator goes before every name but the first: three columns give "A, B, C".
				if (list.g() > 0) {
					list.VD(", ");
				}
				list.VD(columns[i].E());
			}
			return list.ToString();
		}

		// Runs a query that returns at most one record.
		protected internal static object[] QuerySingle(ww conn, string cmd, MUS cmdParams) {
			hl command = null;
			dt reader = null;
			object[] result;
			try {
				command = conn.uy(new MUh(tEM.k(cmd), 1));
				reader = conn.jD(command, cmdParams, 0);
				// Reading a second record after copying the first makes a duplicate match fail
				// instead of picking one row at random.
				if (reader.rT()) {
					object[] array = new object[reader.rN().Length];
					for (int i = 0; i < array.Length; i++) {
						array[i] = reader.ru(i);
					}
					if (reader.rT()) {
						throw new Exception("More than one record retrieved from Server.");
					}
					result = array;
					return result;
				}
				// No record gives null, which callers read as "no status row".
				result = null;
			} finally {
				// Cleanup errors are swallowed so they cannot hide the error or the result of the
				// query itself.
				if (reader != null) {
					try {
						reader.rK();
					} catch (Exception) {
					}
				}
				if (command != null) {
					try {
						command.he();
					} catch (Exception) {
					}
				}
			}
			return result;
		}

		protected StatusFormat() {
		}
	}
	internal sealed class StatusFormatV1 : StatusFormat {
		// Common object references.
		private Ew agent;
		private ww connection;
		private tEh table;
		private Mbp settings;
		public override bool IsLatest() {
			bool result = StatusTableManager.Latest() is StatusFormatV1;
			return result;
		}

		// Compare the columns of the latest schema to the current schema.
		public override bool Matches(tzK[] columns) {
			return StatusFormat.SameColumns(StatusFormatV1.Columns, columns);
		}

		public override StatusFormat Create(Ew agent, ww conn, tEh table, Mbp settings) {
			StatusFormatV1 format = new StatusFormatV1();
			format.agent = agent;
			format.connection = conn;
			format.table = table;
			format.settings = settings;
			return format;
		}

		public override void Drop() {
			Mbz.U(this.connection, this.table, false);
		}

		// Get the status row of the specified query.
		public override StatusRow FindRow(tEi query, string source, string destination) {
			// This layout has no Source or Destination column, so rows are keyed only by table
			// name and those arguments are ignored.
			string cmdString = "SELECT {0} FROM {1} WHERE TableName = @p1";
			cmdString = Sh.ff(cmdString, new string[]{
				StatusFormat.ColumnList(StatusFormatV1.Columns),
				this.table.Y()
			});
			MUS cmdParams = new MUS();
			cmdParams.Add(new MUi("@p1", 16, query.NV().F()));
			object[] queryOutputs = StatusFormat.QuerySingle(this.connection, cmdString, cmdParams);
			StatusRow result;
			if (queryOutputs != null) {
				StatusRow tableRow = new StatusRow(StatusFormatV1.Columns, queryOutputs);
				tableRow.SetFormat(this);
				tableRow.SetQuery(query);
				result = tableRow;
			} else {
				result = null;
			}
			return result;
		}

		// Get the value of the specified column.
		public override object GetValue(string colName, StatusRow row) {
			string source;
			string destination;
			object result;
			// Values this layout never stored are computed from the query and agent, so a carried
			// row still fills every current column.
			if (colName.Equals("_id")) {
				source = tdO.s((hS) this.agent);
				destination = tdO.g((hS) this.agent);
				result = tdO.W(tdO.b(row.GetQuery()), source, destination);
			} else {
				if (colName.Equals("ReplicateId")) {
					result = tdO.b(row.GetQuery());
				} else {
					if (colName.Equals("Source")) {
						result = tdO.s((hS) this.agent);
					} else {
						if (colName.Equals("Destination")) {
							result = tdO.g((hS) this.agent);
						} else {
							if (colName.Equals("Query")) {
								result = StatusFormatV1.QueryText(row.GetQuery());
							} else {
								if (colName.Equals("LastModTime")) {
									// values follows the order of Columns: index 0 is TableName,
									// so 1 to 4 are the time, status and info fields.
									result = row.values[1];
								} else {
									if (colName.Equals("LastRunTime")) {
										result = row.values[2];
									} else {
										if (colName.Equals("Status")) {
											result = row.values[3];
										} else {
											if (colName.Equals("Info")) {
												result = row.values[4];
											} else {
												if (colName.Equals("AffectedRows")) {
													// This layout has no AffectedRows column, so the
													// count is read back out of the Info text.
													result = StatusFormatV1.AffectedRows((string) row.values[4]);
												} else {
													if (!colName.Equals("Other")) {
														throw new Exception("Unknown status table field.");
													}
													// This layout has no Other column; the carried row
													// gets null there.
													result = null;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		// This layout keeps the affected rows inside the Info message.
		private static int AffectedRows(string affected) {
			int result = 0;
			if (affected != null) {
				string str = "Records affected: ";
				// Example: "Done. Records affected: 42" gives 42; text without the marker gives 0.
				int num = affected.IndexOf(str);
				if (num > -1) {
					string input = ccS.O(affected, num + str.Length);
					// Parsing falls back to 0 when the text after the marker is not a number.
					result = Sh.KD(input, 0);
				}
			}
			return result;
		}

		// Extracts the query string into a readable format.
		private static string QueryText(tEi expr) {
			tEi copy = (tEi) expr.NP();
			// The copy is cleared of parameters so the stored text does not depend on their values
			// and the original query is left unchanged.
			copy.W(new tjl<tjF>());
			string result = tdO.a(tdO.I(copy)); // Return just the SQL string without parameters.
			return result;
		}

		// Statically define the status log table schema.
		private static tzK[] Columns = new tzK[]{
			new tzK(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null)
		};
	}
	internal sealed class StatusFormatV2 : StatusFormat {
		// Common object references.
		private Ew agent;
		private ww connection;
		private tEh table;
		private Mbp settings;
		public override bool IsLatest() {
			bool result = StatusTableManager.Latest() is StatusFormatV2;
			return result;
		}

		// Compare the columns of the latest schema to the current schema.
		public override bool Matches(tzK[] columns) {
			return StatusFormat.SameColumns(StatusFormatV2.Columns, columns);
		}

		public override StatusFormat Create(Ew agent, ww conn, tEh table, Mbp settings) {
			StatusFormatV2 format = new StatusFormatV2();
			format.agent = agent;
			format.connection = conn;
			format.table = table;
			format.settings = settings;
			return format;
		}

		// Remove the status table.
		public override void Drop() {
			Mbz.U(this.connection, this.table, false);
		}

		// Get the status row of the specified query.
		public override StatusRow FindRow(tEi query, string source, string destination) {
			// Keyed by table name like the first layout; source and destination are ignored.
			string cmdString = "SELECT {0} FROM {1} WHERE TableName = @p1";
			cmdString = Sh.ff(cmdString, new string[]{
				StatusFormat.ColumnList(StatusFormatV2.Columns),
				this.table.Y()
			});
			MUS cmdParams = new MUS();
			cmdParams.Add(new MUi("@p1", 16, query.NV().F()));
			object[] queryOutputs = StatusFormat.QuerySingle(this.connection, cmdString, cmdParams);
			StatusRow result;
			if (queryOutputs != null) {
				StatusRow tableRow = new StatusRow(StatusFormatV2.Columns, queryOutputs);
				tableRow.SetFormat(this);
				tableRow.SetQuery(query);
				result = tableRow;
			} else {
				result = null;
			}
			return result;
		}

		// Get the value of the specified column.
		public override object GetValue(string colName, StatusRow row) {
			object result;
			if (colName.Equals("_id")) {
				string aSource = tdO.s((hS) this.agent);
				string aDestination = tdO.g((hS) this.agent);
				result = tdO.W(tdO.b(row.GetQuery()), aSource, aDestination);
			} else {
				if (colName.Equals("ReplicateId")) {
					result = tdO.b(row.GetQuery());
				} else {
					if (colName.Equals("Source")) {
						result = tdO.s((hS) this.agent);
					} else {
						if (colName.Equals("Destination")) {
							result = tdO.g((hS) this.agent);
						} else {
							if (colName.Equals("Query")) {
								result = StatusFormatV2.QueryText(row.GetQuery());
							} else {
								if (colName.Equals("LastModTime")) {
									result = row.values[1];
								} else {
									if (colName.Equals("LastRunTime")) {
										result = row.values[2];
									} else {
										if (colName.Equals("Status")) {
											result = row.values[3];
										} else {
											if (colName.Equals("Info")) {
												result = row.values[4];
											} else {
												if (colName.Equals("AffectedRows")) {
													// This layout added AffectedRows as the sixth
													// column, so it is read directly rather than parsed
													// from Info.
													result = row.values[5];
												} else {
													if (!colName.Equals("Other")) {
														throw new Exception("Unknown status table field.");
													}
													result = null;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		// Extracts the query string into a readable format.
		private static string QueryText(tEi expr) {
			tEi copy = (tEi) expr.NP();
			copy.W(new tjl<tjF>());
			string result = tdO.a(tdO.I(copy)); // Return just the SQL string without parameters.
			return result;
		}

		// Statically define the status log table schema.
		private static tzK[] Columns = new tzK[]{
			new tzK(1, "", "", "", "", "TableName", null, 16, 250, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(2, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(3, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(4, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(5, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(6, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, (Hashtable)null)
		};
	}
	internal sealed class StatusFormatV3 : StatusFormat {
		// Common object references.
		private Ew agent;
		private ww connection;
		private Mbp settings;
		private tEh table;
		public override bool IsLatest() {
			bool result = StatusTableManager.Latest() is StatusFormatV3;
			return result;
		}

		// Compare the columns of the latest schema to the current schema.
		public override bool Matches(tzK[] columns) {
			return StatusFormat.SameColumns(StatusFormatV3.Columns, columns);
		}

		public override StatusFormat Create(Ew agent, ww conn, tEh table, Mbp settings) {
			StatusFormatV3 format = new StatusFormatV3();
			format.agent = agent;
			format.connection = conn;
			format.table = table;
			format.settings = settings;
			return format;
		}

		// Remove the status table.
		public override void Drop() {
			Mbz.U(this.connection, this.table, false);
		}

		// Get the status row of the specified query, source and destination.
		public override StatusRow FindRow(tEi query, string source, string destination) {
			string cmdString = "SELECT {0} FROM {1}";
			cmdString = Sh.ff(cmdString, new string[]{
				StatusFormat.ColumnList(StatusFormatV3.Columns),
				this.table.Y()
			});
			MUS cmdParams = new MUS();
			string queryText = StatusFormatV3.QueryText(query);
			// The filters widen with the arguments given: with both, a row without a destination
			// also matches; with only source, destination must be null; with neither, both must be
			// null.
			if (source != null && destination != null) {
				cmdString += " WHERE Query = @p1 AND Source = @p2 AND (Destination = @p3 OR Destination IS NULL)";
				cmdParams.Add(new MUi("p1", 16, queryText));
				cmdParams.Add(new MUi("p2", 16, source));
				cmdParams.Add(new MUi("p3", 16, destination));
			} else {
				if (source != null) {
					cmdString += " WHERE Query = @p1 AND Source = @p2 AND Destination IS NULL";
					cmdParams.Add(new MUi("p1", 16, queryText));
					cmdParams.Add(new MUi("p2", 16, source));
				} else {
					cmdString += " WHERE Query = @p1 AND Source IS NULL AND Destination IS NULL";
					cmdParams.Add(new MUi("p1", 16, queryText));
				}
			}
			object[] queryOutputs = StatusFormat.QuerySingle(this.connection, cmdString, cmdParams);
			StatusRow result;
			if (queryOutputs != null) {
				StatusRow tableRow = new StatusRow(StatusFormatV3.Columns, queryOutputs);
				tableRow.SetFormat(this);
				tableRow.SetQuery(query);
				result = tableRow;
			} else {
				result = null;
			}
			return result;
		}

		// Get the value of the specified column.
		public override object GetValue(string colName, StatusRow row) {
			object result;
			if (colName.Equals("_id")) {
				string aSource = tdO.s((hS) this.agent);
				string aDestination = tdO.g((hS) this.agent);
				result = tdO.W(tdO.b(row.GetQuery()), aSource, aDestination);
			} else {
				if (colName.Equals("ReplicateId")) {
					result = tdO.b(row.GetQuery());
				} else {
					if (colName.Equals("Source")) {
						result = row.values[0];
					} else {
						if (colName.Equals("Destination")) {
							// Rows that stored no destination take the agent's current
							// destination.
							if (row.values[1] != null) {
								result = row.values[1];
							} else {
								result = tdO.g((hS) this.agent);
							}
						} else {
							if (colName.Equals("Query")) {
								result = row.values[2];
							} else {
								if (colName.Equals("LastModTime")) {
									result = row.values[3];
								} else {
									if (colName.Equals("LastRunTime")) {
										result = row.values[4];
									} else {
										if (colName.Equals("Status")) {
											result = row.values[5];
										} else {
											if (colName.Equals("Info")) {
												result = row.values[6];
											} else {
												if (colName.Equals("AffectedRows")) {
													result = row.values[7];
												} else {
													if (!colName.Equals("Other")) {
														throw new Exception("Unknown status table field.");
													}
													// Other is the ninth column here, index 8.
													result = row.values[8];
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		// Extracts the query string into a readable format.
		private static string QueryText(tEi expr) {
			tEi copy = (tEi) expr.NP();
			copy.W(new tjl<tjF>());
			string result = tdO.a(tdO.I(copy)); // Return just the SQL string without parameters.
			return result;
		}

		// Statically define the status log table schema.
		private static tzK[] Columns = new tzK[]{
			new tzK(1, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(2, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(3, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(4, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(5, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(6, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(7, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(8, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(9, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null)
		};
	}
	internal sealed class StatusFormatV4 : StatusFormat {
		// Common object references.
		private Ew agent;
		private ww connection;
		private Mbp settings;
		private tEh table;
		public override bool IsLatest() {
			bool result = StatusTableManager.Latest() is StatusFormatV4;
			return result;
		}

		// Compare the columns of the latest schema to the current schema.
		public override bool Matches(tzK[] columns) {
			return StatusFormat.SameColumns(StatusFormatV4.Columns, columns);
		}

		public override StatusFormat Create(Ew agent, ww conn, tEh table, Mbp settings) {
			StatusFormatV4 format = new StatusFormatV4();
			format.agent = agent;
			format.connection = conn;
			format.table = table;
			format.settings = settings;
			return format;
		}

		// Creates an empty status log table.
		public override void CreateTable() {
			// Build the column definitions and create the table.
			tjl<tFt> columns = new tjl<tFt>();
			// The table is built from the same column list used for reading and writing, so the
			// three always agree.
			tzK[] array = StatusFormatV4.Columns;
			for (int i = 0; i < array.Length; i++) {
				tzK column = array[i];
				columns.Add(Mbz.U(column));
			}
			tFh create = new tFh((jb)null);
			create.v(columns);
			create.Tz(this.table);
			// The statement text is generated for SQLite regardless of the connection's own type.
			string cmdText = tjh.U("Sqlite").ti(create);
			hl command = null;
			dt reader = null;
			try {
				command = this.connection.uy(new MUh(tEM.k(cmdText), 1));
				reader = this.connection.jD(command, null, 0);
			} finally {
				if (reader != null) {
					try {
						reader.rK();
					} catch (Exception) {
					}
				}
				if (command != null) {
					try {
						command.he();
					} catch (Exception) {
					}
				}
			}
		}

		// Removes the status table.
		public override void Drop() {
			Mbz.U(this.connection, this.table, false);
		}

		// Get the status row of the specified query, looked up by ReplicateId or _id.
		public override StatusRow FindRow(tEi query, string source, string destination) {
			string cmdString = "SELECT {0} FROM {1} WHERE {2} = @p1";
			// The setting picks the key column: ReplicateId matches a query across any source and
			// destination, _id ties it to one pair.
			bool byReplicateId = Sh.Ki(this.settings.dki, "ReplicateId");
			tzK keyColumn = byReplicateId ? StatusFormatV4.Columns[1] : StatusFormatV4.Columns[0];
			cmdString = Sh.ff(cmdString, new string[]{
				StatusFormat.ColumnList(StatusFormatV4.Columns),
				this.table.Y(),
				keyColumn.E()
			});

			string replicateId = tdO.b(query);
			// _id is derived from the replicate id together with source and destination, so a
			// source or destination change gives a different key.
			string id = tdO.W(replicateId, source, destination);
			MUS cmdParams = new MUS();
			if (byReplicateId) {
				cmdParams.Add(new MUi("@p1", 16, replicateId));
			} else {
				cmdParams.Add(new MUi("@p1", 16, id));
			}
			object[] queryOutputs = StatusFormat.QuerySingle(this.connection, cmdString, cmdParams);
			StatusRow result;
			if (queryOutputs != null) {
				StatusRow tableRow = new StatusRow(StatusFormatV4.Columns, queryOutputs);
				tableRow.SetFormat(this);
				tableRow.SetQuery(query);
				result = tableRow;
			} else {
				result = null;
			}
			return result;
		}

		// Inserts a row into the log table.
		public override void Insert(StatusRow row) {
			tjl<tFU> columns = new tjl<tFU>();

			// Bound query parameters.
			MUS cmdParams = new MUS();
			int i = 0;
			while (i < StatusFormatV4.Columns.Length) {
				tzK column = StatusFormatV4.Columns[i];
				// Placeholders are numbered from 1 in column order, so the 11 columns use @p1 to
				// @p11.
				columns.Add(new tFz(column.E(), new tAc("@p" + (i + 1))));
				// Each value comes from the row's own layout through GetValue, which converts
				// older rows into the current columns.
				cmdParams.Add(new MUi("p" + (i + 1), column.R(), row.GetValue(column.E())));
				i++;
			}

			// Query base and builder information.
			tjh builder = tjh.U();
			builder.p(tjb.U);
			tnM insert = new tnM((jb)null);
			insert.Tz(this.table);
			insert.Te(columns);
			hl command = null;
			dt reader = null;
			try {
				MUh item = new MUh(tEM.k(builder.ti(insert)), 1);
				command = this.connection.uy(item);
				reader = this.connection.jD(command, cmdParams, 0);
			} finally {
				if (reader != null) {
					try {
						reader.rK();
					} catch (Exception) {
					}
				}
				if (command != null) {
					try {
						command.he();
					} catch (Exception) {
					}
				}
			}
		}

		// Updates a row of the log table.
		public override void Update(StatusRow row) {
			tjl<tFU> columns = new tjl<tFU>();

			// Bound query parameters.
			MUS cmdParams = new MUS();
			int i = 0;
			while (i < StatusFormatV4.Columns.Length) {
				tzK column = StatusFormatV4.Columns[i];
				columns.Add(new tFz(column.E(), new tAc("@p" + (i + 1))));
				cmdParams.Add(new MUi("p" + (i + 1), column.R(), row.GetValue(column.E())));
				i++;
			}

			// Query criterion.
			tFS wh = null;

			// Match the row by ReplicateId or by _id.
			tzK idColumn = StatusFormatV4.Columns[0]; // _id
			tzK replicateIdColumn = StatusFormatV4.Columns[1]; // ReplicateId
			if (Sh.Ki(this.settings.dki, "ReplicateId")) {
				// The key parameter takes the next free number after the column values; with 11
				// columns it is @p12.
				wh = new tFS(new tFz(replicateIdColumn.E()), thr.Equal, new tAc("@p" + (cmdParams.O() + 1)));
				cmdParams.Add(new MUi("p" + (cmdParams.O() + 1), replicateIdColumn.R(), row.GetValue(replicateIdColumn.E())));
			} else {
				wh = new tFS(new tFz(idColumn.E()), thr.Equal, new tAc("@p" + (cmdParams.O() + 1)));
				cmdParams.Add(new MUi("p" + (cmdParams.O() + 1), idColumn.R(), row.GetValue(idColumn.E())));
			}

			// Query base and builder information.
			tjh builder = tjh.U();
			builder.p(tjb.U);
			tEl update = new tEl((jb)null);
			update.Tz(this.table);
			update.Te(columns);
			update.TL(wh);
			hl command = null;
			dt reader = null;
			try {
				MUh item = new MUh(tEM.k(builder.ti(update)), 1);
				command = this.connection.uy(item);
				reader = this.connection.jD(command, cmdParams, 0);
			} finally {
				if (reader != null) {
					try {
						reader.rK();
					} catch (Exception) {
					}
				}
				if (command != null) {
					try {
						command.he();
					} catch (Exception) {
					}
				}
			}
		}

		// Gets the value of the stated column.
		public override object GetValue(string colName, StatusRow row) {
			// The values order must match Columns above; index 0 is _id and index 10 is Other.
			if (colName.Equals("_id")) {
				return row.values[0];
			}
			if (colName.Equals("ReplicateId")) {
				return row.values[1];
			}

			// Replication source and destination.
			if (colName.Equals("Source")) {
				return row.values[2];
			}
			if (colName.Equals("Destination")) {
				return row.values[3];
			}

			// Replicated query.
			if (colName.Equals("Query")) {
				return row.values[4];
			}

			// Last modified and run times.
			if (colName.Equals("LastModTime")) {
				return row.values[5];
			}
			if (colName.Equals("LastRunTime")) {
				return row.values[6];
			}

			// Status of the last execution.
			if (colName.Equals("Status")) {
				return row.values[7];
			}

			// Status messages.
			if (colName.Equals("Info")) {
				return row.values[8];
			}

			// AffectedRows of the last execution.
			if (colName.Equals("AffectedRows")) {
				return row.values[9];
			}

			if (colName.Equals("Other")) {
				return row.values[10];
			}

			// Unknown column
			throw new Exception("Unknown status table field.");
		}

		// Statically creates the status log table schema.
		protected internal static tzK[] Columns = new tzK[]{
			new tzK(1, "", "", "", "", "_id", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(2, "", "", "", "", "ReplicateId", null, 16, 255, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(3, "", "", "", "", "Source", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(4, "", "", "", "", "Destination", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(5, "", "", "", "", "Query", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(6, "", "", "", "", "LastModTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(7, "", "", "", "", "LastRunTime", null, 6, 20, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(8, "", "", "", "", "Status", null, 16, 1, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(9, "", "", "", "", "Info", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(10, "", "", "", "", "AffectedRows", null, 11, 11, 10, 0, false, false, false, true, true, false, false, null, null, (Hashtable)null),
			new tzK(11, "", "", "", "", "Other", null, 16, 4000, -1, -1, false, false, false, true, true, false, false, null, null, (Hashtable)null)
		};
	}
	/// <summary>
	/// Holds one record as read, in its layout's column order; the layout attached by SetFormat
	/// maps column names onto it.
	/// </summary>
	internal sealed class StatusRow {
		protected internal tzK[] columns;
		protected internal object[] values;
		private tEi query;
		private StatusFormat format;
		public StatusRow(tzK[] cols, object[] record) {
			this.columns = cols;
			this.values = record;
		}

		public void SetQuery(tEi query) {
			this.query = query;
		}

		public tEi GetQuery() {
			tEi result = this.query;
			return result;
		}

		public void SetFormat(StatusFormat format) {
			this.format = format;
		}

		public object GetValue(string colName) {
			// SetFormat must be called first; the layout decides how each name is read or
			// computed.
			object result = this.format.GetValue(colName, this);
			return result;
		}
	}
}
