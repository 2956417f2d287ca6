using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;

namespace App.Networking
{
	/// <summary>
	/// 
	///  Represents a Btrieve database.
	/// 
	/// </summary>
	internal class BtrieveDatabase
	{
		/// <summary>
		/// Database name. 
		/// </summary>
		protected internal string DatabaseName;

		/// <summary>
		/// Contexts that connection contains.
		/// </summary>
		private BtrieveSession _session;

		/// <summary>
		/// Database connection metadata.
		/// </summary>
		private ConnectionHandle _connection;

		/// <summary>
		/// Database location.
		/// </summary>
		private string _location;

		/// <summary>
		/// Database catalog.
		/// </summary>
		private string _catalog;

		/// <summary>
		/// Server address;
		/// </summary>
		private string _server;

		/// <summary>
		/// User name
		/// </summary>
		private string _user;

		/// <summary>
		/// Password
		/// </summary>
		private string _password;

		/// <summary>
		/// Page size.
		/// </summary>
		private int _pageSize;

		/// <summary>
		/// Metadata version.
		/// </summary>
		protected internal byte MetadataVersion;

		/// <summary>
		/// Represents the request used to log in to the server.
		/// </summary>
		private static BtrieveRequest _loginRequest;

		/// <summary>
		/// Counts the users of the login.
		/// </summary>
		private static RefCounter _refCounter = new RefCounter();

		/// <summary>
		/// Specify a constructor for class {@code Database}.
		/// </summary>
		private BtrieveDatabase(ConnectionHandle co) {
			this._connection = co;
		}

		/// <summary>
		/// 
		///  Creates a database from the settings of a connection.
		/// 
		/// </summary>
		public static BtrieveDatabase Open(BtrieveConnection2 conn) {
			BtrieveDatabase db = new BtrieveDatabase((ConnectionHandle)(object)conn);
			db.DatabaseName = conn.GetProperty("database");
			db._server = conn.GetProperty("server");
			db._user = conn.GetProperty("user");
			db._password = conn.GetProperty("password");
			db._pageSize = ConnectionKeys.ToInt(conn.GetProperty("PageSize"), 0);
			db.MetadataVersion = (byte)ConnectionKeys.ToInt(conn.GetProperty("MetadataVersion"), 1);
			db._location = conn.GetProperty("DatabaseLocation");

			// Validate database
			if (!ConnectionKeys.IsNullOrEmpty(db._location)) {
				if (!ConnectionKeys.IsNullOrEmpty(db.DatabaseName)) {
					db._catalog = db.DatabaseName;
				}
				db.DatabaseName = db._location;
			}
			if (!ConnectionKeys.DirectoryExists(db.DatabaseName)) {
				throw BtrieveErrorCatalog.CreateException("Connection", "The database '{0}' doesn't exist.",
					new object[] { db.DatabaseName });
			}

			DatabaseDirectory dbFile = new DatabaseDirectory(db.DatabaseName, MetaDataHelper.GetFileName(3, db.MetadataVersion));
			if (!dbFile.Exists()) {
				throw BtrieveErrorCatalog.CreateException("Connection", "Unable to find the database under the "
					+ "directory '{0}'.", new object[] { db.DatabaseName });
			}

			// Create the context objects.
			db._session = conn.GetSession();
			return db;
		}

		public BtrieveDatabase Self() {
			BtrieveDatabase ret = this;
			return ret;
		}

		/// <summary>
		/// 
		///  Return the catalog of the database.
		/// 
		/// </summary>
		public string ResolveLocation() {
			string catalog;

			if (ConnectionKeys.IsNullOrEmpty(this._catalog)) {
				catalog = new DatabaseDirectory(this.DatabaseName).GetName().ToUpper();
			}
			else {
				catalog = this._catalog;
			}
			return catalog;
		}

		/// <summary>
		/// 
		///  The function will be invoked when this database opens,
		/// 
		/// </summary>
		public void Release() {
			object o = _refCounter.GetSyncRoot();
			bool flag = false;
			try {
				Monitor.Enter(o, ref flag);
				// Use the BTRV API function to open database.
				if (_refCounter.GetCount() == 0) {
					this.Connect();
				}
				_refCounter.Increment();
			} finally {
				if (flag) {
					Monitor.Exit(o);
				}
			}
		}

		/// <summary>
		/// 
		///  The function will be invoked when this database closes. 
		/// 
		/// </summary>
		public void Disconnect() {
			object o = _refCounter.GetSyncRoot();
			bool flag = false;
			try {
				Monitor.Enter(o, ref flag);
				_refCounter.Decrement();
				if (_refCounter.GetCount() == 0) {
					this.Logout();
				}
			} finally {
				if (flag) {
					Monitor.Exit(o);
				}
			}
		}

		/// <summary>
		/// 
		///  Invoke the BTRV API function to open database.
		/// 
		/// </summary>
		private void Connect() {
			if (ConnectionKeys.IsNullOrEmpty(this.DatabaseName)) {
				throw BtrieveErrorCatalog.CreateException("BtrieveAPI", "The database '{0}' doesn't exist.",
					new object[] { "" });
			}
			BtrieveDatabase._loginRequest = new BtrieveRequest();
			EscapeBuilder timeConnString = new EscapeBuilder();
			timeConnString.Append("");
			if (!ConnectionKeys.IsNullOrEmpty(this._user)) {
				timeConnString.Append(MetaDataHelper.EscapeUrl(this._user)).Append("@");
			}
			if (ConnectionKeys.IsNullOrEmpty(this._server)) {
				this._server = "localhost";
			}
			timeConnString.Append(MetaDataHelper.EscapeUrl(this._server));
			timeConnString.Append("/").Append(MetaDataHelper.EscapeUrl(this.ResolveLocation()));
			
			if (!ConnectionKeys.IsNullOrEmpty(this._password)) {
				timeConnString.Append("?").Append("pwd=").Append(MetaDataHelper.EscapeUrl(_password));
			}
			
			byte[] connString = ConnectionKeys.GetBytes(timeConnString.ToString() + "\0");
			BtrieveDatabase._loginRequest.SetKeyValue(connString);

			// Log in.
			BtrieveDatabase._loginRequest.SetKeyNumber(0);
			try {
				BtrieveStatusChecks.CheckLoginStatus(BtrieveDatabase._loginRequest);
			}
			catch (Exception) {
				BtrieveDatabase._loginRequest.Release();
				throw;
			}
		}

		/// <summary>
		/// 
		///  Invoke the BTRV API function to close database.
		/// 
		/// </summary>
		private void Logout() {
			if (BtrieveDatabase._loginRequest != null) {
				BtrieveDatabase._loginRequest.SetKeyNumber(1);
				BtrieveStatusChecks.ExecuteAndClose(BtrieveDatabase._loginRequest);
			}
		}

		/// <summary>
		/// 
		///  Opens a cursor over the records of a table, filtered by the keys of the request.
		/// 
		/// </summary>
		public IQueryResult OpenCursor(TableRequest request, ITableCursor cursor) {
			IQueryResult collection;
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, request.FileName, 0);
			FileInfo kFField = this.ReadFileInfo(sb);
			sb.SetDataLength(kFField.RecordLength);
			sb.SetKeyLength(255);
			sb.SetKeyNumber(125);

			int ret;
			try {
				ret = BtrieveStatusChecks.CheckGetGreaterStatus(sb);
			}
			catch (BtrieveException e) {
				string[] args = new string[] { "6", "B_INVALID_KEYNUMBER" };
				if (ConnectionKeys.AreEqual(e.GetMessage(), ConnectionKeys.Format("Failure to execute the 'BTRCALL' API. Error Code: '{0}' "
					+ "Detail: '{1}'", args))) {
					sb.SetKeyNumber(0);
					ret = BtrieveStatusChecks.CheckGetGreaterStatus(sb);
				}
				else {
					throw;
				}
			}

			if (9 == ret) {
				RecordCursor dataCollection = new RecordCursor(this._connection, sb, request.Fields);
				dataCollection.SetFilter(cursor);
				collection = dataCollection;
			}
			else {
				int pageSize = this._pageSize;
				if (pageSize <= 0) {
					pageSize = (int)(((MetaDataHelper.DefaultPageSize - 2L) / (kFField.RecordLength + 2 + 4)) - 1L);
				}

				PacketWriter wrapper = new PacketWriter();
				wrapper.WriteInt16(0);
				wrapper.WriteBytes(new byte[] { (byte)'U', (byte)'C' });
				wrapper.WriteInt16(0);
				wrapper.WriteInt16(request.Keys.Size());

				if (request.Keys != null) {
					for (int i = 0; i < request.Keys.Size(); i++) {
						KeyFilter qf = request.Keys.Get(i);
						wrapper.WriteByte(qf.DataType);
						wrapper.WriteInt16(qf.FieldLength);
						wrapper.WriteInt16(qf.FieldOffset);
						wrapper.WriteByte(qf.Comparison);
						wrapper.WriteByte(qf.Connector);
						wrapper.WriteByte(qf.Flags);
						if (null == qf.FieldReference) {
							if (null != qf.Value) {
								byte[] val = ByteEncoder.GetBytes
									(qf.Value + (char)0, BtrieveRequest.AsciiEncoding);
								wrapper.WriteInt16(val.Length);
								wrapper.WriteBytes(val);
							}
						}
					}
				}

				wrapper.WriteInt16(pageSize);
				wrapper.WriteInt16(request.Fields.Size());

				int bufSize = 0;
				for (int i = 0; i < request.Fields.Size(); i++) {
					FieldDefinition cf = request.Fields.Get(i);

					if (cf.IsNullable) {
						wrapper.WriteInt16(cf.Size + 1);
						wrapper.WriteInt16(cf.Offset - 1);
						bufSize += cf.Size + 1;
					}
					else {
						wrapper.WriteInt16(cf.Size);
						wrapper.WriteInt16(cf.Offset);
						bufSize += cf.Size;
					}
				}
				bufSize = 2 + ((6 + bufSize) * pageSize);
				
				byte[] data = wrapper.ToArray();
				ByteEncoder.Encode(data, 0, data.Length);
				RecordCursor qcDataCollection = new RecordCursor(this._connection, sb, request.Fields);
				qcDataCollection.SetBuffer(data, (bufSize > data.Length ? bufSize
					: data.Length));
				qcDataCollection.SetFilter(cursor);
				qcDataCollection.Initialize();
				collection = qcDataCollection;
			}
			return collection;
		}

		/// <summary>
		/// 
		///  Inserts a record built from the fields of the request.
		/// 
		/// </summary>
		public IQueryResult Insert(TableRequest request) {
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, request.FileName, 0);
			try {
				FileInfo kFField = this.ReadFileInfo(sb);
				byte[] buffer = new byte[kFField.RecordLength];

				for (int i = 0; i < request.Fields.Size(); i ++ ) {
					FieldDefinition cf = request.Fields.Get(i);
					byte[] temp = BtrieveValueConverter.ConvertToBytes(cf.Value, cf.DataType, cf.Size, cf.Decimals, cf.Length);
					ArrayCopier.Copy(temp, 0, buffer, cf.Offset, temp.Length);
				}

				sb.SetDataBuffer(buffer, buffer.Length);
				sb.SetKeyNumber(-1);
				BtrieveStatusChecks.CheckIndexedWriteStatus(sb);
			}
			finally {
				BtrieveStatusChecks.CloseFile(sb);
			}

			// Return a result that reports one record.
			IQueryResult ret = new EmptyRecordCursor(1);
			return ret;
		}

		/// <summary>
		/// 
		///  Update records by a specified key.
		/// 
		/// </summary>
		public IQueryResult Update(TableRequest request) {
			IQueryResult collection;
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, request.FileName, 0);
			try {
				FileInfo kFField = this.ReadFileInfo(sb);
				sb.SetDataLength(kFField.RecordLength);
				sb.SetKeyNumber(request.Query.Index);
				sb.SetKeyValue(BtrieveValueConverter.ConvertToBytes(request.Query.Key, request.Query.Skip, request.Query.Limit, request.Query.Count, request.Query.Flags));

				int ret;
				int recCount = 0;
				bool isFirst = false;
				bool isQuit = false;
				switch (request.Query.Comparison) {
					case ComparisonKind.LessThan:
						ret = BtrieveStatusChecks.CheckGetPreviousStatus(sb);
						isFirst = true;
						break;
					case ComparisonKind.GreaterThan:
						ret = BtrieveStatusChecks.CheckGetNextStatus(sb);
						isFirst = true;
						break;
					case ComparisonKind.Equal:
						ret = BtrieveStatusChecks.CheckGetKeyStatus(sb);
						isQuit = true;
						break;
					case ComparisonKind.GreaterThanOrEqual:
						ret = BtrieveStatusChecks.CheckGetLastStatus(sb);
						isFirst = false;
						break;
					case ComparisonKind.LessThanOrEqual:
						ret = BtrieveStatusChecks.CheckGetEqualStatus(sb);
						isFirst = false;
						break;
					default:
						ret = 9;
						break;
				}

				while (0 == ret) {
					ByteStreamWriter recWriter = new ByteStreamWriter();
					recWriter.WriteInt32(int.MinValue);
					recWriter.WriteInt32(request.Fields.Size());
					// This writer will be used to write data fields.
					ByteStreamWriter fieldWriter = new ByteStreamWriter();

					bool isTimestampEnhanced = Platform.Is64BitProcess();
					for (int i = 0; i < request.Fields.Size(); i++) {
						FieldDefinition cf = request.Fields.Get(i);
						byte[] temp = BtrieveValueConverter.ConvertToBytes(cf.Value, cf.DataType, cf.Size, cf.Decimals, cf.Length);
						recWriter.WriteInt32(cf.Offset);
						recWriter.WriteInt32(temp.Length);
						recWriter.WriteBytes
							(isTimestampEnhanced ? new byte[8] : new byte[4]);
						fieldWriter.WriteBytes(temp);
					}
					// Save all recWriter and fieldWriter in total.
					recWriter.WriteBytes(fieldWriter.GetBuffer());
					// Save to db.
					byte[] data = recWriter.GetBuffer();

					int bufSize = kFField.RecordLength > data.Length ? kFField.RecordLength : data.Length;
					sb.SetDataBuffer(recWriter.GetBuffer(), bufSize);
					BtrieveStatusChecks.CheckPositionStatus(sb);

					recCount ++;

					if (isQuit)
						break;
					ret = isFirst ? BtrieveStatusChecks.CheckStepStatus(sb) : BtrieveStatusChecks.CheckStepNextStatus(sb);
				}
				collection = new EmptyRecordCursor(recCount);
			}
			finally {
				BtrieveStatusChecks.CloseFile(sb);
			}

			return collection;
		}

		/// <summary>
		/// 
		///  Deletes records by a specified key.
		/// 
		/// </summary>
		public IQueryResult Delete(TableRequest request) {
			IQueryResult ret2;
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, request.FileName, 0);
			try {
				FileInfo kFField = this.ReadFileInfo(sb);
				sb.SetDataLength(kFField.RecordLength);
				sb.SetKeyNumber(request.Query.Index);
				sb.SetKeyValue(BtrieveValueConverter.ConvertToBytes(request.Query.Key, request.Query.Skip, request.Query.Limit, request.Query.Count, request.Query.Flags));

				int ret;
				int recCount = 0;
				bool isFirst = false;
				bool isQuit = false;
				switch (request.Query.Comparison) {
					case ComparisonKind.LessThan:
						ret = BtrieveStatusChecks.CheckGetPreviousStatus(sb);
						isFirst = true;
						break;
					case ComparisonKind.GreaterThan:
						ret = BtrieveStatusChecks.CheckGetNextStatus(sb);
						isFirst = true;
						break;
					case ComparisonKind.Equal:
						ret = BtrieveStatusChecks.CheckGetKeyStatus(sb);
						isQuit = true;
						break;
					case ComparisonKind.GreaterThanOrEqual:
						ret = BtrieveStatusChecks.CheckGetLastStatus(sb);
						isFirst = false;
						break;
					case ComparisonKind.LessThanOrEqual:
						ret = BtrieveStatusChecks.CheckGetEqualStatus(sb);
						isFirst = false;
						break;
					default:
						ret = 9;
						break;
				}
				while (0 == ret) {
					BtrieveStatusChecks.CheckFindStatus(sb);
					recCount++;
					if (isQuit)
						break;
					ret = isFirst ? BtrieveStatusChecks.CheckStepStatus(sb) : BtrieveStatusChecks.CheckStepNextStatus(sb);
				}
				ret2 = new EmptyRecordCursor(recCount);
			}
			finally {
				BtrieveStatusChecks.CloseFile(sb);
			}
			return ret2;
		}

		/// <summary>
		///  Start a transaction.
		/// 
		/// </summary>
		public void BeginTransaction() {
			BtrieveRequest sb = new BtrieveRequest();
			try {
				sb.ResetPositionBuffer();
				sb.SetDataLength(65536);
				sb.SetKeyLength(255);
				BtrieveStatusChecks.CheckBeginTransactionStatus(sb);
			}
			finally {
				sb.Release();
			}
		}

		/// <summary>
		///  End a transaction.
		/// 
		/// </summary>
		public void EndTransaction() {
			BtrieveRequest sb = new BtrieveRequest();
			try {
				sb.ResetPositionBuffer();
				sb.SetDataLength(65536);
				sb.SetKeyLength(255);
				BtrieveStatusChecks.CheckEndTransactionStatus(sb);
			}
			finally {
				sb.Release();
			}
		}

		/// <summary>
		///  Abort a transaction.
		/// 
		/// </summary>
		public void AbortTransaction() {
			BtrieveRequest sb = new BtrieveRequest();
			try {
				sb.ResetPositionBuffer();
				sb.SetDataLength(65536);
				sb.SetKeyLength(255);
				BtrieveStatusChecks.CheckAbortTransactionStatus(sb);
			}
			finally {
				sb.Release();
			}
		}

		/// <summary>
		/// 
		///  Gets a list of the visible tables of the database.
		/// 
		/// </summary>
		public ObjectList<TableInfo> GetTables() {
			ObjectList<TableInfo> tableNames = new ObjectList<TableInfo>();
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, MetaDataHelper.GetFileName(3, this.MetadataVersion), -1);
			try {
				// Look through the file that contains all of the table names.
				sb.SetDataLength(MetaDataHelper.GetFileIndex(3, this.MetadataVersion));
				// A full scan will be performed.
				sb.SetKeyValue(null);
				// Get the first record.
				sb.SetKeyNumber(0);

				int ret = BtrieveStatusChecks.CheckUpdateStatus(sb);
				if (0 == ret) {
					TableInfo ddfR = this.ReadTableInfo(sb);
					// Add the table name to the List, if it is a valid table for SQL.
					if ((ddfR != null) && TableInfo.IsVisible(ddfR.Attributes)) {
						tableNames.Add(ddfR);
					}
				}
				else {
					return tableNames;
				}

				while (true) {
					// Get the next record.
					ret = BtrieveStatusChecks.CheckInsertStatus(sb);
					if (0 != ret) {
						break;
					}
					TableInfo ddfRecord = this.ReadTableInfo(sb);
					// Add the table name to the List, if it is a valid table 
					// for SQL.
					if ((ddfRecord != null) &&
						TableInfo.IsVisible(ddfRecord.Attributes)) {
						tableNames.Add(ddfRecord);
					}
				}
			}
			finally {
				BtrieveStatusChecks.CloseFile(sb);
			}
			return tableNames;
		}

		/// <summary>
		/// 
		///  Gets the DDF record for a table.
		/// 
		/// </summary>
		public TableInfo GetTable(string tableName) {
			TableInfo ret;

			if (null == tableName) {
				throw BtrieveErrorCatalog.CreateException("ConnectionContext", "The parameter '{0}' "
					+ "can't be null.", new object[] { "xfname" });
			}
			
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, MetaDataHelper.GetFileName(3, this.MetadataVersion), -1);
			try {
				// Look through the file that contains all of the table names.
				sb.SetDataLength(MetaDataHelper.GetFileIndex(3, this.MetadataVersion));

				// Construct the key.
				EscapeBuilder fName = new EscapeBuilder();
				fName.Append(tableName);

				// Fill the extra space for key with ' ' for DDF Version 1.0.
				int availableLength;
				if (1 == this.MetadataVersion) {
					availableLength = 20;
				}
				else {
					availableLength = 128;
				}

				int fNameLen = fName.GetLength();
				while (fNameLen < availableLength) {
					fName.Append(' ');
					fNameLen ++;
				}

				sb.SetKeyValue(ConnectionKeys.GetBytes(fName.ToString()));

				// Perform a search on a specified index for a given key value.
				// Returns the first record that matches the key.
				sb.SetKeyNumber(1);

				int retValue = BtrieveStatusChecks.CheckGetKeyStatus(sb);
				if (0 != retValue) {
					ret = null;
				}
				else {
					ret = this.ReadTableInfo(sb);
				}
			}
			finally {
				BtrieveStatusChecks.CloseFile(sb);
			}
			return ret;
		}

		/// <summary>
		/// 
		///  Gets the index records of a file, sorted by key number.
		/// 
		/// </summary>
		public ObjectList<IndexInfo> GetIndexes(int fileId) {
			ObjectList<IndexInfo> ret = this.LoadIndexes(fileId, true);
			return ret;
		}

		/// <summary>
		/// 
		///  Gets the index records of a file.
		///  
		///  The records are sorted by key number when sort is true.
		/// 
		/// </summary>
		public ObjectList<IndexInfo> LoadIndexes(int fileId, bool sort) {
			ObjectList<IndexInfo> ret = new ObjectList<IndexInfo>();
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, MetaDataHelper.GetFileName(2, this.MetadataVersion), -1);
			try {
				byte[] key;

				if (1 == this.MetadataVersion) {
					key = new byte[] { (byte)((fileId & 255)), (byte)(((fileId >> 8) & 255)) };
				}
				else {
					key = new byte[] { (byte)((fileId & 255))
						, (byte)(((fileId >> 8) & 255)), (byte)(((fileId >> 16) & 255)), (byte)(((fileId >> 24) & 255)) };
				}

				// Specify the database and the operation to perform on it.
				sb.SetDataLength(MetaDataHelper.GetFileIndex(2, this.MetadataVersion));
				// Pass the key value being searched for.
				sb.SetKeyValue(key);
				// Perform a search on a specified index for a given 
				// key value. Returns the first record that matches the key.
				sb.SetKeyNumber(1);

				int ret2 = BtrieveStatusChecks.CheckGetKeyStatus(sb);
				if (0 == ret2) {
					IndexInfo fsr = this.ReadIndexInfo(sb);
					if (null != fsr) {
						ret.Add(fsr);
					}
				}
				else {
					return ret;
				}

				while (true) {
					ret2 = BtrieveStatusChecks.CheckStepStatus(sb);
					if (0 != ret2) {
						break;
					}
					// Keep only the records with the same key value.
					short nowFileNum = sb.ReadKeyShort();
					if (nowFileNum == fileId) {
						IndexInfo fsr = this.ReadIndexInfo(sb);
						if (null != fsr) {
							ret.Add(fsr);
						}
					}
				}
			}
			finally {
				BtrieveStatusChecks.CloseFile(sb);
			}

			if (sort) {
				new BtrieveDatabase.KeyNumberComparer().Sort(ret);
			}
			return ret;
		}

		/// <summary>
		/// 
		///  Gets the key segment records of a file.
		/// 
		/// </summary>
		public ObjectList<KeySegment> GetKeySegments(int fileId) {
			ObjectList<KeySegment> ret = new ObjectList<KeySegment>();
			BtrieveRequest sb = BtrieveStatusChecks.OpenDatabaseFile(this.DatabaseName, MetaDataHelper.GetFileName(4, this.MetadataVersion), -1);
			try {
				byte[] key;

				if (1 == this.MetadataVersion) {
					key = new byte[] { (byte)((fileId & 255)), (byte)(((fileId >> 8) & 255)) };
				}
				else {
					key = new byte[] { (byte)((fileId & 255))
						, (byte)(((fileId >> 8) & 255)), (byte)(((fileId >> 16) & 255)), (byte)(((fileId >> 24) & 255)) };
				}

				// Specify the database and the operation to perform on it.
				sb.SetDataLength(MetaDataHelper.GetFileIndex(4, this.MetadataVersion));
				// Pass the key value being searched for.
				sb.SetKeyValue(key);
				// Perform a search on a specified index for a given 
				// key value. Returns the first record that matches the key.
				sb.SetKeyNumber(0);

				int ret2 = BtrieveStatusChecks.CheckGetKeyStatus(sb);
				if (0 == ret2) {
					KeySegment isr = this.ReadKeySegment(sb);
					if (null != isr) {
						ret.Add(isr);
					}
				}
				else {
					return ret;
				}

				while (true) {
					ret2 = BtrieveStatusChecks.CheckStepStatus(sb);
					if (0 != ret2) {
						break;
					}
					// Keep only the records with the same key value.
					short nowFileNum = sb.ReadKeyShort();
					if (nowFileNum == fileId) {
						KeySegment isr = this.ReadKeySegment(sb);
						if (null != isr) {
							ret.Add(isr);
						}
					}
				}
			}
			finally {
				BtrieveStatusChecks.CloseFile(sb);
			}
			return ret;
		}

		/// <summary>
		/// 
		///  Gets the table record from the given request.
		/// 
		/// </summary>
		private TableInfo ReadTableInfo(BtrieveRequest sb) {
			TableInfo table;
			if (1 == this.MetadataVersion) {
				int id = sb.ReadDataShort();
				string name = ConnectionKeys.TrimText(sb.ReadDataString(20));
				string description = ConnectionKeys.TrimText(sb.ReadDataString(64));
				int attributes = sb.ReadDataByte();
				sb.SkipData(10);

				table = new TableInfo(id, name, description, attributes);
			}
			else {
				int id = sb.ReadDataInt();
				string name = ConnectionKeys.TrimText(sb.ReadDataString(128));
				string description = ConnectionKeys.TrimText(sb.ReadDataString(250));
				int attributes = sb.ReadDataInt();
				sb.SkipData(16);

				table = new TableInfo(id, name, description, attributes);
			}
			return table;
		}

		/// <summary>
		/// 
		///  Gets the statistics of the open file.
		/// 
		/// </summary>
		private FileInfo ReadFileInfo(BtrieveRequest sb) {
			FileInfo info;
			int status = BtrieveStatusChecks.ResetAndCheckStatus(sb);
			if (0 == status) {
				info = new FileInfo();
				info.RecordLength = 65535 & sb.ReadDataShort();
				info.PageSize = 65535 & sb.ReadDataShort();
				info.KeyCount = 255 & sb.ReadDataByte();
				info.FileFlags = 255 & sb.ReadDataByte();
				info.RecordCount = sb.ReadDataInt();
				info.PageCount = 65535 & sb.ReadDataShort();
			}
			else {
				throw BtrieveErrorCatalog.CreateException("Connection",
					"Failure to execute the 'BTRCALL' API. Error Code: '{0}' Detail: '{1}'",
					new object[] { status, "Undefine" });
			}
			return info;
		}

		/// <summary>
		/// 
		///  Gets the index record from the given request.
		/// 
		/// </summary>
		private IndexInfo ReadIndexInfo(BtrieveRequest sb) {
			IndexInfo fsr;
			if (1 == this.MetadataVersion) {
				int id = 65535 & sb.ReadDataShort();
				int fixrecLen = 65535 & sb.ReadDataShort();
				string fileName = ConnectionKeys.TrimText(sb.ReadDataString(20));
				int flag = 255 & sb.ReadDataByte();
				int maxke = 65535 & sb.ReadDataShort();
				int miniLen = 65535 & sb.ReadDataShort();
				int ident = 65535 & sb.ReadDataByte();
				int recl = 65535 & sb.ReadDataShort();

				fsr = new IndexInfo(1, id, fixrecLen, fileName, flag, maxke, miniLen,
					ident, recl);
			}
			else {
				int id = sb.ReadDataInt();
				int fixrecLen = sb.ReadDataInt();
				string fileName = ConnectionKeys.TrimText(sb.ReadDataString(128));
				int flag = 255 & sb.ReadDataByte();
				int maxke = sb.ReadDataInt();
				int miniLen = sb.ReadDataInt();
				int ident = 65535 & sb.ReadDataShort();
				int recl = sb.ReadDataInt();

				fsr = new IndexInfo(2, id, fixrecLen, fileName, flag, maxke, miniLen,
					ident, recl);
			}
			return fsr;
		}

		/// <summary>
		/// 
		///  Gets the key segment record from the given BTRV sb.
		/// 
		/// </summary>
		private KeySegment ReadKeySegment(BtrieveRequest sb) {
			KeySegment fsr;
			if (1 == this.MetadataVersion) {
				int id = 65535 & sb.ReadDataShort();
				int indexNum = 65535 & sb.ReadDataShort();
				int recType = 65535 & sb.ReadDataShort();
				int recl = 65535 & sb.ReadDataShort();
				int valueLen = 65535 & sb.ReadDataShort();

				fsr = new KeySegment(1, id, indexNum, recType, recl, valueLen);
			}
			else {
				int id = sb.ReadDataInt();
				int indexNum = sb.ReadDataInt();
				int recType = sb.ReadDataInt();
				int recl = sb.ReadDataInt();
				int valueLen = sb.ReadDataInt();

				fsr = new KeySegment(2, id, indexNum, recType, recl, valueLen);
			}
			return fsr;
		}

		/// <summary>
		/// 
		/// A comparer
		/// 
		/// </summary>
		internal abstract class SortComparerBase<T> {
			public void Sort(ObjectList<T> fieldSpecrecords) {
				fieldSpecrecords.Sort(new Comparison<T>(Compare));
			}

			public abstract int Compare(T o1, T o2);
		}


		/// <summary>
		/// 
		/// A comparer for index records by key number.
		///  
		/// </summary>
		internal sealed class KeyNumberComparer : SortComparerBase<IndexInfo>
		{
			public override int Compare(IndexInfo o1, IndexInfo o2) {
				if (o1.KeyNumber > o2.KeyNumber) {
					return 1;
				}
				else if (o1.KeyNumber < o2.KeyNumber) {
					return -1;
				}
				else {
					return 0;
				}
			}
		}
	}
}
