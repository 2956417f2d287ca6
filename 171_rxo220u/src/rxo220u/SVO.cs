/*
 * Buffers incoming rows so that a column schema can be inferred from them before any row is
 * written. HQ sets the table name from the query or the TableName input and reads PageSize from
 * the connection through WW, with 100 passed in. It then runs the query through context.sZ with
 * itself as the receiver, so yJ is called once per row. Rows wait in pendingRows until rowCount
 * reaches pageSize. Flush then emits the schema once, built from the buffered rows, followed by
 * those rows, and WriteRow sends later rows straight out.
 */
using System;
using rxo220u;

namespace rxo220u
{
	internal abstract class SVO : fV, uh
	{
		public abstract fV m();

		public void HQ(cef context)
		{
			JMV query = (JMV)context.kX("query");
			tB connection = (tB)context.kX("connection");
			if (query == null)
			{
				this.tableName = context.kc("TableName");
			}
			else
			{
				this.tableName = query.O().C();
			}
			this.schemaWritten = false;
			this.context = context;
			this.pendingRows = new JQl<cOA>();
			this.pageSize = connection.WW("PageSize", 100);
			// When pO.YF does not hold for rows@next, rowCount starts past pageSize, so the first
			// yJ call flushes at once: the schema is built from an empty buffer, and every row is
			// written directly.
			bool flag = pO.YF(context.kc("rows@next"));
			if (!flag)
			{
				this.rowCount = this.pageSize + 1;
				context.sZ(this.m(), context.JQ(), this, null);
			}
			else
			{
				// Otherwise buffering starts from zero. With pageSize 100 and 30 rows, all 30
				// wait, and the Flush after sZ writes the schema from them. With 150 rows, the
				// 101st triggers the flush, and rows 101 onward are written directly.
				this.rowCount = 0;
				context.sZ(this.m(), context.JQ(), this, null);
				this.Flush();
			}
		}

		public string yg()
		{
			string result = null;
			return result;
		}

		public void yJ(cOA row)
		{
			bool flag = this.rowCount >= this.pageSize;
			if (flag)
			{
				this.Flush();
				this.WriteRow(row);
			}
			else
			{
				this.pendingRows.Add(row);
			}
			this.rowCount++;
		}

		private void WriteSchema()
		{
			bool flag = !this.schemaWritten;
			if (flag)
			{
				BO bo = new BO();
				cue<cOA> cue = this.pendingRows.U();
				try
				{
					while (cue.MoveNext())
					{
						cOA cOA = cue.get_Current();
						string[] array = cOA.FH();
						for (int i = 0; i < array.Length; i++)
						{
							string text = array[i];
							bo.d(text, cOA.MH(text));
						}
					}
				}
				finally
				{
					bool flag2 = cue != null;
					if (flag2)
					{
						((IDisposable)cue).Dispose();
					}
				}
				// num counts only the columns that are emitted, so skipping rows@next leaves no
				// gap in the ordinals.
				int num = 0;
				cue<string> cue2 = bo.C().U();
				try
				{
					while (cue2.MoveNext())
					{
						string text2 = cue2.get_Current();
						bool flag3 = !pO.QN(text2, "rows@next");
						if (flag3)
						{
							SVd.U(this.context, new JOl(num++, this.tableName, this.tableName, text2, text2, JWO.Y(bo.Y(text2)), bo.j(text2)));
						}
					}
				}
				finally
				{
					bool flag4 = cue2 != null;
					if (flag4)
					{
						((IDisposable)cue2).Dispose();
					}
				}
			}
			// Once this is set, later Flush calls skip the schema and only drain the buffer.
			this.schemaWritten = true;
		}

		private void Flush()
		{
			this.WriteSchema();
			this.WritePending();
		}

		private void WritePending()
		{
			cue<cOA> cue = this.pendingRows.U();
			try
			{
				while (cue.MoveNext())
				{
					cOA row = cue.get_Current();
					this.WriteRow(row);
				}
			}
			finally
			{
				bool flag = cue != null;
				if (flag)
				{
					((IDisposable)cue).Dispose();
				}
			}
			// Cleared after the loop so that the final Flush in HQ does not write these rows a
			// second time.
			this.pendingRows.Clear();
		}

		private void WriteRow(cOA row)
		{
			this.context.Jg().MN(null);
			this.context.Jg().Mo(true);
			this.context.Jg().Mr(row.Fa());
			this.context.Jg().Mv(row.FN());
			this.context.FL();
		}

		private JQl<cOA> pendingRows;

		private int pageSize;

		private int rowCount;

		private cef context;

		private bool schemaWritten;

		private string tableName;
	}
}
