/*
 * Resolves a file location for the target table, optionally stages it through a local temporary
 * file, and delegates the statement to an operation supplied by a subclass. For inserts (Dsf)4 it
 * derives the file name and decides from InsertMode whether to create, overwrite or append. Other
 * statements require the table to exist. When VVI.y accepts the location, the existing file is
 * downloaded into a temp path before the subclass operation runs and uploaded afterwards. Failures
 * are logged and either written as failure rows or rethrown.
 */
using System;
using EvdeFen.ODBCm.REST;
using MelmeTro;

namespace dwo240f
{
	internal abstract class VEq : RSBOperation
	{
		protected internal abstract RSBOperation Ir();

		protected internal abstract RSBOperation Ik();

		protected internal abstract RSBOperation IP();

		protected internal abstract string IC();

		protected internal abstract string fT(RSBContext rsbContext);

		/// <summary>
		/// Executes the Operation.
		/// </summary>
		/// <param name="context"></param>
		public void Exec(RSBContext context)
		{
			fk connection = (fk)context.GetObject("connection");
			gZr query = (gZr)context.GetObject("query");
			Dsf statementType = query.U();
			string tableName = query.b().uY();
			string insertMode = connection.Wu("InsertMode");

			bool batchMode = LA.oE(new string[2] { "Batch", "FilePerBatch" }, insertMode, true);
			string location = VVI.Q(connection, null);
			bool useTempFile = VVI.y(location);
			gEB tableInfo = connection.K(connection.WD(), connection.WJ(), tableName, true);
			bool tableExists = tableInfo.o(tableName);

			RSBItem rsbItem = context.CreateItem();
			LA.bP(context.GetInputItem(), rsbItem, false);
			VVI.x(context, rsbItem, connection);

			// The location is read again after VVI.x has applied the item's settings, so the
			// values computed earlier are replaced.
			location = VVI.Q(connection, null);
			useTempFile = VVI.y(location);
			bool isDirectory = VVI.R(location);
			string value = null;
			bool downloadExisting;
			// An existing table supplies its URI (input URI first, else "other:uri") unless this
			// is an insert in batch mode, which always builds a new file name.
			if (tableExists && (statementType != (Dsf)4 || !batchMode))
			{
				DJf tableDefinition = tableInfo.a(tableName);
				value = LA.LU(context.GetInput("URI"), tableDefinition.ML("other:uri"));
			}
			if (statementType == (Dsf)4)
			{
				if (LA.Gh(value))
				{
					if (!isDirectory && batchMode)
					{
						throw new RSBException("", LA.EY("URI must point to a directory for InsertMode={0}", insertMode));
					}
					string directory = (isDirectory ? location : VVI.a(location));
					string fileName = fT(context);
					// The IC() suffix is appended after a dot only when LA.a yields nothing for
					// the name, e.g. t1 with IC() returning x becomes t1.x.
					if (LA.Gh(LA.a(fileName)))
					{
						fileName = fileName + "." + IC();
					}
					value = VVI.e(directory, fileName);
					if (!useTempFile)
					{
						value = LA.hB(value);
					}
				}
				// Append mode applies only when staging through a temp file and InsertMode is none
				// of the four listed; only in that mode can the existing file be downloaded first.
				bool appendMode = useTempFile && !LA.oE(new string[4] { "Overwrite", "Batch", "FilePerBatch", "Create" }, insertMode, true);
				if (!appendMode)
				{
					if (LA.NL("Create", insertMode) && VVI.e(value, context, rsbItem))
					{
						throw new RSBException("", LA.EV("Directory specified in the URI already contains {0} file with file name: '{1}'. Please update the value of the InsertMode connection property.", IC(), tableName));
					}
					downloadExisting = false;
				}
				else if (tableExists)
				{
					bool fromCreateTable = LA.LH(tableInfo.JI(tableName, "other:fromCreateTable"), false);
					// Tables marked fromCreateTable are downloaded only if VVI.e finds the file;
					// other existing tables are always downloaded.
					downloadExisting = (fromCreateTable ? VVI.e(value, context, rsbItem) : true);
				}
				else
				{
					downloadExisting = false;
				}
				if (!useTempFile)
				{
					string parentDirectory = VVI.a(value);
					if (parentDirectory != null && !LA.Q(parentDirectory))
					{
						LA.v(parentDirectory);
					}
				}
			}
			else
			{
				if (!tableExists)
				{
					throw hN.w("ListTables", "A table could not be found that matches {0}.", tableName);
				}
				// Updates and deletes need the current contents, so they download whenever a temp
				// file is used.
				downloadExisting = useTempFile;
			}
			string tempPath = null;
			VgD transfer = null;
			VVD transferList = null;
			try
			{
				if (useTempFile)
				{
					tempPath = LA.LL(LA.i(), LA.i(value)) + "_" + LA.F();
					VsI tempFile = VsZ.F(tempPath, true);
					VVO transferParameters = new VVO(context, rsbItem, value);
					transferParameters.S(tempFile);
					transfer = VVW.w().n(transferParameters);
					transferList = new VVD(transferParameters.H(), transferParameters.t());
					try
					{
						if (downloadExisting)
						{
							transfer.Tr(transferList);
						}
					}
					finally
					{
						tempFile.Ag();
					}
				}
				// The subclass operation always works on a local path: the temp file when staging,
				// otherwise the resolved URI.
				string text7 = (useTempFile ? tempPath : value);
				rsbItem.SetAttr("URI", text7);
				if (statementType != (Dsf)4)
				{
					rsbItem.SetAttr("InputStreamURI", text7);
				}
				rsbItem.SetAttr("OutputStreamURI", text7);
				rsbItem.SetAttr("GetUriFromTableInfo", "false");
				rsbItem.SetAttr("ConnectionType", "local");
				context.Call(GetOperation(statementType), rsbItem);
				if (useTempFile)
				{
					JqE jqE = new JqE(tempPath);
					try
					{
						// Uploads the modified temp file back to the original location after the
						// operation succeeds.
						transfer.LJ(transferList, jqE);
					}
					finally
					{
						jqE.Ts();
					}
				}
			}
			catch (Exception ex)
			{
				string message = LA.hx(ex);
				if (connection.WO() != null)
				{
					connection.WO().L(3, qC.S, message);
				}
				// When IO.Qi accepts the statement, the error is written as result rows and Exec
				// returns normally instead of throwing.
				if (IO.Qi(query.b()))
				{
					WriteErrorResult(context, message);
					return;
				}
				throw new RSBException("", message);
			}
			finally
			{
				if (transfer != null)
				{
					transfer.Ag();
				}
				if (tempPath != null)
				{
					LA.jx(tempPath);
				}
			}
		}

		public string Info()
		{
			return null;
		}

		/// <summary>
		/// Maps (Dsf)4, 6 and 3 to Ir, Ik and IP in turn; any other type yields null.
		/// </summary>
		private RSBOperation GetOperation(Dsf dsf)
		{
			RSBOperation result = null;
			if (dsf == (Dsf)4)
			{
				return Ir();
			}
			if (dsf == (Dsf)6)
			{
				return Ik();
			}
			if (dsf == (Dsf)3)
			{
				return IP();
			}
			return result;
		}

		/// <summary>
		/// Counts the rows the key query (or table name) returns and writes one failure row per
		/// counted row: AffectedRows 0, Success false, the message in ErrorMessage and null
		/// elsewhere. A count of zero writes no rows.
		/// </summary>
		private static void WriteErrorResult(RSBContext context, string text)
		{
			try
			{
				IX resultTable = ((fk)context.GetObject("connection")).Og();
				gZr query = (gZr)context.GetObject("query");
				string keyQuery = LA.LU(IO.QP(query.b()), query.b().uY());
				int num = resultTable.R(DsJ.i(keyQuery).v()).AW();
				gJY rowWriter = resultTable.m();
				gEA<DDW> resultColumns = resultTable.n();
				for (int i = 0; i < num; i++)
				{
					rowWriter.a();
				}
				JAL row = new JAL(resultColumns.Lq());
				JAf<DDW> enumerator = resultColumns.H();
				try
				{
					while (enumerator.MoveNext())
					{
						DDW current = enumerator.get_Current();
						string columnName = current.U();
						string cellValue = null;
						if (columnName.Equals("AffectedRows"))
						{
							cellValue = "0";
						}
						else if (columnName.Equals("Success"))
						{
							cellValue = "false";
						}
						else if (columnName.Equals("ErrorMessage"))
						{
							cellValue = text;
						}
						row.Add((object)cellValue);
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				for (int j = 0; j < num; j++)
				{
					rowWriter.R(row);
				}
			}
			catch (Exception ex)
			{
				throw new RSBException("", JED.d(ex), ex);
			}
		}
	}
}
