/*
 * Turns messages and caught exceptions into ActiveDirectoryException objects, and supplies the
 * message table used when formatting text. WrapException and
 * CreateActiveDirectoryExceptionWithInner both walk an InnerException chain and ask TryReadError
 * at each level for a message, kind and SQLSTATE. The first level that yields them wins; if none
 * does, the defaults stand. A single static instance holds the table, and Format hands that
 * instance with its arguments to CoreInitializer.q.
 */
namespace QueryRewriting {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;

	using System.Data.CData.ActiveDirectory;
	using EvdeFen.Sql;

	internal class ExceptionFactory2 : IStringTransform {
		private static ExceptionFactory2 instance = new ExceptionFactory2();
		/// <summary>
		/// Maps each exact message template, including its {0} placeholders, to its translated
		/// text; Localize reads it.
		/// </summary>
		private LookupTable<string, string> translations = null;

		public ExceptionFactory2() {
			translations = new LookupTable<string, string>();
			translations.j("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
			translations.j("The command could not be executed within the specified timeout.", "TBD");
			translations.j("The connection is already open.", "TBD");
			translations.j("Cannot execute a command on a closed connection.", "TBD");
			translations.j("You must specify a connection object before executing the command.", "TBD");
			translations.j("Cannot read a closed data reader.", "TBD");
			translations.j("Cannot access values on result set without calling Read() at least once.", "TBD");
			translations.j("Cannot read past the last record in the result set.", "TBD");
			translations.j("This method or property cannot be called on Null values.", "TBD");
			translations.j("The specified command cannot be executed when offline.", "TBD");
			translations.j("A connection must be opened before it can be tested.", "TBD");
			translations.j("Invalid attempt to call NextResult when reader is closed.", "TBD");
			translations.j("The requested collection ({0}) is not defined.", "TBD");
			translations.j("The provider does not support bytes type now.", "TBD");
			translations.j("Invalid parameters.", "TBD");
			translations.j("The parameterized query expects the parameter '{0}', which was not supplied.", "TBD");
		}

		/// <summary>
		/// For a DriverException, the first record that ExceptionFactory.M maps to a non-null
		/// mapping supplies all three values, and records with no mapping are skipped. If no record
		/// maps, the SqlStateException test still runs. Returning false leaves every ref value as
		/// the caller set it.
		/// </summary>
		private static bool TryReadError(Exception exception, ref string message, ref int kind, ref string sqlState) {
			DriverException driverException = exception as DriverException;
			if (driverException != null) {
				IEnumerator<ErrorRecord> records = driverException.GetRecords().GetEnumerator();
				try {
					while (records.MoveNext()) {
						ErrorRecord record = records.Current;
						ErrorMapping mapping = ExceptionFactory.M(record, exception);
						if (mapping == null) {
							continue;
						}
						message = mapping.g;
						kind = mapping.H;
						sqlState = mapping.e;
						return true;
					}
				}
				finally {
					// Runs on the early return too, so the enumerator is disposed on every path.
					if (records != null) {
						records.Dispose();
					}
				}
			}
			SqlStateException sqlStateException = exception as SqlStateException;
			if (sqlStateException != null) {
				message = sqlStateException.Message;
				kind = sqlStateException.GetExceptionType();
				sqlState = sqlStateException.GetSqlState();
				return true;
			}
			return false;
		}

		/// <summary>
		/// If no level of the chain yields an error, the result keeps kind 0, an empty SQLSTATE and
		/// the full ToString text, stack trace included. Example: an outer exception wrapping a
		/// SqlStateException fails at the first level, and the second level supplies that
		/// exception's Message, type and state. The caller's exception always becomes the inner
		/// exception.
		/// </summary>
		public static Exception WrapException(Exception exception) {
			int kind = 0;
			string sqlState = "";
			string message = exception.ToString();
			Exception current = exception;
			while (current != null) {
				if (TryReadError(current, ref message, ref kind, ref sqlState)) {
					break;
				}
				current = current.InnerException;
			}
			ActiveDirectoryException result = new ActiveDirectoryException(kind, sqlState, message, exception);
			return result;
		}

		/// <summary>
		/// The table is consulted only when language equals CoreInitializer.O. For any other
		/// language, or text with no entry, the text is returned unchanged. A null language throws,
		/// because Equals is called on it.
		/// </summary>
		public string Localize(string language, string text) {
			string result = text;
			bool k = !language.Equals(CoreInitializer.O);
			if (!k) {
				string translated = translations.t(text);
				k = translated == null;
				if (!k) {
					result = translated;
				}
			}
			string m = result;
			return m;
		}

		public static string Format(string format, params Object[] args) {
			string d = CoreInitializer.q(instance, format, args);
			return d;
		}

		/// <summary>
		/// Both DbException factories route through CreateActiveDirectoryExceptionWithInner; only
		/// the declared return type differs.
		/// </summary>
		public static DbException CreateDbException(string message) {
			DbException b = CreateActiveDirectoryExceptionWithInner(message, (Exception) null);
			return b;
		}

		public static DbException CreateDbExceptionWithInner(string message, Exception inner) {
			DbException d = CreateActiveDirectoryExceptionWithInner(message, inner);
			return d;
		}

		public static ActiveDirectoryException CreateActiveDirectoryException(string message) {
			ActiveDirectoryException b = CreateActiveDirectoryExceptionWithInner(message, (Exception) null);
			return b;
		}

		/// <summary>
		/// The caller's message is kept unless some level of inner's chain yields one, which then
		/// replaces it. A null inner skips the loop and gives kind 0 with an empty SQLSTATE.
		/// </summary>
		public static ActiveDirectoryException CreateActiveDirectoryExceptionWithInner(string message, Exception inner) {
			int kind = 0;
			string sqlState = "";
			Exception current = inner;
			while (current != null) {
				if (TryReadError(current, ref message, ref kind, ref sqlState)) {
					break;
				}
				current = current.InnerException;
			}
			ActiveDirectoryException n = new ActiveDirectoryException(kind, sqlState, message, inner);
			return n;
		}
	}
}
