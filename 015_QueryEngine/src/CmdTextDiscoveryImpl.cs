/*
 * Runs a batch of commands one after another and presents their results through a single
 * result-set object. MultiStatement holds the command array and a cursor index; Execute runs the
 * command at the cursor and wraps its result in a MultipleResultSetReader. The reader forwards row
 * and column calls to the current result, and its IsReadOnly method moves the shared cursor
 * forward, runs the next command and swaps in its result. Close on the reader closes the current
 * result and then every command in the batch.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

namespace QueryEngine {
	internal class MultipleResultSetReader : IResultSet, IFlagProvider {
		private MultiStatement statement;
		private IResultSet current;

		public MultipleResultSetReader(MultiStatement owner, IResultSet first) {
			statement = owner;
			current = first;
		}

		/// <summary>
		/// Advances rather than inspects: returns true once the next command has run and its result
		/// is current, and false when the batch is exhausted or the command returned null. With
		/// three commands, Execute runs index 0, the first two calls here run 1 and 2, and the
		/// third returns false.
		/// </summary>
		public bool IsReadOnly() {
			try {
				// Cleared first so that, on failure or at the end, the forwarding methods return
				// their empty defaults.
				current = null;
				if (!statement.MoveNextStatement()) return false;
				CommandBase next = statement.GetCurrentStatement();
				if (next is null) throw new ConnectionException("EvdeFenStatement", ErrorFactory.y("No statement to execute."));
				IResultSet result = next.Execute(statement.cs());
				if (result is null) return false;
				current = result;
				return true;
			} catch (Exception ex) {
				// The missing-statement error thrown inside the try is caught here too and
				// rethrown as this ConnectionException.
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex));
			}
		}

		/// <summary>
		/// Returns false only when a current result exists and implements IParameterSet.
		/// </summary>
		public bool IsEnabled() { if (current is null || !(current is IParameterSet)) { return true; } else { return false; } }

		public bool HasRows() {
			try {
				if (current != null) return current.HasRows();
			} catch (Exception ex) {
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex), ex);
			}
			return false;
		}
		public bool IsClosed() {
			try {
				if (current != null) return current.IsClosed();
			} catch (Exception ex) {
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex), ex);
			}
			return false;
		}

		public bool HasRowAt(int index) {
			try {
				if (current != null) return current.HasRowAt(index);
			} catch (Exception ex) {
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex), ex);
			}
			return false;
		}
		public void Close() {
			try {
				if (current != null) current.Close();
				if (statement != null) statement.CloseAll();
			} catch (Exception ex) {
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex), ex);
			}
		}
		public ColumnDefinition[] GetColumns() {
			try {
				if (current != null) return current.GetColumns();
			} catch (Exception ex) {
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex), ex);
			}
			return null;
		}
		public object GetValueAt(int index) {
			try {
				return current.GetValueAt(index);
			} catch (Exception ex) {
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex), ex);
			}
		}
		public object GetValueRange(int start, int count) {
			try {
				return current.GetValueRange(start, count);
			} catch (Exception ex) {
				throw new ConnectionException("MultipleResultSet", CryptoException.e(ex), ex);
			}
		}
		public int GetRowCount() {
			if (current != null) return current.GetRowCount();
			return 0;
		}
		public int GetFieldCount() {
			if (current != null) return current.GetFieldCount();
			return -1;
		}
		public void CloseInto(IValueSink sink) { current.CloseInto(sink); }
		public IResultSet GetCurrentReader() { IResultSet reader = current; return reader; }
	}

	internal class MultiStatement : CommandBase {
		private CommandBase[] statements;
		private MultipleResultSetReader reader;
		private int index = -1;
		public MultiStatement(ConnectionBase connection, CommandBase[] commands) {
			R = connection;
			statements = commands;
			reader = null;
			// Starts at 0, overriding the -1 initializer, so Execute runs the first command
			// without a prior MoveNextStatement call.
			index = 0;
		}
		public bool MoveNextStatement() {
			index++;
			if (index > -1 && index < statements.Length) {
				CommandBase current = GetCurrentStatement();
				this.f = current.cu();
				cno = current.cw();
				cnn = current.cN();
				return true;
			} else {
				this.f = null;
				// Past the end the index becomes -2; a further call only raises it to -1, which
				// fails the range test and resets it to -2, so the batch stays exhausted.
				index = -2;
				return false;
			}
		}
		public CommandBase GetCurrentStatement() {
			if (statements is null) return null;
			if (index >= statements.Length || index < 0) return null;
			return statements[index];
		}
		public override IResultSet Execute(ParameterList parameters) {
			this.X = parameters;
			CommandBase current = GetCurrentStatement();
			if (current is null) throw new ConnectionException("EvdeFenStatement", ErrorFactory.y("No statement to execute."));
			IResultSet result = current.Execute(this.X);
			reader = new MultipleResultSetReader(this, result);
			return reader;
		}
		public override int GetCombinedFlags() {
			int flags = 0;
			if (statements != null) {
				foreach (CommandBase current in statements) {
					// Flags of all commands are ORed, so flags 1 and 2 give 3; with statements
					// null the result is 0.
					flags |= current.GetCombinedFlags();
				}
			}
			return flags;
		}
		public override void CloseAll() {
			Exception error = null;
			if (statements != null) {
				foreach (CommandBase current in statements) {
					try { current.CloseAll(); }
					catch (Exception e) { if (error is null) { error = e; } }
				}
				index = -1;
				statements = null;
				f = null;
			}
			if (error != null) throw error;
		}
		protected internal override IResultSet CreateReader() { IResultSet result = null; return result; }
	}

}
