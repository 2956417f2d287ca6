/*
 * Serves as the connection handle of an ODBC driver layer. It takes the connection-level entry
 * points (connect, driver connect, browse connect, disconnect, end transaction, get and set
 * connect attributes, native SQL, get info), allocates statement and descriptor children, and
 * holds the keyword state of one connection. Keywords come from the caller's string, the stored
 * data source entries, a prompt dialog or the _persist_ values. They flow through
 * ParseConnectionString and SetProperty into the properties dictionary and some fields.
 * BuildConnectionString turns them into the string that OpenConnection hands to
 * connectionFactory.OS. The ODBC entry points call b() before their work and pass their Muh result
 * through x, though some return raw codes such as SqlNeedData or SqlNoData, and BE writes the
 * connection's _persist_ values back to the data source store after connecting and before
 * disconnecting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ZenraRa;

namespace ue200O
{
	internal sealed class MvR : Mvn
	{
		/// <summary>
		/// Handle types, return codes, transaction and driver-completion values follow the ODBC API
		/// numbering (SQL_HANDLE_STMT is 3, SQL_NEED_DATA 99, SQL_NO_DATA 100, SQL_DRIVER_PROMPT 2
		/// and so on). NullTerminated is the length meaning the text runs to its zero terminator.
		/// The three encoding values are both what M stores into Mug.gdd and what GetCharCount
		/// dispatches on.
		/// </summary>
		private const short SqlHandleStmt = 3;
		private const short SqlHandleDesc = 4;
		private const int SqlNeedData = 99;
		private const int SqlNoData = 100;
		private const int SqlCommit = 0;
		private const int SqlRollback = 1;
		private const int DriverNoPrompt = 0;
		private const int DriverComplete = 1;
		private const int DriverPrompt = 2;
		private const int DriverCompleteRequired = 3;
		private const int NullTerminated = -3;
		private const int EncodingUcs2 = -1;
		private const int EncodingUcs4 = -2;
		private const int EncodingUtf8 = -4;

		/// <summary>
		/// Keyed by the upper-cased property name, for example USER, so every lookup elsewhere must
		/// upper-case too. Each value is a ConnectionProperty that is replaced, never edited, when
		/// a keyword is set again.
		/// </summary>
		private Dictionary<string, ConnectionProperty> properties;
		private Mvb infoProvider;
		/// <summary>
		/// Feeds BW; because of the post-increment the first generated name is SQL_CUR0, the next
		/// SQL_CUR1.
		/// </summary>
		private int cursorCounter;
		/// <summary>
		/// Remembered by W so that a later gay-level call with a null function name can log the
		/// previous entry point's name.
		/// </summary>
		private string lastFunctionName;
		private Muo dataSourceStore;
		private Mug environment;
		/// <summary>
		/// Both child lists start null and are created on first use by BC and BR; i and z call K on
		/// them when the connection goes away.
		/// </summary>
		private Mus statements;
		private Mus descriptors;
		private int ansiApp;
		private int accessMode;
		private int asyncEnable;
		/// <summary>
		/// Null means the application never set SQL_ATTR_AUTOCOMMIT. OpenConnection then leaves the
		/// connection's own mode alone, K reports 1, and G does nothing.
		/// </summary>
		private int? autoCommit;
		private int connectionTimeout;
		private string currentCatalog;
		private int odbcCursors;
		private Mvy settings;
		private of connectionFactory;
		private ow connection;
		/// <summary>
		/// True only after OpenConnection saw connection.E() succeed; CloseConnection and i clear
		/// it. Handle allocation, native SQL, reconnects and freeing all branch on it.
		/// </summary>
		private bool connected;
		private string dsn;
		private string fileDsn;
		private string saveFile;
		private string driver;
		private string serverName;
		private string user;
		private string password;
		private string logFile;
		/// <summary>
		/// Log verbosity from the verbosity keyword: 1 by default and also when the value can't be
		/// converted to an integer. W compares each level against it.
		/// </summary>
		internal int I;
		private string runtimeKey;
		/// <summary>
		/// Set once a license check succeeds, so later OpenConnection calls on this handle skip the
		/// check.
		/// </summary>
		private bool licenseChecked;
		/// <summary>
		/// Stays -1 until OpenConnection learns that the license has between 1 and 30 days left.
		/// </summary>
		private int expiryNotice;
		private ww logger;
		/// <summary>
		/// ODBC driver-completion value that BuildConnectionString turns into the promptmode
		/// keyword. It is 2 (prompt) unless SQLDriverConnect supplies another value.
		/// </summary>
		private int promptMode;
		private Mvi metadata;
		/// <summary>
		/// Holds a license failure that OpenConnection was told to defer instead of return, so the
		/// connection attempt still runs; read through s().
		/// </summary>
		private Muh licenseError;

		public MvR(Mug owner)
			: base()
		{
			// InitializeFields resets environment to null, so the owner must be stored after that
			// call, not before.
			InitializeFields();

			environment = owner;
		}

		#region Properties

		public bool E()
		{
			return connected;
		}

		internal ow W()
		{
			return connection;
		}

		internal Mug R()
		{
			return environment;
		}

		internal string C()
		{
			return dsn;
		}

		internal string x()
		{
			return serverName;
		}

		internal Muh s()
		{
			return licenseError;
		}

		internal Mvy h()
		{
			return settings;
		}

		#endregion

		/// <summary>
		/// Opens a new handle with no owning environment from a connection string and reports the
		/// live connection's persisted properties through persisted. Open errors are not returned:
		/// callers find out through E() or s() on the returned handle, and persisted keeps its old
		/// value when no connection object was made.
		/// </summary>
		internal static MvR t(string connectionString, ref string persisted)
		{
			MvR handle = new MvR(null);

			handle.ParseConnectionString(connectionString, false);
			handle.OpenConnection();
			if (handle.connection != null)
			{
				persisted = handle.GetPersistedProperties(handle.connection);
			}
			return handle;
		}

		#region ODBC functions

		/// <summary>
		/// SQLAllocHandle for a child of this connection. Only the statement (3) and descriptor (4)
		/// types are accepted, and only while connected: any other type gets Mul.l and a closed
		/// connection gets Mul.RH. New children are registered through BC or BR before Muf.o writes
		/// them to outputHandle.
		/// </summary>
		public int q(short handleType, IntPtr outputHandle)
		{
			this.b();

			Muh error = null;

			if (connected)
			{
				if (handleType == SqlHandleStmt)
				{
					L(Mvn.gay, "SQLAllocHandle", "handleType: SQL_HANDLE_STMT(3), outputHandle: {0}", outputHandle);
					MuR statement = this.BC();
					L(Mvn.s, null, "outputHandle: {0}", statement.h());
					error = Muf.o(statement, outputHandle);
				}
				else if (handleType == SqlHandleDesc)
				{
					L(Mvn.gay, "SQLAllocHandle", "handleType: SQL_HANDLE_DESC(4), outputHandle: {0}", outputHandle);
					Muw descriptor = this.BR();
					// Descriptors allocated explicitly by the application get K(2) before they are
					// handed out.
					descriptor.K((short)2);
					L(Mvn.s, null, "outputHandle: {0}", ((Mvn)descriptor).h());
					error = Muf.o(descriptor, outputHandle);
				}
				else
				{
					error = Mul.l;
				}
			}
			else
			{
				error = Mul.RH;
			}

			int result = x(error);

			return result;
		}

		/// <summary>
		/// Reopens the connection when there is none or it is not marked connected. Returns the
		/// connection's pA, or ue200O.e.w when opening produced no connection object.
		/// </summary>
		public string o()
		{
			if (this.connection == null || !E())
			{
				this.OpenConnection();
			}
			return (this.connection != null) ? this.W().pA() : ue200O.e.w;
		}

		/// <summary>
		/// Same reopen rule as o(), with ue200O.e.M as the fallback; F uses this for
		/// SQL_DATABASE_NAME.
		/// </summary>
		public string J()
		{
			if (this.connection == null || !E())
			{
				this.OpenConnection();
			}
			return (this.connection != null) ? this.W().pY() : ue200O.e.M;
		}

		// helper to get all the connection property names and display names.
		private string[] GetConnectionPropertyNames()
		{
			// Walks the public instance properties of the type held in ue200O.e.x and keeps those
			// whose first CategoryAttribute gy.yC matches against Data or Authentication. Each
			// entry is Name:DisplayName, so a property Server with display name Host gives
			// Server:Host. The display name falls back to the property name.
			Type type = ue200O.e.x;
			List<string> names = new List<string>();
			PropertyInfo[] infos = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
			foreach (PropertyInfo info in infos)
			{
				CategoryAttribute[] categories =
				    info.GetCustomAttributes(typeof(CategoryAttribute), true) as CategoryAttribute[];
				if (categories.Length > 0 && (gy.yC("Data", categories[0].Category)
				                              || gy.yC("Authentication", categories[0].Category)))
				{
					DisplayNameAttribute[] displayNames =
					    info.GetCustomAttributes(typeof(DisplayNameAttribute), true) as DisplayNameAttribute[];
					string displayName = info.Name;
					if (displayNames.Length > 0)
					{
						displayName = displayNames[0].DisplayName;
					}

					names.Add(info.Name + ":" + displayName);
				}
			}

			string[] result = names.ToArray();
			return result;
		}

		/// <summary>
		/// SQLBrowseConnect. Each call merges the given keywords into properties, then lists every
		/// Data or Authentication property still without a value as Name:Display=?, joined by ';',
		/// and returns SQL_NEED_DATA. Once nothing is missing, it writes an empty output string,
		/// opens the connection and saves persisted properties through BE.
		/// </summary>
		public int g(IntPtr connStrIn, short connStrInLength, IntPtr connStrOut, short connStrOutMax, IntPtr connStrOutLength, int encoding)
		{
			L(gay, "SQLBrowseConnect",
			    "szConnStrIn: {0}, cbConnStrIn: {1}, szConnStrOut: {2}, cbConnStrOutMax: {3}, pcbConnStrOut: {4}", connStrIn, connStrInLength,
			    connStrOut, connStrOutMax, connStrOutLength);

			this.b();

			Muh error = null;

			// A non-empty message from the environment's q() stops the call before the input is
			// even decoded.
			string pendingError = R().q();
			if (!string.IsNullOrEmpty(pendingError))			// DSN wins.
			{
				error = Mul.R.t(pendingError);

				return x(error);
			}

			string connectionString = string.Empty;

			if (connStrIn != IntPtr.Zero
			    && (error = Muf.i(connStrIn, (int)connStrInLength, out connectionString, encoding)) != null)
			{
				return x(error);
			}

			try
			{
				// Once dsn is known from an earlier browse round, its stored data source entries
				// are not loaded again.
				if (string.IsNullOrEmpty(this.dsn))
				{
					this.ParseConnectionString(connectionString, false);
				}
				else
				{
					this.ParseConnectionString(connectionString, true);
				}
			}
			catch (Exception unex)
			{
				error = Mul.Rg.t(string.Format("{0}:", unex.Message, connectionString));

				return x(error);
			}

			// Browse always reports prompt mode in the string that BuildConnectionString builds.
			promptMode = 2;
			StringBuilder missing = new StringBuilder();
			string[] names = this.GetConnectionPropertyNames();	// all property name and display name
			foreach (string name in names)
			{
				// An entry whose display name itself contains ':' splits into more than two parts
				// and is skipped, so that property is never asked for.
				string[] parts = name.Split(':');
				if (parts.Length == 2)
				{
					string key = parts[0].ToUpper();
					bool hasValue = false;
					// A property counts as supplied only when its value is non-empty; a keyword
					// given with an empty value still appears in the missing list.
					if (properties.ContainsKey(key))
					{
						ConnectionProperty property = properties[parts[0].ToUpper()];

						if (!String.IsNullOrEmpty(property.Value()))
						{
							hasValue = true;
						}
					}

					if (!hasValue)
					{
						if (missing.Length > 0)
						{
							missing.Append(";");
						}

						missing.Append(name).Append("=?");
					}
				}
			}

			if (missing.Length > 0)
			{
				// Lengths are written as 16-bit values. A failed write is returned instead of
				// SQL_NEED_DATA.
				if ((error = Muf.q(missing.ToString(), connStrOut, (int)connStrOutMax, connStrOutLength, typeof(Int16), true, encoding)) != null)
				{
					return x(error);
				}
				return SqlNeedData;
			}
			// With nothing missing, the output buffer still receives an empty string before the
			// connection is opened.
			if ((error = Muf.q("", connStrOut, (int)connStrOutMax, connStrOutLength, typeof(Int16), true, encoding)) != null)
			{
				return x(error);
			}
			if ((error = this.OpenConnection()) != null)
			{
				return x(error);
			}
			// BE failures are only logged, so a failure to save persisted properties never undoes
			// a successful connect.
			try
			{
				BE();
			}
			catch (Exception unex)
			{
				L(Mvn.gay, null, "Save OAuth failed. Error: {0}", unex.Message);
			}

			return x(error);
		}

		/// <summary>
		/// SQLConnect. Server, user and password arrive as separate buffers. After decoding, the
		/// keyword set is rebuilt from scratch with just User, Password and an empty Dsn, and
		/// ApplyServerName then treats the server name as a DSN and loads its stored entries. On a
		/// handle that is already connected it returns Mul.RF without touching any state.
		/// </summary>
		public int o(IntPtr server, short serverLength, IntPtr userName, short userNameLength, IntPtr authentication, short authenticationLength, int encoding)
		{
			this.b();

			Muh error = null;

			string pendingError = R().q();
			if (!string.IsNullOrEmpty(pendingError))			// DSN wins.
			{
				error = Mul.R.t(pendingError);

				return x(error);
			}

			if (connected)
			{
				return x(Mul.RF);
			}

			// Clearing these first means a null pointer argument leaves its value empty instead of
			// keeping one from an earlier connect.
			dsn = string.Empty;
			user = string.Empty;
			password = string.Empty;

			serverName = string.Empty;

			if (server != IntPtr.Zero
			    && (error = Muf.i(server, (int)serverLength, out serverName, encoding)) != null)
			{
				return x(error);
			}
			if (userName != IntPtr.Zero
			    && (error = Muf.i(userName, (int)userNameLength, out user, encoding)) != null)
			{
				return x(error);
			}
			if (authentication != IntPtr.Zero
			    && (error = Muf.i(authentication, (int)authenticationLength, out password, encoding)) != null)
			{
				return x(error);
			}

			promptMode = 2;

			// Dropping the old properties keeps keywords from a previous connection string out of
			// this connect.
			properties.Clear();
			this.SetProperty("User", user);
			this.SetProperty("Password", password);
			this.SetProperty("Dsn", dsn);

			// Any exception of connection string.
			try
			{
				ApplyServerName(serverName);
			}
			catch (Exception unex)
			{
				error = Mul.Rg.t(unex.Message);

				return x(error);
			}

			// Logged only after the data source is loaded, so a logfile keyword stored with the
			// DSN is already in effect when W checks logFile.
			L(gay, "SQLConnect",
			    "serverName: {0}, nameLength1: {1}, userName: {2}, nameLength2: {3}, authentication: {4}, nameLength3: {5}",
			    server, serverLength, userName, userNameLength, authentication, authenticationLength);

			if (!string.IsNullOrEmpty(dsn))
			{
				L(Mvn.w, "", "DSN: {0}", dsn);
			}

			if ((error = this.OpenConnection()) != null)
			{
				return x(error);
			}

			try
			{
				BE();
			}
			catch (Exception unex)
			{
				L(Mvn.gay, null, "Save OAuth failed. Error: {0}", unex.Message);
			}

			return x(error);
		}

		/// <summary>
		/// SQLDriverConnect. The input string is parsed with the data source entries loaded, and
		/// the driver-completion value then decides whether a dialog is shown. The string written
		/// back is built from the input, the dialog result or the file DSN keywords. After opening,
		/// _persist_ entries are added or stripped according to h().P(); if writing the result
		/// fails, the original input is written instead.
		/// </summary>
		public int r(IntPtr windowHandle, IntPtr connStrIn, short connStrInLength, IntPtr connStrOut, short connStrOutMax, IntPtr connStrOutLength, ushort driverCompletion, int encoding)
		{
			this.b();

			Muh error = null;

			string pendingError = R().q();
			if (!string.IsNullOrEmpty(pendingError))
			{
				error = Mul.R.t(pendingError);

				return x(error);
			}

			string connectionString = string.Empty;
			if (connStrIn != IntPtr.Zero
			    && (error = Muf.i(connStrIn, (int)connStrInLength, out connectionString, encoding)) != null)
			{
				return x(error);
			}

			properties.Clear();
			try
			{
				ParseConnectionString(connectionString, false);
			}
			catch (Exception unex)
			{
				error = Mul.Rg.t(string.Format("{0}:", unex.Message, connectionString));

				return x(error);
			}

			L(gay, "SQLDriverConnect",
			    "hwnd: {0}, szConnStrIn: {1}, cbConnStrIn: {2}, szConnStrOut: {3}, cbConnStrOutMax: {4}, pcbConnStrOut: {5}, fDriverCompletion: {6}",
			    windowHandle, connStrIn, connStrInLength, connStrOut, connStrOutMax, connStrOutLength, driverCompletion);

			if (!string.IsNullOrEmpty(dsn))
			{
				L(Mvn.w, null, "DSN: {0}", dsn);
			}

			// Stored before any dialog, so BuildConnectionString receives the application's
			// completion mode, not the local value that may be rewritten below.
			promptMode = driverCompletion;

			int completion = (int)driverCompletion;
			string outConnectionString = connectionString;
			if (string.IsNullOrEmpty(saveFile))
			{
				// For example, completion 1 (complete) with DRIVER, more than two properties and
				// no DSN skips the dialog, while the same request with only DRIVER set shows it.
				// Completion 0 never reaches a dialog, because it is not turned into 2 below.
				bool showDialog = string.IsNullOrEmpty(dsn) && string.IsNullOrEmpty(fileDsn);
				if (completion == DriverComplete && !string.IsNullOrEmpty(driver) && properties.Count > 2)
				{
					showDialog = false; // as other connect attributes exist we don't need to display connection UI
				}

				// Without a DSN, complete and complete-required behave like prompt. With a DSN
				// they fall through and connect with what was given.
				if (completion == DriverComplete || completion == DriverCompleteRequired)
				{
					if (string.IsNullOrEmpty(dsn))
					{
						completion = DriverPrompt;
					}
				}

				if (completion == DriverPrompt)
				{
					if (string.IsNullOrEmpty(dsn) && showDialog)
					{
						string[] excluded = null;
						// For drivers marked OEM in their configuration, the rtk keyword is left
						// out of the values prefilled into the dialog.
						if (this.IsOemDriver(driver, dsn))
						{
							excluded = new[] { "rtk" };
						}

						Mvv dialog = new Mvv();

						dialog.fs(driver, this.BuildPromptConnectionString(excluded));

						DialogResult dialogResult;
						// A non-zero window handle makes the dialog owned by the caller's window
						// through Mvz.
						if (windowHandle != IntPtr.Zero)
						{
							dialogResult = dialog.ShowDialog(new Mvz(windowHandle));
						}
						else
						{
							dialogResult = dialog.ShowDialog();
						}

						bool accepted = dialogResult == DialogResult.OK;
						// Cancelling returns SQL_NO_DATA at once: nothing is opened and no output
						// is written.
						if (!accepted)
						{
							return SqlNoData;
						}

						// The dialog's result is merged without reloading the data source, so the
						// edited values replace the stored ones.
						ParseConnectionString(dialog.V(), true);

						if (!string.IsNullOrEmpty(driver))
						{
							outConnectionString = string.Format("DRIVER={0};{1}", driver, dialog.fh());
						}
					}
				}

				// A file DSN takes precedence for the output string, even over a dialog result, so
				// the application gets back only DRIVER and FILEDSN.
				if (!string.IsNullOrEmpty(fileDsn))
				{
					outConnectionString = string.Format("DRIVER={0};FILEDSN={1}", driver, fileDsn);
				}
			}
			else
			{
				// With SAVEFILE, every mode except no-prompt shows the save dialog, and the output
				// names the save file alongside the dialog's keywords.
				if (completion == DriverComplete || completion == DriverCompleteRequired || completion == DriverPrompt)
				{
					Mvv dialog = new Mvv();

					dialog.fP(driver, fileDsn, this.saveFile);

					bool accepted = dialog.ShowDialog() == DialogResult.OK;
					if (!accepted)
					{
						return SqlNoData;
					}

					ParseConnectionString(dialog.V(), true);

					outConnectionString = string.Format("DRIVER={0};SAVEFILE={1};{2}", driver, this.saveFile, dialog.fh());
				}
			}

			if ((error = this.OpenConnection()) != null)
			{
				return x(error);
			}

			// With h().P() on, persisted properties are appended only when the connection's mg
			// check for ConnectOnOpen (default false) holds. With it off, any _persist_ entries
			// are removed before the string goes back to the application.
			if (h().P() && this.connection != null && this.connection.mg("ConnectOnOpen", false))
			{
				outConnectionString = AppendPersistedProperties(outConnectionString);
			}
			if (!h().P())
			{
				outConnectionString = RemovePersistedProperties(outConnectionString);
			}

			if (connStrOut != IntPtr.Zero
			    && (error = Muf.q(outConnectionString, connStrOut, (int)connStrOutMax, connStrOutLength, typeof(Int16), true, encoding)) != null)
			{
				// On failure the original input string is written with no length pointer, and the
				// error goes back through Mul.V.
				Muf.q(connectionString, connStrOut, (int)connStrOutMax, IntPtr.Zero, typeof(Int16), true, encoding);

				return x(Mul.V(error));
			}

			try
			{
				BE();
			}
			catch (Exception unex)
			{
				L(Mvn.gay, null, "Save OAuth failed. Error: {0}", unex.Message);
			}

			return x(error);
		}

		/// <summary>
		/// SQLDisconnect. Persisted properties are saved while the connection object still exists,
		/// and then the connection is closed. Only a successful close releases statements and
		/// descriptors and drops the connection object. A failed close, including one on a handle
		/// that was never connected, leaves them all in place.
		/// </summary>
		public int i()
		{
			L(gay, "SQLDisconnect", "");

			this.b();

			try
			{
				this.BE();
			}
			catch (Exception unex)
			{
				L(Mvn.gay, null, "Save OAuth failed. Error: {0}", unex.Message);
			}

			Muh error = this.CloseConnection();

			if (error == null)
			{
				try
				{
					if (null != statements)
					{
						statements.K();
					}

					if (null != descriptors)
					{
						descriptors.K();
					}
				}
				catch
				{
					error = Mul.Ri;
				}
				finally
				{
					// Runs even when releasing children throws, so the handle always ends up
					// disconnected after a successful close.
					this.connection = null;
					connected = false;
				}
			}

			return x(error);
		}

		/// <summary>
		/// SQLEndTran. Work is done only when the application turned auto-commit off (value 0);
		/// with auto-commit on or never set, the call succeeds without touching the connection.
		/// Completion types other than commit (0) and rollback (1) are also accepted silently.
		/// </summary>
		public int G(short completionType)
		{
			L(gay, "SQLEndTran", "completionType: {0}", completionType);

			this.b();

			if (autoCommit.HasValue && autoCommit.Value == 0)
			{
				try
				{
					if (SqlCommit == completionType)
					{
						this.W().J();
					}
					else if (SqlRollback == completionType)
					{
						this.W().q();
					}
				}
				catch (Exception ex)
				{
					return x(Mul.R.t(ex.Message));
				}
			}
			return x((Muh)null);
		}

		/// <summary>
		/// SQLFreeHandle for the connection. It is refused with Mul.c while still connected, so
		/// SQLDisconnect must come first; otherwise the children are released and base.gv()
		/// finishes the free.
		/// </summary>
		public int z()
		{
			L(gay, "SQLFreeHandle", "handleType: SQL_HANDLE_DBC(2)");

			this.b();

			if (this.E())
			{
				return x(Mul.c);
			}

			if (statements != null)
			{
				statements.K();
			}

			if (descriptors != null)
			{
				descriptors.K();
			}

			return base.gv();
		}

		/// <summary>
		/// SQLSetConnectAttr. settings.t gets the first chance at every attribute, and a true
		/// result ends the call. The switch handles the rest, storing most values in fields that K
		/// reads back. Unknown attributes are logged and still succeed, while auto-IPD,
		/// connection-dead, metadata-id, 104 to 108, 111 and 112 return Mul.u.
		/// </summary>
		public int M(int attribute, IntPtr value, int stringLength, int encoding)
		{
			L(gay, "SQLSetConnectAttr", "attribute: {0}, value: {1}, stringLength: {2}", attribute, value, stringLength);

			this.b();

			Muh error = null;

			if (settings.t(attribute, value, encoding))
			{
				return x(error);
			}

			int encodingSetting;

			switch (attribute)
			{
				case 115:	// SQL_ATTR_ANSI_APP
					ansiApp = Muf.d(value);
					break;
				case 101:	// SQL_ATTR_ACCESS_MODE
					accessMode = Muf.d(value);
					break;
				case 4:		// SQL_ATTR_ASYNC_ENABLE
					asyncEnable = Muf.d(value);
					break;
				case 10001:	// SQL_ATTR_AUTO_IPD
					error = Mul.u;
					break;
				case 102:	// SQL_ATTR_AUTOCOMMIT
					// Applied to the live connection at once when connected; otherwise only
					// stored, and OpenConnection applies it after the next successful open. Any
					// value other than 1 turns auto-commit off on the connection.
					autoCommit = Muf.d(value);
					if (connected && this.connection != null)
					{
						try
						{
							this.W().t(autoCommit.Value == 1);
						}
						catch (Exception ex)
						{
							error = Mul.R.t(ex.Message);
						}
					}
					break;
				case 1209:	// SQL_ATTR_CONNECTION_DEAD
					error = Mul.u;
					break;
				case 113:	// SQL_ATTR_CONNECTION_TIMEOUT
					connectionTimeout = Muf.d(value);
					break;
				case 10014:	// SQL_ATTR_METADATA_ID
					error = Mul.u;
					break;
				case 109:	// SQL_ATTR_CURRENT_CATALOG
					error = Muf.M(value, 0, stringLength, true, out currentCatalog, encoding);
					break;
				case 103:	// SQL_ATTR_LOGIN_TIMEOUT
					// Accepted and discarded; K returns nothing for this attribute.
					break;
				case 110:	// SQL_ATTR_ODBC_CURSORS
					odbcCursors = Muf.d(value);
					break;
				case 20000:
					// Read as a zero-terminated string whatever stringLength says. FindRuntimeKey
					// keeps this value because it is non-null.
					error = Muf.i(value, NullTerminated, out runtimeKey, encoding);
					break;
				case 1051:
					SetStoreMode(default(Muu));
					break;
				case 1061:
					// Mug.gdd is static, so this changes the setting for every handle in the
					// process. 1 gives EncodingUcs2 (-1), 2 gives EncodingUtf8 (-4) and 3 gives
					// EncodingUcs4 (-2); anything else returns Mul.l and leaves the setting alone.
					encodingSetting = Muf.d(value);
					switch (encodingSetting)
					{
						case 1:
							Mug.gdd = EncodingUcs2;
							break;

						case 2:
							Mug.gdd = EncodingUtf8;
							break;

						case 3:
							Mug.gdd = EncodingUcs4;
							break;

						default:
							error = Mul.l;
							break;
					}
					L(Mvn.s, null, "Encoding Setting: Application Unicode = {0}", Mug.gdd);
					break;
				case 104:
				case 105:
				case 106:
				case 107:
				case 108:
				case 111:
				case 112:
					error = Mul.u;		// ignored
					break;
				default:
					// Unknown attributes are only logged; error stays null, so the application
					// sees success.
					L(Mvn.l, " -- Error", Mul.gdg, attribute);
					error = null;
					break;
			}

			return x(error);
		}

		/// <summary>
		/// SQLGetConnectAttr. settings.h answers first; otherwise the switch builds an Mvc from the
		/// fields M stored, and Muf.q writes it to value. Attribute 103 produces neither a value
		/// nor an error, so the call succeeds with nothing written, and unlisted attributes return
		/// Mul.u.
		/// </summary>
		public int K(int attribute, IntPtr value, int bufferLength, IntPtr stringLength, int encoding)
		{
			L(gay, "SQLGetConnectAttr", "attribute: {0}, value: {1}, bufferLength: {2}, stringLength: {3}", attribute, value, bufferLength, stringLength);
			L(Mvn.s, null, "Memory Dump(value): {0}", value, bufferLength, encoding);

			this.b();

			// The current catalog is fetched from the connection's pY the first time it is asked
			// for. A negative bufferLength is replaced by the byte count of the name plus its
			// terminator in the requested encoding, and the result is capped at 256. In a two-byte
			// encoding, sales gives 6 characters and so 12 bytes.
			if (attribute == 109)
			{
				if (currentCatalog == null && this.connection != null)
				{
					currentCatalog = this.connection.pY();
				}

				if (bufferLength < 0 && currentCatalog != null)
				{
					Encoding textEncoding = Muf.i(encoding);
					string text = currentCatalog + '\0';
					bufferLength = textEncoding.GetByteCount(text);
				}
				bufferLength = Math.Min(bufferLength, 256);
			}

			Muh error = null;

			Mvc result = settings.h(attribute);
			if (result == null)
			{
				switch (attribute)
				{
					case 115:
						result = new Mvc(attribute, MvD.INT, (object)ansiApp);
						break;
					case 101:
						result = new Mvc(attribute, MvD.INT, (object)accessMode);
						break;
					case 4:
						result = new Mvc(attribute, MvD.INT, (object)asyncEnable);
						break;
					case 102:
						// Reports 1 when the application never set auto-commit, in line with G
						// doing nothing in that case.
						result = new Mvc(attribute, MvD.INT, (object)(autoCommit.HasValue ? autoCommit.Value : 1));
						break;
					case 1209:
						result = new Mvc(attribute, MvD.INT, (object)0u);
						break;
					case 113:
						result = new Mvc(attribute, MvD.INT, (object)connectionTimeout);
						break;
					case 109:
						result = new Mvc(attribute, MvD.STR, currentCatalog);
						break;
					case 103:
						break;
					case 110:
						result = new Mvc(attribute, MvD.INT, (object)odbcCursors);
						break;
					case 10001:
						result = new Mvc(attribute, MvD.INT, (object)1);
						break;
					case 10014:
						result = new Mvc(attribute, MvD.INT, (object)0);
						break;
					case 20000:
						// When no key was set, one is taken from ue200O.e.d() and kept for later
						// calls.
						if (string.IsNullOrEmpty(runtimeKey))
						{
							runtimeKey = ue200O.e.d();
						}

						result = new Mvc(attribute, MvD.STR, runtimeKey);
						break;
					case 22000:
						bool caseInsensitive = (0 == ue200O.f.I(runtimeKey));
						result = new Mvc(attribute, MvD.INT, (object)(caseInsensitive ? 1 : 0));
						break;
					default:
						error = Mul.u;
						break;
				}
			}

			if (error != null)
			{
				return x(error);
			}

			if (result != null)
			{
				L(Mvn.s, null, "value: {0}", (result != null) ? result.u() : "N/A");
				error = Muf.q(result, value, (short)bufferLength, stringLength, typeof(int), encoding);
			}

			// A Mul.RN result from the write is passed through Mul.V before x; other results go to
			// x unchanged.
			return (error == Mul.RN) ? x(Mul.V(Mul.RN)) : x(error);
		}

		/// <summary>
		/// SQLNativeSql. Requires a connection. The SQL goes through MuR.W, and the original text
		/// is kept when that throws. The length written to sqlOutLength is the character count of
		/// the full converted text, replacing what Muf.q wrote. Truncation from either the i step
		/// or the write returns Mul.V(Mul.RN).
		/// </summary>
		public int U(IntPtr sqlIn, int sqlInLength, IntPtr sqlOut, int sqlOutMax, IntPtr sqlOutLength, int encoding)
		{
			L(gay, "SQLNativeSql", "szSqlStrIn: {0}, cchSqlStrIn: {1}, szSqlStr: {2}, cchSqlStrMax: {3}, pcbSqlStr: {4}", sqlIn, sqlInLength, sqlOut, sqlOutMax, sqlOutLength);

			this.b();

			Muh error = null;

			if (!connected)
			{
				return x(Mul.RH);
			}

			string sql;
			if ((error = Muf.i(sqlIn, sqlInLength, out sql, encoding)) != null)
			{
				// Any decoding failure is reported as Mul.B rather than as the specific error.
				return x(Mul.B);
			}

			string nativeSql = sql;
			try
			{
				nativeSql = MuR.W(this, sql);
			}
			catch { }    // native sql is vendor dependent. return src sql if not implemented.

			// Taken before i may shorten nativeSql to fit sqlOutMax.
			int nativeLength = nativeSql.Length;
			int outputLength;
			Muh truncation = i(ref nativeSql, sqlOutMax, encoding, out outputLength);

			error = Muf.q(nativeSql, sqlOut, outputLength, sqlOutLength, typeof(Int32), true, encoding);

			if (sqlOutLength != IntPtr.Zero)
			{
				Muf.G(nativeLength, sqlOutLength, 0);
			}

			if (error == Mul.RN || truncation != null)
			{
				return x(Mul.V(Mul.RN));
			}

			return x(error);
		}

		/// <summary>
		/// SQLGetInfo. infoProvider answers first. The switch covers what it returns null for,
		/// mostly values that depend on this connection's settings, and any other type gets
		/// Mul.gdf. Catalog and schema answers all derive from BJ and Bq, so changing those changes
		/// several info types together.
		/// </summary>
		public int F(ushort infoType, IntPtr infoValue, short bufferLength, IntPtr stringLength, int encoding)
		{
			L(gay, "SQLGetInfo", "infoType: {0}, infoValue: {1}, bufferLength: {2}, stringLength: {3}", infoType, infoValue, bufferLength, stringLength);

			this.b();

			Mvc info = infoProvider.t((MvK)infoType);

			if (info == null)
			{
				switch (infoType)
				{
					case 25:	// SQL_DATA_SOURCE_READ_ONLY
						info = new Mvc(infoType, MvD.CHAR, "N");
						break;

					case 10003:	// SQL_CATALOG_NAME
						// Y whenever BJ reports any catalog usage at all.
						info = new Mvc(infoType, MvD.CHAR, BJ() > 0 ? "Y" : "N");
						break;

					case 16:	// SQL_DATABASE_NAME
						info = new Mvc(infoType, MvD.STR, J());
						break;

					case 2:		// SQL_DATA_SOURCE_NAME
						info = new Mvc(infoType, MvD.STR, this.dsn);
						break;

					case 13:	// SQL_SERVER_NAME
						info = new Mvc(infoType, MvD.STR, ue200O.e.h);
						break;

					case 42:	// SQL_CATALOG_TERM
						info = new Mvc(infoType, MvD.STR, BJ() > 0 ? ue200O.e.M : "");
						break;

					case 40:	// SQL_PROCEDURE_TERM
						info = new Mvc(infoType, MvD.STR, "");
						break;

					case 39:	// SQL_SCHEMA_TERM
						info = new Mvc(infoType, MvD.STR, Bq() > 0 ? h().jM() : "");
						break;

					case 92:	// SQL_CATALOG_USAGE
						info = new Mvc(infoType, MvD.INT, (object)BJ());
						break;

					case 91:	// SQL_SCHEMA_USAGE
						info = new Mvc(infoType, MvD.INT, (object)Bq());
						break;

					case 45:	// SQL_TABLE_TERM
						info = new Mvc(infoType, MvD.STR, "");
						break;

					case 47:	// SQL_USER_NAME
						info = new Mvc(infoType, MvD.STR, user);
						break;

					case 3:		// SQL_DRIVER_HDBC
						// Handle values of this connection and of its environment, each taken from
						// its h().
						info = new Mvc(infoType, MvD.PTR, (object)base.h());
						break;

					case 4:		// SQL_DRIVER_HENV
						info = new Mvc(infoType, MvD.PTR, (object)R().h());
						break;

					// Conversions
					case 53:
					case 58:
					case 59:
					case 60:
					case 61:
					case 63:
					case 64:
					case 65:
					case 68:
						info = new Mvc(infoType, MvD.INT, (object)14705663);
						break;

					case 55:
						info = new Mvc(infoType, MvD.INT, (object)14709529);
						break;

					case 54:
					case 69:
					case 71:
						info = new Mvc(infoType, MvD.INT, (object)14946049);
						break;

					case 56:
					case 62:
					case 70:
					case 122:
					case 125:
					case 126:
						info = new Mvc(infoType, MvD.INT, (object)33554431);
						break;

					case 57:
						info = new Mvc(infoType, MvD.INT, (object)14844673);
						break;

					case 66:
						info = new Mvc(infoType, MvD.INT, (object)14746369);
						break;

					case 67:
						info = new Mvc(infoType, MvD.INT, (object)14910209);
						break;

					case 173:
						info = new Mvc(infoType, MvD.INT, (object)31458049);
						break;

					case 123:
					case 124:
						info = new Mvc(infoType, MvD.INT, (object)0);
						break;

					case 180:
						info = new Mvc(infoType, MvD.INT, (object)0);
						break;

					case 34:	// SQL_MAX_CATALOG_NAME_LEN
						int catalogLength = 0;
						// The length is 100 only when bit 1 of BJ is set: BJ's default of 3 gives
						// 100, and a usage of 0 gives 0.
						if ((BJ() & 1) > 0)
						{
							catalogLength = 100;
						}

						info = new Mvc(infoType, MvD.SHORT, (object)catalogLength);
						break;

					case 32:	// SQL_MAX_SCHEMA_NAME_LEN
						int schemaLength = 0;
						if ((Bq() & 1) > 0)
						{
							schemaLength = 100;
						}

						info = new Mvc(infoType, MvD.SHORT, (object)schemaLength);
						break;

					case 35:	// SQL_MAX_TABLE_NAME_LEN
						info = new Mvc(infoType, MvD.SHORT, (object)Bz());
						break;

					case 29:	// SQL_IDENTIFIER_QUOTE_CHAR
						info = new Mvc(infoType, MvD.CHAR, Bi());
						break;

					case 169:	// SQL_AGGREGATE_FUNCTIONS
						info = new Mvc(infoType, MvD.INT, (object)Mvb.M(this.connection));
						break;

					case 88:	// SQL_GROUP_BY
						info = new Mvc(infoType, MvD.SHORT, (object)Mvb.h(this.connection));
						break;

					// 65003 and SQL_OJ_CAPABILITIES both report Mvb.s for this connection.
					case 65003:
						info = new Mvc(infoType, MvD.INT, (object)Mvb.s(this.connection));
						break;

					case 115:	// SQL_OJ_CAPABILITIES
						info = new Mvc(infoType, MvD.INT, (object)Mvb.s(this.connection));
						break;

					case 95:	// SQL_SUBQUERIES
						info = new Mvc(infoType, MvD.INT, (object)Mvb.u(this.connection));
						break;

					case 31001:
						info = new Mvc(infoType, MvD.STR, Mvb.o(this.connection));
						break;

					case 8:		// SQL_FETCH_DIRECTION
						// 1 unless h().ju() configures another value.
						int fetchDirection = 1;
						if (h().ju().HasValue)
						{
							fetchDirection = h().ju().Value;
						}

						info = new Mvc(infoType, MvD.INT, (object)fetchDirection);
						break;

					default:
						break;
				}
			}

			L(Mvn.s, null, "infoValue: {0}", (info == null) ? "N/A" : info.u());

			return (info != null) ? x(Muf.q(info, infoValue, (int)bufferLength, stringLength, typeof(short), encoding)) : x(Mul.gdf);	// For anything not specified above, return a generic "Not supported"
		}

		/// <summary>
		/// Lists table names by opening a separate handle on the same environment and reading the
		/// TABLE_NAME column (index 2) of sys_tables. The handle is closed in finally even when the
		/// query throws. If opening gives no connection object, the list is empty and persisted is
		/// left as passed.
		/// </summary>
		public string[] G(string connectionString, ref string persisted)
		{
			List<string> tables = new List<string>();
			MvR handle = new MvR(this.environment);

			handle.ParseConnectionString(connectionString, false);
			handle.OpenConnection();
			if (handle.connection != null)
			{
				try
				{
					string sql =
					    "SELECT CatalogName AS TABLE_CAT, SchemaName AS TABLE_SCHEM, TableName AS TABLE_NAME, TableType AS TABLE_TYPE, Description AS REMARKS FROM sys_tables";

					Qw command = Mov.o(handle.connection, sql);

					sn reader = command.BH(command.u());
					while (reader.BQ())
					{
						tables.Add((string)reader.pk(2));
					}

					persisted = handle.GetPersistedProperties(handle.connection);
				}
				finally
				{
					handle.CloseConnection();
				}
			}
			return tables.ToArray();
		}

		// Returns true if succeeded
		public bool M(string connectionString, string procedureName, jit schema, out string message, ref string persisted)
		{
			// Creates a procedure, rejecting an empty name before any connection is made. The
			// persisted properties are appended to the connection string with o, and the
			// connection is opened on a separate handle. A CREATE_PROCEDURE statement for
			// procedureName runs through MuR.z, then a command from the factory's mZ call has its
			// schema set and QH executed. Errors come back as false with message set.
			if (string.IsNullOrEmpty(procedureName))
			{
				message = "The procedure name can't be empty.";
				return false;
			}

			MvR handle = null;
			Qw command = null;
			sn reader = null;
			string fullConnectionString = o(connectionString, persisted);
			try
			{
				handle = new MvR(this.environment);

				handle.ParseConnectionString(fullConnectionString, false);
				{
					// Passing true, true defers license failures into licenseError, so the error
					// here comes from the connect attempt itself.
					Muh error = handle.OpenConnection(true, true);
					if (error != null)
					{
						message = error.h();
						return false;
					}
				}

				// Since this procedure does not exist yet, create it.
				jsz statement = new jsz(procedureName, (jhf)null, juj.CREATE_PROCEDURE);
				{
					Muh error = MuR.z(handle, statement);

					if (error != null)
					{
						message = error.h();
						return false;
					}
				}

				fl factory = handle.connection.pk();
				command = factory.mZ(handle.connection, 4, procedureName);
				command.s(schema);
				reader = command.QH();

				persisted = handle.GetPersistedProperties(handle.connection);
				message = "";
				return true;
			}
			catch (Exception unex)
			{
				message = unex.Message;
				return false;
			}
			finally
			{
				// Reader, command and handle are released in that order, each inside its own try,
				// so one failing release does not skip the next.
				if (reader != null)
				{
					try
					{
						reader.Be();
					}
					catch { }
				}

				if (command != null)
				{
					try
					{
						command.QN();
					}
					catch { }
				}

				if (handle != null)
				{
					try
					{
						handle.CloseConnection();
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Lists the columns of tableName from sys_tablecolumns on a separate handle. Each row
		/// becomes six strings: name, type, size, key flag, read-only flag and remarks. Missing
		/// names become UnknowColumn_0, UnknowColumn_1 and so on in row order, and a missing type
		/// becomes string. A null size becomes an empty string through the concatenation, and the
		/// flags render as True or False.
		/// </summary>
		public List<string[]> J(string connectionString, string tableName, ref string persisted)
		{
			List<string[]> columns = new List<string[]>();
			MvR handle = new MvR(this.environment);
			handle.ParseConnectionString(connectionString, false);
			handle.OpenConnection();
			if (handle.connection != null)
			{
				try
				{
					string sql =
					    "SELECT ColumnName AS COLUMN_NAME, DataTypeName AS TYPE_NAME, Length AS COLUMN_SIZE, IsKey AS IS_KEY, IsReadOnly AS IS_READONLY, Description AS REMARKS FROM sys_tablecolumns";

					Qw command = Mov.V(handle.W(), sql, "TableName", tableName);

					sn reader = command.BH(command.u());
					int unnamed = 0;
					while (reader.BQ())
					{
						string columnName = (string)reader.pk(0);
						if (string.IsNullOrEmpty(columnName))
						{
							columnName = "UnknowColumn_" + (unnamed++);
						}

						string typeName = (string)reader.pk(1);
						if (string.IsNullOrEmpty(typeName))
						{
							typeName = "string";
						}

						string size = reader.pk(2) + "";
						if (string.IsNullOrEmpty(size))
						{
							size = "";
						}

						bool isKey = (bool)reader.pk(3);
						bool isReadOnly = (bool)reader.pk(4);
						string remarks = (string)reader.pk(5);
						if (string.IsNullOrEmpty(remarks))
						{
							remarks = "";
						}

						columns.Add(new[] { columnName, typeName, size, isKey + "", isReadOnly + "", remarks });
					}

					persisted = handle.GetPersistedProperties(handle.connection);
				}
				finally
				{
					handle.CloseConnection();
				}
			}
			return columns;
		}

		public bool b(string connectionString, string driverName, string dsnName, out string message, ref string persisted)
		{
			// Tests the connection string plus persisted properties on a separate handle. For OEM
			// drivers the license check is skipped; otherwise a license failure is returned, not
			// deferred, and ends up in message. The handle is closed in finally on every path,
			// including the early false return.
			string fullConnectionString = o(connectionString, persisted);

			MvR handle = new MvR(this.environment);
			message = string.Empty;
			handle.ParseConnectionString(fullConnectionString, false);
			try
			{
				bool isOem = false;
				isOem = this.IsOemDriver(driverName, dsnName);

				Muh error = handle.OpenConnection(!isOem, false);
				if (error != null)
				{
					message = error.h();
					return false;
				}

				try
				{
					// An exception from connection.W() is reported through message, and the method
					// then returns false.
					handle.connection.W();

					persisted = handle.GetPersistedProperties(handle.connection);
					return true;
				}
				catch (Exception unex)
				{
					message = unex.Message;
				}
			}
			finally
			{
				handle.CloseConnection();
			}

			return false;
		}

		/// <summary>
		/// Joins two connection strings with a single ';', after trimming trailing spaces and
		/// semicolons from first. "a=1; ;" and "b=2" give "a=1;b=2", while a first of only " ;"
		/// leaves nothing to separate and gives "b=2". With one side empty or null the other is
		/// returned unchanged; with both empty the result is empty.
		/// </summary>
		internal static string o(string first, string second)
		{
			if (!string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second))
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(first.TrimEnd(' ', ';'));
				if (builder.Length > 0)
				{
					builder.Append(";");
				}
				builder.Append(second);

				return builder.ToString();
			}

			if (!string.IsNullOrEmpty(first) && string.IsNullOrEmpty(second))
			{
				return first;
			}

			if (string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second))
			{
				return second;
			}

			return string.Empty;
		}

		/// <summary>
		/// Saves the connection's _persist_ values to the data source store. For a DSN, the whole
		/// persisted string, encoded with q, goes under the _persist_ key of the dsn section. For a
		/// file DSN, each _persist_ entry is stored separately under the ODBC section, each
		/// encoded. Both happen when both are set, and nothing happens when the connection has no
		/// persisted values.
		/// </summary>
		internal void BE()
		{
			string persisted = this.GetPersistedProperties(this.connection);
			if (!string.IsNullOrEmpty(persisted))
			{
				if (!string.IsNullOrEmpty(dsn))
				{
					this.dataSourceStore.t(dsn, "_persist_", this.q(persisted), Muo.f);
				}

				if (!string.IsNullOrEmpty(fileDsn))
				{
					Aej values = fv.i(persisted);
					AQR keys = values.K();
					while (keys.jO())
					{
						string key = keys.jm() as string;
						if (!string.IsNullOrEmpty(key)
						    && key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
						{
							string value = values.b(key) as string;
							if (!string.IsNullOrEmpty(value))
							{
								this.dataSourceStore.h(fileDsn, "ODBC", key, this.q(value));
							}
						}
					}
				}
			}
		}

		internal string BW()
		{
			// Cursor names are unique per connection handle, not per process.
			return string.Format("SQL_CUR{0}", cursorCounter++);
		}

		internal Muw BR()
		{
			if (null == this.descriptors)
			{
				this.descriptors = new Mus();
			}

			Muw descriptor = new Muw(this);
			// The result is whatever descriptors.W returns for the new descriptor, cast back to
			// Muw; BC does the same for statements.
			return (this.descriptors.W(descriptor) as Muw);
		}

		internal MuR BC()
		{
			if (null == this.statements)
			{
				this.statements = new Mus();
			}

			MuR statement = new MuR(this);
			return (this.statements.W(statement) as MuR);
		}

		internal void L(int level, string function, string format, params object[] args)
		{
			W(this, level, function, format, args);
		}

		internal unsafe void W(Mvn handle, int level, string function, string format, params object[] args)
		{
			// When verbosity is below Mvn.l, calls are dropped early unless their level is Mvn.g.
			if (I < Mvn.l
			    && level != Mvn.g)
			{
				return;
			}

			if (!string.IsNullOrEmpty(logFile))
			{
				if (null == logger)
				{
					logger = ww.t(logFile, I, h().R());
				}

				string message = null;

				try
				{
					if (level == Mvn.gay)
					{
						// A null function name repeats the last entry point name as the whole
						// message. With a function but no format, only the name is remembered and
						// nothing is written.
						if (null == function)
						{
							message = lastFunctionName;
						}
						else
						{
							lastFunctionName = function;

							if (null != format)
							{
								for (int j = 0; j < args.Length; j++)
								{
									if (null == args[j])
									{
										args[j] = "<NULL>";
									}
								}

								StringBuilder builder = new StringBuilder();
								builder.Append(function).Append("(Handler: ").Append(handle.h().ToString());

								string details = string.Format(format, args);
								if (details.Length > 0)
								{
									builder.Append(", ").Append(details);
								}

								builder.Append(")");

								message = builder.ToString();
								// Entry-point lines are promoted to Mvn.l, so the logger receives
								// them at that level.
								level = Mvn.l;
							}
						}
					}
					else
					{
						if (level <= I)
						{
							for (int j = 0; j < args.Length; j++)
							{
								if (null == args[j])
								{
									args[j] = "<NULL>";
								}
								else if (args[j] is byte[])
								{
									// Byte arrays print as hex and stop at the second zero in a
									// row: {0x41, 0x00, 0x00, 0x42} prints 0x4100...
									StringBuilder hex = new StringBuilder("0x");
									bool previousZero = false;
									byte[] bytes = (byte[])args[j];
									for (int k = 0; k < bytes.Length; k++)
									{
										byte current = bytes[k];
										if (current == 0x00 && previousZero)
										{
											hex.Append("...");
											break;
										}
										hex.Append(string.Format("{0:x2}", current));
										previousZero = (current == 0x00);
									}
									args[j] = hex.ToString().TrimEnd(',');
								}
								else if ((args[j] is IntPtr) && (j + 2 < args.Length))
								{
									IntPtr pointer = (IntPtr)args[j];
									List<byte> dump = null;

									if (pointer != IntPtr.Zero)
									{
										int length = Convert.ToInt32(args[j + 1]);
										int encoding = Convert.ToInt32(args[j + 2]);
										try
										{
											int count = Math.Max(0, (length == NullTerminated) ? MvR.GetCharCount(pointer, length, encoding) : length);
											dump = new List<byte>();
											for (byte* current = (byte*)(IntPtr)pointer, end = current + count; current < end; current++)
											{
												dump.Add(*current);
											}
										}
										catch
										{
											args[j] = "(Reading memory failure)";
										}
									}

									args[j] = (null == dump) ? (object)null : dump.ToArray();			// don't refer to the pointer out of a safe context.
									j -= 1;
								}
							}

							if (!string.IsNullOrEmpty(format))
							{
								if (null == function)
								{
									message = string.Format(format, args);
								}
								else
								{
									message = function + " -- " + string.Format(format, args);
								}
							}

						}
					}
				}
				catch (Exception ex)
				{
					message = (null == ex) ? "" : ex.Message;
				}

				if (null != logger && !string.IsNullOrEmpty(message))
				{
					logger.M(level, message, (string[])null);
				}
			}
		}

		/// <summary>
		/// Passes descriptor to every statement's d. An exception from any statement stops the loop
		/// silently.
		/// </summary>
		internal void b(Muw descriptor)
		{
			if (null != statements
			    && null != descriptor)
			{
				try
				{
					foreach (MuR statement in (System.Collections.IEnumerable)statements)
					{
						statement.d(descriptor);
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Unlike the other helpers, this one works on this handle itself: it parses the string,
		/// opens the connection, and closes it in finally. It collects one value per entry of
		/// tll.M.E(jeQ.VAR_SUPPORT_ATTRTPES), from jt.q with the connection's pA or, when that is
		/// empty, from jt.d(). Entry names are upper-cased before the lookup.
		/// </summary>
		internal jMy<string> E(string connectionString, ref string persisted)
		{
			jMy<string> values = new jMy<string>();
			ParseConnectionString(connectionString, false);
			this.OpenConnection();

			try
			{
				string[] attributeTypes = tll.M.E(jeQ.VAR_SUPPORT_ATTRTPES);
				int index = 0;
				while (index < attributeTypes.Length)
				{
					string attributeType = attributeTypes[index];

					string connectionName =
					    (this.connection == null) ? null : this.connection.pA();
					string value;
					if (!string.IsNullOrEmpty(connectionName))
					{
						value = jt.q(connectionName).M(attributeType.ToUpper());
					}
					else
					{
						value = jt.d().M(attributeType.ToUpper());
					}
					values.Add(value);

					index++;
				}

				if (this.connection != null)
				{
					persisted = this.GetPersistedProperties(this.connection);
				}
			}
			finally
			{
				CloseConnection();
			}

			return values;
		}

		/// <summary>
		/// Defaults are ansiApp 1, odbcCursors 2, verbosity 1, promptMode 2 (prompt), expiryNotice
		/// -1 and auto-commit unset. settings.t() is called once, right after the Mvy is created.
		/// </summary>
		private void InitializeFields()
		{
			properties = new Dictionary<string, ConnectionProperty>();
			infoProvider = new Mvb();
			cursorCounter = 0;
			lastFunctionName = null;
			dataSourceStore = new Muo();
			environment = null;

			this.statements = null;
			descriptors = null;
			ansiApp = 1;
			accessMode = 0;
			asyncEnable = 0;
			autoCommit = null;
			connectionTimeout = 0;
			currentCatalog = null;
			odbcCursors = 2;
			settings = new Mvy();
			settings.t();
			connectionFactory = null;
			this.connection = null;
			connected = false;
			dsn = string.Empty;
			fileDsn = string.Empty;
			saveFile = string.Empty;
			driver = string.Empty;
			serverName = string.Empty;
			user = string.Empty;
			password = string.Empty;
			logFile = string.Empty;
			I = 1;
			runtimeKey = null;
			licenseChecked = false;
			expiryNotice = -1;
			promptMode = 2;
			metadata = null;
		}

		/// <summary>
		/// Tokenizes the connection string, keeping the first value of any repeated key and
		/// treating a missing value as empty. The dsn key is read first, so its stored entries load
		/// before the explicit keywords, which then overwrite them through SetProperty.
		/// skipDataSource stops that load; it is used when merging dialog results or nested
		/// strings.
		/// </summary>
		private void ParseConnectionString(string connectionString, bool skipDataSource)
		{
			Aej values = new Aej();
			ic tokenizer = new ic(connectionString);
			tokenizer.R(true);
			ig token;
			while (null != (token = tokenizer.J()))
			{
				if (token.t != null
				    && !values.ContainsKey(token.t))
				{
					values.J(token.t, (token.G == null) ? "" : token.G);
				}
			}

			if (values.ContainsKey("dsn"))
			{
				this.dsn = values.b("dsn") as string;
			}

			// retrieve settings from ODBC.INI
			if (!skipDataSource && !string.IsNullOrEmpty(dsn))
			{
				this.LoadDataSource(dsn);
			}

			AQR keys = values.K();
			while (keys.jO())
			{
				string key = keys.jm() as string;
				if (!string.IsNullOrEmpty(key))
				{
					string value = values.b(key) as string;
					if (value != null)
					{
						value = value.Trim();
					}

					this.SetProperty(key, value);
				}
			}

			// Convert / restore connection property if it's domain based. As Client might carry on full username 'username@domain'
			if (this.properties.ContainsKey("DefaultDomain".ToUpper()))
			{
				// For example, User user1 with DefaultDomain corp becomes user1@corp, while
				// user1@corp is left as it is. Only the stored property changes, not the user
				// field.
				ConnectionProperty domainProperty;
				ConnectionProperty userProperty;
				properties.TryGetValue("DefaultDomain".ToUpper(), out domainProperty);
				properties.TryGetValue("user".ToUpper(), out userProperty);
				if (domainProperty != null
				    && userProperty != null)
				{
					string domain = domainProperty.Value().ToString();
					string userName = userProperty.Value().ToString();
					if (!string.IsNullOrEmpty(domain)
					    && !userName.EndsWith(domain))
					{
						properties["user".ToUpper()] =
						    new ConnectionProperty(userProperty.Name(), userProperty.DisplayName(), userName + '@' + domain);
					}
				}
			}
		}

		private void SetStoreMode(Muu mode)
		{
			this.dataSourceStore.t(mode);
		}

		private string ReadProfileString(string section, string key, string source)
		{
			// Returns an empty string when section or source is missing. The store's mode is
			// switched to 0 for the read and restored in finally, so callers working in another
			// mode are not affected.
			string value = string.Empty;
			if (!string.IsNullOrEmpty(section) && !string.IsNullOrEmpty(source))
			{
				short previousMode = this.dataSourceStore.t();
				try
				{
					this.dataSourceStore.M((short)0);
					this.dataSourceStore.t(section, key, "", out value, source);
				}
				finally
				{
					this.dataSourceStore.M(previousMode);
				}
			}
			return value;
		}

		// helper to get the OEM setting from the data source configuration.
		private bool IsOemDriver(string driverName, string dsnName)
		{
			// With no driver name given, the DSN's entry in the Muo.K section supplies it. The
			// result is true only when the driver's OEM entry in Muo.gdi reads TRUE, in any case.
			if (string.IsNullOrEmpty(driverName)
			    && !string.IsNullOrEmpty(dsnName))
			{
				driverName = ReadProfileString(Muo.K, dsnName, Muo.f);
			}

			if (string.IsNullOrEmpty(driverName))
			{
				return false;
			}

			string oem = ReadProfileString(driverName, "OEM", Muo.gdi);
			return oem.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
		}

		private void LoadDataSource(string dataSource)
		{
			if (!string.IsNullOrEmpty(dataSource))
			{
				// Reading with a null key returns the section's key names separated by '\0', and
				// each key is then read and stored through SetProperty. A ConnectionString entry
				// is parsed last with skipDataSource true, so a dsn inside it can't trigger
				// another load.
				string keyList = null;

				this.dataSourceStore.t(dataSource, (string)null, "", out keyList, Muo.f);

				string[] keys = keyList.Split('\0');

				string nestedConnectionString = string.Empty;
				foreach (string key in keys)
				{
					if (!string.IsNullOrEmpty(key))
					{
						string value = null;
						this.dataSourceStore.t(dataSource, key, "", out value, Muo.f);

						this.SetProperty(key, value);

						if (gy.yC("ConnectionString", key))
						{
							nestedConnectionString = value;
						}
					}
				}

				if (!string.IsNullOrEmpty(nestedConnectionString))
				{
					this.ParseConnectionString(nestedConnectionString, true);
				}
			}
		}

		/// <summary>
		/// A non-empty name becomes the Dsn, and SetProperty also sets the dsn field; whatever dsn
		/// results has its stored entries loaded.
		/// </summary>
		private void ApplyServerName(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				this.SetProperty("Dsn", name);
			}

			if (!string.IsNullOrEmpty(dsn))
			{
				this.LoadDataSource(dsn);
			}
		}

		// Sets a connection keyword value, including keywords without an associated standard connection attribute.
		private void SetProperty(string key, string value)
		{
			// UID and PWD are aliases, so all later matching sees User and Password.
			if (gy.yC("UID", key))
			{
				key = "User";
			}

			if (gy.yC("PWD", key))
			{
				key = "Password";
			}

			// trim '{}' from string value that has equal sign like settings=Color=true
			if (value != null
			    && value.StartsWith("{") && value.EndsWith("}"))
			{
				// For example, {a={b}} becomes a={b}: exactly one outer pair is removed.
				value = value.Substring(1, value.Length - 2);    // don't use .Trim('{', '}') which erases multiple '{}' signs
			}

			// A key matches a property of the ue200O.e.x type by display name or by name. A value
			// that Muc.t accepts is first passed through R, and only the first matching display
			// name of each property is used.
			Type type = ue200O.e.x;
			foreach (PropertyInfo info in type.GetProperties())
			{
				foreach (DisplayNameAttribute displayName in
					info.GetCustomAttributes(typeof(DisplayNameAttribute), true))
				{
					if (gy.yE(key, displayName.DisplayName)
					    || gy.yE(key, info.Name))
					{
						if (Muc.t(value))
						{
							value = R(value);
						}

						string upperName = info.Name.ToUpper();
						if (properties.ContainsKey(upperName))
						{
							properties[upperName] = new ConnectionProperty(info.Name, displayName.DisplayName, value);
						}
						else
						{
							properties.Add(upperName, new ConnectionProperty(info.Name, displayName.DisplayName, value));
						}

						break;
					}
				}
			}

			// Process other connection properties that are not defined in the connection properties type
			string[] otherNames = ue200O.e.A();
			// Names from ue200O.e.A() are stored with their own name as the display name; unlike
			// in the loop above, the value is not passed through R.
			for (int j = 0; j < otherNames.Length; j++)
			{
				string otherName = otherNames[j];
				if (gy.yE(key, otherName))
				{
					string upperName = otherName.ToUpper();
					if (properties.ContainsKey(upperName))
					{
						properties[upperName] = new ConnectionProperty(otherName, otherName, value);
					}
					else
					{
						properties.Add(upperName, new ConnectionProperty(otherName, otherName, value));
					}
				}
			}

			// Certain keywords also set fields, whatever happened to the dictionary above. Any key
			// not listed here, including one that matched a standard property, is also handed to
			// settings.t.
			if (gy.yC("User", key))
			{
				user = value;
			}
			else if (gy.yC("Password", key))
			{
				password = value;
			}
			else if (gy.yC("DSN", key))
			{
				dsn = value;
			}
			else if (gy.yC("driver", key))
			{
				driver = value;
			}
			else if (gy.yC("filedsn", key))
			{
				fileDsn = value;
			}
			else if (gy.yC("savefile", key))
			{
				saveFile = value;
			}
			else if (gy.yC("logfile", key))
			{
				logFile = value;
			}
			else if (gy.yC("verbosity", key))
			{
				try
				{
					I = Convert.ToInt32(value);
				}
				catch
				{
					I = 1;
				}
			}
			else if (gy.yC("RTK", key) || gy.yC("OEMKey", key))
			{
				runtimeKey = value;       // OEM key check
			}
			else if (gy.yC("OTHER", key))
			{
				// Special case: since it has nested '=' characters which fatal at tokenizing the connection string.
				if (!string.IsNullOrEmpty(value))
				{
					// Only pairs with exactly one '=' reach settings: a=1;b=c=d passes just a=1.
					string[] entries = value.Split(';');
					foreach (string entry in entries)
					{
						string trimmed = (entry != null) ? entry.Trim(' ') : "";
						if (!string.IsNullOrEmpty(trimmed))
						{
							string[] pair = trimmed.Split('=');
							if (pair.Length == 2)
							{
								settings.t(pair[0].Trim(' '), pair[1].Trim(' '));
							}
						}
					}
				}
			}
			else if (gy.yC("_persist_", key))
			{
				if (!string.IsNullOrEmpty(value))
				{
					// The _persist_ value is decoded with R as a whole, and then each of its
					// entries is decoded with R again before being stored.
					ic tokenizer = new ic(R(value));
					while (true)
					{
						ig token = tokenizer.J();
						if (null == token)
						{
							break;
						}
						string upperName = token.t.ToUpper();
						if (properties.ContainsKey(upperName))
						{
							properties[upperName] = new ConnectionProperty(token.t, token.t, R(token.G));
						}
						else
						{
							properties.Add(upperName, new ConnectionProperty(token.t, token.t, R(token.G)));
						}
					}
				}
			}
			else
			{
				if (key.StartsWith("_persist_", StringComparison.CurrentCultureIgnoreCase))
				{
					// Keys that merely start with _persist_ are added directly under their
					// upper-cased name.
					properties.Add(key.ToUpper(), new ConnectionProperty(key, key, R(value)));
				}
				else
				{
					settings.t(key, value);
				}
			}
		}

		/// <summary>
		/// Lookup order is the key already set on the handle, then a value in the local machine
		/// registry, in a 64-bit process also the 32-bit registry view, then the OEMKey and RTK
		/// environment variables. Empty registry values are skipped and failures at each step are
		/// swallowed, so the result is null when nothing is found.
		/// </summary>
		private string FindRuntimeKey()
		{
			string key =
			    runtimeKey;       // property OEMKey

			// Check reg for OEMKey or RTK, and the env variable too
			if (null == key)
			{
				try
				{
					Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\EvdeFen\\RT\\UEDFA", false);
					if (null != registryKey
					    && !string.IsNullOrEmpty(registryKey.GetValue("RTK") as string))
					{
						key = registryKey.GetValue("RTK") as string;		// found RTK, stop
					}
				}
				catch { }
			}

			if (null == key)
			{
				bool is64Bit = (IntPtr.Size == 8);
				if (is64Bit)
				{
					try
					{
						Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\EvdeFen\\RT\\UEDFA", false);
						if (null != registryKey
						    && !string.IsNullOrEmpty(registryKey.GetValue("RTK") as string))
						{
							key = registryKey.GetValue("RTK") as string;		// found RTK, stop
						}
					}
					catch { }

				}
			}

			if (null == key)
			{
				try
				{
					string variable = Environment.GetEnvironmentVariable("OEMKey");
					if (string.IsNullOrEmpty(variable))
					{
						variable = Environment.GetEnvironmentVariable("RTK");
					}

					if (!string.IsNullOrEmpty(variable))
					{
						key = variable;
					}
				}
				catch { }
			}

			return key;
		}

		/// <summary>
		/// Wraps GetVersionEx so that ValidateLicense can tell server systems from workstation
		/// systems.
		/// </summary>
		private static class NativeMethods
		{
			[StructLayout(LayoutKind.Sequential)]
			internal struct OsVersionInfoEx
			{
				public int dwOSVersionInfoSize;
				public int dwMajorVersion;
				public int dwMinorVersion;
				public int dwBuildNumber;
				public int dwPlatformId;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
				public string szCSDVersion;
				public Int16 wServicePackMajor;
				public Int16 wServicePackMinor;
				public Int16 wSuiteMask;
				public byte wProductType;
				public byte wReserved;
			}

			[DllImport("kernel32.dll", EntryPoint = "GetVersionEx")]
			static internal extern bool GetVersionEx(ref OsVersionInfoEx versionInfo);

			/// <summary>
			/// wProductType 1 is the Windows workstation product type, so any other value counts as
			/// a server. A failed call also counts as a server, and a non-NT platform throws.
			/// </summary>
			internal static bool IsServerOperatingSystem()
			{
				if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					OsVersionInfoEx versionInfo = new OsVersionInfoEx();
					// GetVersionEx requires the size field to hold the struct size before the
					// call.
					versionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfoEx));
					if (GetVersionEx(ref versionInfo))
					{
						return (versionInfo.wProductType != 1);
					}
				}
				else
				{
					string message = string.Format("GetVersionEx not supported on current operating system ({0}).", Environment.OSVersion.ToString());
					throw new SystemException(message);
				}

				return true;
			}
		}

		/// <summary>
		/// Throws on failure instead of returning a code. When aap returns false, the exception
		/// carries its message or a default text. After that, unless one of its two out flags is
		/// set, a server operating system needs ue200O.t.k to accept the license text or ue200O.t.v
		/// to give PRO or ENT. days goes through aap for OpenConnection's expiry notice.
		/// </summary>
		private void ValidateLicense(ref int days)
		{
			int code = 0;
			bool serverLicensed = false;
			bool serverCheckWaived;
			string message = "";
			bool valid =
			    ue200O.t.aap(out message, out code, ref days, ref serverLicensed, out serverCheckWaived);

			if (!valid)
			{
				if (string.IsNullOrEmpty(message))
				{
					message = "The license for this product has already expired or is not valid";
				}
				throw new Exception(message);
			}

			if (!serverLicensed && !serverCheckWaived)
			{
				string licenseInfo = message;
				if (NativeMethods.IsServerOperatingSystem())
				{
					bool serverLicense = ue200O.t.k(licenseInfo);
					string edition = ue200O.t.v(licenseInfo);
					if (!serverLicense && !("PRO".Equals(edition)) && !("ENT".Equals(edition)))
					{
						throw new Exception("A server license is required to use the " + ue200O.e.l + " on a server operating system.");
					}
				}
			}
		}

		private Muh OpenConnection()
		{
			return OpenConnection(true, true);
		}

		/// <summary>
		/// Refreshes the runtime key and checks the license once per handle, through
		/// ValidateLicense without a key or ue200O.t.l with one. It then asks connectionFactory for
		/// a connection built from BuildConnectionString. With deferLicenseError a license failure
		/// is only stored and the connect still runs; without it the failure is returned first. A
		/// handle that is already connected gets Mul.RF.
		/// </summary>
		private Muh OpenConnection(bool checkLicense, bool deferLicenseError)
		{
			runtimeKey = this.FindRuntimeKey();

			int days = -1;

			if (checkLicense && !licenseChecked)
			{
				try
				{
					if (null == runtimeKey)
					{
						ValidateLicense(ref days);
					}
					else
					{
						if (!ue200O.t.l(runtimeKey))
						{
							throw new Exception("Invalid runtime key license.");
						}
					}

					licenseChecked = true;		// done
				}
				catch (Exception unex)
				{
					if (deferLicenseError)
					{
						licenseError = Mul.Rm.t(unex.Message);
					}
					else
					{
						return Mul.Rm.t(unex.Message);
					}
				}
			}

			// For example, days 12 sets the notice, while 0, 31 or the untouched -1 do not; days
			// only changes when ValidateLicense runs.
			if (days > 0
			    && days <= 30)
			{
				expiryNotice = ue200O.e.L;
			}

			if (connected)
			{
				return Mul.RF;
			}

			// The factory name carries the process bitness, for example WIN ODBC Driver 64-bit.
			string driverName = "WIN ODBC Driver";
			if (IntPtr.Size == 4)
			{
				driverName += " 32-bit";
			}
			else if (IntPtr.Size == 8)
			{
				driverName += " 64-bit";
			}

			Muh error = null;
			// The factory is created once per handle and reused when reconnecting.
			if (null == this.connectionFactory)
			{
				this.connectionFactory = of.W(new MuX(driverName));
			}

			try
			{
				this.connection = (ow)this.connectionFactory.OS(driverName, this.BuildConnectionString());
				// connection is kept even when E() fails, but connected stays false. A stored
				// auto-commit choice is applied before the handle is marked connected.
				if (this.connection.E())
				{
					if (this.autoCommit.HasValue)
					{
						this.W().t(this.autoCommit.Value == 1);
					}

					connected = true;
				}
			}
			catch (wu wx)
			{
				// wu exceptions map to Mul.RP, and every other exception to Mul.Rm.
				error = Mul.RP.t(wx.Message);
			}
			catch (Exception unex)
			{
				error = Mul.Rm.t(unex.Message);
			}

			if (!string.IsNullOrEmpty(logFile))
			{
				if (null != base.q())
				{
					base.q().G(this);
				}

				G(this);
			}

			if (!string.IsNullOrEmpty(logFile)
			    && null != properties)
			{
				// Properties that the connection's Ot accepts are skipped; the rest are logged
				// with their values passed through gy.dK.
				foreach (string key in properties.Keys)
				{
					ConnectionProperty property = properties[key];

					if (null != this.connection
					    && this.connection.Ot(property.Name()))
					{
						continue;
					}

					L(Mvn.s, null, "Connection Property: {0} = {1}", property.Name(), gy.dK(property.Name(), property.Value(), ue200O.P.n()));
				}
			}

			L(Mvn.s, null, "Encoding Setting: Driver Unicode = {0}", Mug.j);
			L(Mvn.s, null, "Encoding Setting: Application Unicode = {0}", Mug.gdd);
			L(Mvn.s, null, "Encoding Setting: Ansi Codepage = {0}", Mug.X);

			return error;
		}

		/// <summary>
		/// Built on the first call from whatever connection exists then, and reused afterwards.
		/// </summary>
		public Mvi Bo()
		{
			if (null == metadata)
			{
				metadata = new Mvi(this.connection);
			}
			return metadata;
		}

		/// <summary>
		/// Catalog usage is decided in order: a configured value from h().z(); 0 when the
		/// connection's mg check for ReturnCatalog (default true) fails; otherwise 3. F derives
		/// SQL_CATALOG_NAME, SQL_CATALOG_TERM, catalog usage and maximum catalog name length from
		/// it.
		/// </summary>
		internal int BJ()
		{
			int? support = h().z();
			if (!support.HasValue
			    && this.connection != null && !this.connection.mg("ReturnCatalog", true))
			{
				support = 0;
			}
			if (!support.HasValue && tll.M.J(jeQ.DEFAULT_SUPPORT_CATALOG_NAME))
			{
				support = 3;
			}
			if (!support.HasValue)
			{
				support = 3; // combined
			}

			return support.Value;
		}

		/// <summary>
		/// Same precedence as BJ, using h().jt() and ReturnSchema; F derives the schema term, usage
		/// and maximum name length from it.
		/// </summary>
		internal int Bq()
		{
			int? support = h().jt();
			if (!support.HasValue
			    && this.connection != null && !this.connection.mg("ReturnSchema", true))
			{
				support = 0;
			}
			if (!support.HasValue && tll.M.J(jeQ.DEFAULT_SUPPORT_SCHEMA))
			{
				support = 3;
			}
			if (!support.HasValue)
			{
				support = 3; // combined
			}

			return support.Value;
		}

		internal string Bi()
		{
			string open;
			string close;
			string quote;
			// A configured quote string contributes only its first character. Otherwise the
			// default open and close values, a double quote unless configured, are used when gy.yC
			// holds for the pair, and a plain double quote when it does not.
			if (!string.IsNullOrEmpty(this.settings.js()))
			{
				// first, use the requested quote char if that's possible
				quote = this.settings.js().Substring(0, 1);
			}
			else
			{
				// otherwise look at what default we'd like to use
				open = tll.M.i(jeQ.DEFAULT_IDENTIFIER_QUOTE_OPEN, "\"");
				close = tll.M.i(jeQ.DEFAULT_IDENTIFIER_QUOTE_CLOSE, "\"");

				if (gy.yC(open, close))
				{
					// use the symmetrical quote char if possible
					quote = open;
				}
				else
				{
					// otherwise revert to the ODBC standard quote char.
					quote = "\"";
				}
			}

			return quote;
		}

		/// <summary>
		/// 0 when not configured; F reports it for SQL_MAX_TABLE_NAME_LEN.
		/// </summary>
		internal int Bz()
		{
			int length = 0;

			int? configured = h().jo();
			if (configured.HasValue)
			{
				length = configured.Value;
			}
			return length;
		}

		/// <summary>
		/// Returns Muc.C's output, computed with h().jh(), when that call succeeds; empty input or
		/// a failing call comes back unchanged. BE and AppendPersistedProperties store values
		/// through this.
		/// </summary>
		public string q(string text)
		{
			string encrypted;
			if (!string.IsNullOrEmpty(text)
			    && Muc.C(text, h().jh(), out encrypted))
			{
				return encrypted;
			}

			return text;
		}

		/// <summary>
		/// The counterpart used when reading values: Muc.n's output when it succeeds, otherwise the
		/// text unchanged, so values it does not accept pass through.
		/// </summary>
		public string R(string text)
		{
			string decrypted;
			if (!string.IsNullOrEmpty(text)
			    && Muc.n(text, out decrypted))
			{
				return decrypted;
			}

			return text;
		}

		/// <summary>
		/// Not connected gives Mul.RH, and without a factory the handle is just marked
		/// disconnected. A throwing Bl gives Mul.Ri and leaves connected true. The connection field
		/// is never cleared here; i does that.
		/// </summary>
		private Muh CloseConnection()
		{
			if (!connected)
			{
				return Mul.RH;
			}

			Muh error = null;

			if (null == this.connectionFactory)
			{
				this.connected = false;
				return error;
			}

			try
			{
				this.connectionFactory.Bl(this.connection);

				this.connected = false;
			}
			catch
			{
				error = Mul.Ri;
			}

			return error;
		}

		/// <summary>
		/// Any value outside 0 to 3 maps to prompt.
		/// </summary>
		private string GetPromptModeName(int mode)
		{
			switch (mode)
			{
				case DriverNoPrompt: return "noprompt";
				case DriverComplete: return "complete";
				case DriverPrompt: return "prompt";
				case DriverCompleteRequired: return "complete required";
				default: return "prompt";
			}
		}

		// helper to add all user input as a connection string for the prompt dialog.
		private string BuildPromptConnectionString(string[] excluded)
		{
			// Each kept property is written as DisplayName=Value followed by ';', in dictionary
			// order. An excluded name matches either the display name or the name.
			StringBuilder builder = new StringBuilder();
			foreach (ConnectionProperty property in properties.Values)
			{
				bool skip = false;
				if (null != excluded
				    && excluded.Length > 0)
				{
					foreach (string name in excluded)
					{
						if (gy.yE(name, property.DisplayName()) || gy.yE(name, property.Name()))
						{
							skip = true;
							break;
						}
					}
				}
				if (!skip)
				{
					builder.Append(property.DisplayName()).Append("=").Append(property.Value()).Append(";");
				}
			}

			string result = builder.ToString();
			return result;
		}

		// helper to build the connection string for the connection
		private string BuildConnectionString()
		{
			// Starts from the DefaultValue of every property of ue200O.e.x under its lower-cased
			// name. It then writes the current properties under the same lower-cased names,
			// followed by the log size, query cache, prompt mode and other entries.
			AAt<string, string> values = new AAt<string, string>();

			if (ue200O.e.x != null)
			{
				foreach (PropertyInfo info in ue200O.e.x.GetProperties())
				{
					foreach (DefaultValueAttribute defaultValue in
						info.GetCustomAttributes(typeof(DefaultValueAttribute), false))
					{
						string text = defaultValue.Value == null ? "" : defaultValue.Value.ToString();
						values.x(info.Name.ToLower(), text);
					}
				}
			}

			if (properties != null)
			{
				foreach (ConnectionProperty property in properties.Values)
				{
					values.x(property.Name().ToLower(), property.Value());
				}
			}

			if (!string.IsNullOrEmpty(h().R()))
			{
				values.x("maxlogfilesize", h().R());
			}

			// querycache is passed only when settings.s() is positive.
			if (!(settings.s() <= 0))
			{
				values.x("querycache", settings.s().ToString());
			}
			values.x("promptmode",
			    this.GetPromptModeName(promptMode));

			string other = null;
			if (values.ContainsKey("other"))
			{
				other = values.u("other");
			}

			// For example, other a=1 becomes a=1;IntConfigGUIAvailable=false, and with no other
			// the entry is just IntConfigGUIAvailable=false.
			if (string.IsNullOrEmpty(other))
			{
				other = "";
			}
			else
			{
				other += ";";
			}

			other = other + "IntConfigGUIAvailable=false";
			values.x("other", other);

			List<string> keys = new List<string>();
			AQR keyEnumerator = values.R();
			while (keyEnumerator.jO())
			{
				keys.Add(keyEnumerator.jm().ToString());
			}

			// Keys are sorted so the same keywords always produce the same string.
			keys.Sort();

			iP builder = new iP();
			foreach (string key in keys)
			{
				builder.G(key, values.u(key).ToString());
			}

			string result = builder.h();
			return result;
		}

		/// <summary>
		/// Collects the connection's keys that start with _persist_, in any case, and have
		/// non-empty values, as key=value pairs joined by ';', with each value passed through fv.u.
		/// It returns null rather than an empty string when there are none. The key enumerator is
		/// disposed in finally.
		/// </summary>
		private string GetPersistedProperties(ow connectionHandle)
		{
			StringBuilder builder = new StringBuilder();
			Aet<string> keys = connectionHandle.pS().u();
			try
			{
				while (keys.MoveNext())
				{
					string key = keys.get_Current();
					if (key != null
					    && key.StartsWith("_persist_", StringComparison.InvariantCultureIgnoreCase))
					{
						string value = connectionHandle.pp(key);
						if (!string.IsNullOrEmpty(value))
						{
							if (builder.Length > 0)
							{
								builder.Append(";");
							}
							builder.Append(key).Append("=").Append(fv.u(value));
						}
					}
				}
			}
			finally
			{
				if (keys != null)
				{
					((IDisposable)keys).Dispose();
				}
			}

			string result = builder.Length > 0 ? builder.ToString() : null;
			return result;
		}

		// Rebuilds the connection string without the persisted properties.
		private string RemovePersistedProperties(string connectionString)
		{
			// Entries whose name starts with _persist_ in exactly that case are dropped, and so
			// are entries with an empty name. Every other entry is written back as H=G followed by
			// ';'.
			ic tokenizer = new ic(connectionString);
			tokenizer.R(true);

			StringBuilder builder = new StringBuilder();
			while (true)
			{
				ig token = tokenizer.J();
				if (null == token)
				{
					break;
				}

				if (!string.IsNullOrEmpty(token.t))
				{
					if (token.t.StartsWith("_persist_"))
					{
						continue;
					}
					builder.Append(token.H).Append("=").Append(token.G).Append(";");
				}
			}

			string result = builder.ToString();
			return result;
		}

		// Similar to RemovePersistedProperties, but appends the connection's persisted properties.
		private string AppendPersistedProperties(string connectionString)
		{
			ic tokenizer = new ic(connectionString);
			tokenizer.R(true);

			StringBuilder builder = new StringBuilder();
			while (true)
			{
				ig token = tokenizer.J();
				if (null == token)
				{
					break;
				}

				if (!string.IsNullOrEmpty(token.t))
				{
					if (token.t.StartsWith("_persist_"))
					{
						continue;
					}
					builder.Append(token.H).Append("=").Append(token.G).Append(";");
				}
			}

			// The connection's current persisted values are appended as one quoted _persist_ entry
			// encoded with q, which SetProperty's _persist_ branch can read back.
			string persisted = GetPersistedProperties(this.connection);
			if (!string.IsNullOrEmpty(persisted))
			{
				builder.Append("_persist_=\"").Append(this.q(persisted)).Append("\"");
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Only negative lengths are measured here, and W uses non-negative lengths directly. The
		/// encoding picks the OdbcEncoding counter for UCS-2, UCS-4 or UTF-8, with GetCharCountA
		/// for anything else.
		/// </summary>
		private static int GetCharCount(IntPtr pointer, int length, int encoding)
		{
			if (length < 0)
			{
				if (pointer == IntPtr.Zero)
				{
					return 0;
				}
				if (encoding == EncodingUcs2)
				{
					return OdbcEncoding.GetCharCountUCS2(pointer);
				}
				if (encoding == EncodingUcs4)
				{
					return OdbcEncoding.GetCharCountUCS4(pointer);
				}
				if (encoding == EncodingUtf8)
				{
					return OdbcEncoding.GetCharCountUTF8(pointer, NullTerminated);
				}
				return OdbcEncoding.GetCharCountA(pointer);
			}
			return 0;
		}

		#endregion

		#region Nested type: ConnectionProperty

		/// <summary>
		/// Holds a name, a display name and a value that never change; SetProperty and
		/// ParseConnectionString replace whole entries instead of editing them.
		/// </summary>
		private sealed class ConnectionProperty
		{
			#region Fields

			private string name; // attribute name

			private string displayName; // display name

			private string value; // value of attribute

			#endregion

			public ConnectionProperty(string name, string displayName, string value)
			{
				this.name = name;
				this.displayName = displayName;
				this.value = value;
			}

			#region Properties

			public string Name()
			{
				return name;
			}

			public string DisplayName()
			{
				return displayName;
			}

			public string Value()
			{
				return value;
			}

			#endregion
		} // class - ConnectionProperty

		#endregion
	} // class - MvR
}
// namespace - ue200O
