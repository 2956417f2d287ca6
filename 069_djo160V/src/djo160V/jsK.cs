/*
 * Holds one prepared statement's state across the prepare, long-data and execute calls, and
 * forwards the work to a jsH executor. F sets the statement, the parameter count and the long-data
 * slots that w, q and p read; before F the count is zero. w appends byte chunks per parameter, p
 * checks the arrays, merges the chunks into the values, names the parameters by position and runs
 * the statement, and a resets the chunks. Ids come from a static counter shared by all instances.
 */
using System;
using System.IO;

namespace djo160V
{
	internal abstract class jsK
	{
		private int statementId;

		private jsg statement;

		private int[] parameterTypes;

		private object[] parameterValues;

		private object[] longData;

		private int parameterCount;

		private jsH executor;

		/// <summary>
		/// The last id handed out, shared by every instance.
		/// </summary>
		private static int lastStatementId = 0;

		public jsK(jsH executor)
		{
			this.executor = executor;
			int a = 0;
			this.statementId = jsK.NextStatementId();
			this.parameterCount = a;
			this.parameterValues = null;
			this.parameterTypes = null;
			this.longData = null;
		}

		public void u(jUX channel, jZX packet)
		{
			this.executor.l(channel, packet);
		}

		public int F()
		{
			return this.parameterCount;
		}

		public int N()
		{
			int a = this.statementId;
			return a;
		}

		/// <summary>
		/// Reads from the value array stored by the last p call.
		/// </summary>
		public object o(int index)
		{
			return this.parameterValues[index];
		}

		public int[] j()
		{
			return this.parameterTypes;
		}

		/// <summary>
		/// Clears stored long data by allocating fresh slots, but only when slots already exist,
		/// that is, after F.
		/// </summary>
		public void a()
		{
			if (this.longData != null)
			{
				this.longData = new object[this.parameterCount];
			}
		}

		public object F(jsg statement, int characterSet)
		{
			object a;
			this.statement = statement;
			this.parameterCount = this.statement.d.H().c();
			this.longData = new object[this.parameterCount];
			jsd[] parameterColumns = new jsd[this.parameterCount];
			int i = 0;
			while (i < this.parameterCount)
			{
				// Every parameter gets an identical descriptor named ? with fixed numeric
				// attributes.
				parameterColumns[i] = new jsd("", "", "", "?", "", characterSet, 0, 253, 128, 0);
				i++;
			}
			// Result columns are described only when the statement type is exactly SELECT, so a
			// SELECT VARIABLE statement reports none.
			int columnCount = ("SELECT".Equals(statement.R()) ? this.statement.d.bbr.c() : 0);
			jsd[] columns = new jsd[columnCount];
			for (i = 0; i < columnCount; i++)
			{
				UV column = this.statement.d.bbr.l(i);
				columns[i] = new jsd("", column.V, column.V, column.a, column.t, characterSet, 0, 253, 0, 0);
			}
			a = new jUZ(this.statementId, columns, parameterColumns);
			return a;
		}

		public object p(int[] types, object[] values, int characterSet, int options)
		{
			bool flag;
			byte[] data;
			int type;
			object value;
			object result;
			// A null array skips the length check; a non-null one must match parameterCount
			// exactly.
			if (types == null || types.Length == this.parameterCount) {
				flag = false;
			} else {
				flag = true;
			}
			if (flag)
			{
				throw new jUF(3, jsA.y("The type of the parameters specified is not valid.", new object[0]));
			}
			if (values == null || values.Length == this.parameterCount) {
				flag = false;
			} else {
				flag = true;
			}
			if (flag)
			{
				throw new jUF(3, jsA.y("The number of parameters specified is not valid.", new object[0]));
			}
			this.parameterTypes = types;
			this.parameterValues = values;
			// Long data is merged only for parameter types 15, 253 and 254: the existing value,
			// cast to string, comes first and the decoded chunks follow, so the value "ab" with
			// long data decoding to "cd" becomes "abcd". Long data for any other type is left out
			// of the value.
			for (int i = 0; i < this.parameterCount; i++)
			{
				data = (byte[])this.longData[i];
				if (data != null)
				{
					type = this.parameterTypes[i];
					if (type == 15 || type == 253 || type == 254)
					{
						value = this.parameterValues[i];
						jRR text = new jRR();
						if (value != null)
						{
							text.Tn((string)value);
						}
						text.Tn(jUC.y(data, characterSet));
						this.parameterValues[i] = text.ToString();
					}
				}
			}
			jXM<EF> parameters = new jXM<EF>();
			for (int i = 0; i < this.parameterCount; i++)
			{
				// Parameters are named by 1-based position: "1", "2" and so on.
				parameters.Add(new EF(string.Concat((i + 1)), this.parameterValues[i]));
			}
			try
			{
				object outcome = this.executor.I(this.statement.d, this.statement.H(), parameters, options);
				if (outcome is jUU)
				{
					((jUU)outcome).y(true);
				}
				result = outcome;
			}
			catch (jUF ex)
			{
				// Executor failures are rethrown as jUF with code 2, carrying the text jOQ.u
				// builds from the original.
				throw new jUF(2, jOQ.u(ex));
			}
			return result;
		}

		/// <summary>
		/// Appends a chunk to a parameter's long data. An index outside 0 to parameterCount-1, or
		/// null data, is ignored without error. The old and new bytes are written into a fresh jRP,
		/// whose P() result replaces the slot; the buffer is closed afterwards and an IOException
		/// from closing is swallowed.
		/// </summary>
		public void w(int index, byte[] data)
		{
			int flag;
			if (index > -1 && index < this.parameterCount) {
				flag = 0;
			} else {
				flag = -1;
			}
			if (flag != -1 && data != null)
			{
				jRP buffer = new jRP();
				try
				{
					byte[] item = (byte[])this.longData[index];
					try
					{
						if (item != null)
						{
							buffer.nr(item);
						}
						buffer.nr(data);
					}
					catch (IOException iOException)
					{
						throw new jUF(-1, jOQ.u(iOException));
					}
					this.longData[index] = buffer.P();
				}
				finally
				{
					try
					{
						buffer.nJ();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		public bool q(int index)
		{
			bool flag;
			if ((index <= -1 ? true : !(index < this.parameterCount)))
			{
				flag = false;
			}
			else if (this.longData[index] == null)
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Counts up to 999999, then wraps: after 999998 the next call gives 999999, and the call
		/// after that gives 0.
		/// </summary>
		private static int NextStatementId()
		{
			if (jsK.lastStatementId >= 999999)
			{
				jsK.lastStatementId = 0;
			}
			else
			{
				jsK.lastStatementId++;
			}
			return jsK.lastStatementId;
		}
	}
}
