/*
 * Wraps a source reader so each row passes through a transform before callers see it, and supplies
 * two transforms: one that chains others and one that rebuilds column headers. TransformCursor
 * copies each source row into a reused buffer and stores it in a shared NA context. It then calls
 * the transform's ApplyToFirst and, depending on the context's n array, yields that row, skips it,
 * or yields a queued set of rows. Column metadata is computed once through the transform's Apply.
 * ChainedTransform runs its members in order, feeding each the columns the previous one produced,
 * and ColumnLimitTransform renames every column through FT.h.
 */
using System;
using System.Data;

namespace App.Records
{
	/**********************************************************************
	 * TransformCursor class is results iterator used to process
	 * modifications to each iterms in the result set. Handle deleting certain
	 * rows, making transformations (conversions).
	 **********************************************************************/

	sealed class TransformCursor : DataReader
	{
		/// <summary>
		/// Used only in the constructor, to build the shared context.
		/// </summary>
		private CacheCommand command;
		private Vl iterator;
		private DataReader resultReader;
		private KeyInfo[] columns;
		/// <summary>
		/// Rows taken from the context's n array when one source row produced several; position is
		/// the index of the row now being yielded, and both are reset once the queue is used up.
		/// </summary>
		private NC[] stack;
		private NA metaSource;
		/// <summary>
		/// One buffer sized to the source column count. getRowData fills it in place and returns
		/// this same array each time, so the previous row's values are overwritten on every read.
		/// </summary>
		private object[] fieldArray;
		private int position;
		private NC currentRecord;

		/*----------CTOR-----------*/

		/*
		* Transform - used to make transformations (conversions)
		* Stmt - is the carrying off command.
		*/
		public TransformCursor(Vl it, CacheCommand cmd, DataReader src)
		{
			this.command = cmd;
			this.iterator = it;
			this.resultReader = src;
			// The context starts with the source's columns and is reused for every row and for the
			// column request, so the transform sees one object throughout.
			this.metaSource = new NA(this.command, this.resultReader.GetColumns());
			this.fieldArray = new object[this.resultReader.GetColumns().Length];
		}

		/*-------Imp -- IResultData------*/
		public Boolean CanSeek()
		{
			return false;
		}

		public bool MoveNext()
		{
            // Cleared first so that a false return leaves no stale current row.
            this.currentRecord = null;
			if (this.stack != null)
			{
				// Rows still queued from the previous source row are yielded before any new read.
				// For example, a queue of three yields indexes 0, 1 and 2; the fourth call resets
				// the queue and falls through to the source.
				this.position = this.position + 1;
				if (this.position < this.stack.Length)
				{
					this.currentRecord = this.stack[this.position];
					return true;
				}
				else
				{
					this.stack = null;
					this.position = -1;
				}
			}

			if (this.resultReader.MoveNext() == true)
			{
				// The first row creates the NC object, and later rows only replace its k array
				// with the same shared buffer.
				if (this.metaSource.E == null)
				{
					this.metaSource.E = new NC(this.getRowData());
				}
				else
				{
					this.metaSource.E.k = this.getRowData();
				}

				// After this call, a null n yields the current row, an empty n skips it, and
				// otherwise the rows in n are yielded one per call.
				this.iterator.ApplyToFirst(this.metaSource);
				if (this.metaSource.n == null)
				{
					this.currentRecord = this.metaSource.E;
					return true;
				}
				else if (this.metaSource.n.Length == 0)
				{
					// Recurses to read the next source row, so each consecutive skipped row adds
					// one call level.
					return this.MoveNext();
				}
				else
				{
					this.stack = this.metaSource.n;
					this.position = 0;
					this.currentRecord = this.stack[0];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reports false for every index, whatever the value.
		/// </summary>
		public Boolean IsDBNull(int rows)
		{
            return false;
		}

		public void Close()
		{
			this.resultReader.Close();
		}

		public KeyInfo[] GetColumns()
		{
			// Computed on the first call only. Apply runs once, and if it leaves e null the
			// source's columns are used unchanged.
			if (this.columns == null)
			{
				/* columns may be updated in this call */
				this.iterator.Apply(this.metaSource);
				this.columns = this.metaSource.e == null ? this.resultReader.GetColumns() : this.metaSource.e;
			}

			return this.columns;
		}

		public Object GetValue(int vi)
		{
			// Needs a prior successful MoveNext, because currentRecord is null until then.
			Object valueInIndex = this.currentRecord.k[vi];
			return valueInIndex;
		}

		public Object GetChars(int row, int col)
		{
			throw new Exception("Not support in transform.");
		}

		public int GetColumnCount()
		{
			// Any failure while computing the columns is reported as zero columns.
			try
			{
				return this.GetColumns().Length;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// This is the source's count, so it can differ from the rows yielded here when rows are
		/// skipped or expanded.
		/// </summary>
		public int GetRowCount()
		{
			int rows = this.resultReader.GetRowCount();
			return rows;
		}

		public void SetFilter(ReaderOptions bptn)
		{
			/* do nothing */
		}

		/*------end Imp -- IResultData-------*/

		private object[] getRowData()
		{
			int fields = fieldArray.Length;

			for (int i = 0; i < fields; i++)
			{
				fieldArray[i] = resultReader.GetValue(i);
			}
			object[] v_result_1 = fieldArray;
			return v_result_1;
		}
	}

	/**********************************************************************
	 * ChainedTransform class is results iterator used to process conversions
	 * in the result set.
	 **********************************************************************/
	sealed class ChainedTransform : Vl
	{
		/// <summary>
		/// Holds the two transforms passed to the constructor, in that order.
		/// </summary>
		private StringList<Vl> filterCollection;

		/*----------CTOR-----------*/
		public ChainedTransform(Vl var1, Vl var2)
		{
			this.filterCollection = new StringList<Vl>();
			this.filterCollection.Add(var1);
			this.filterCollection.Add(var2);
		}

		/*-------Imp -- IReAssignment------*/
		public void Apply(NA metaContext)
		{
			if (this.filterCollection == null)
			{
				/* do nothing */
				return;
			}
			KeyInfo[] originalColumns = null;
			// Each step gets a fresh context built from m, plus either the previous step's output
			// columns or, if that step set none, its input columns.
			NA intMC = new NA(metaContext.m, metaContext.j);
			/* enumerate the filter list in this stack */
			StringEnumerator<Vl> iter = (filterCollection.o());
			try
			{
				while (iter.MoveNext())
				{
					Vl t = iter.Current;

					t.Apply(intMC);

					if (intMC.e != null)
					{
						// For example, with steps A then B: if A sets new columns, B starts from
						// them, and if B then sets none, the result stays A's columns.
						originalColumns = intMC.e;
						intMC = new NA(metaContext.m, originalColumns);
					}
					else
					{
						intMC = new NA(metaContext.m, intMC.j);
					}
				}
			}
			finally
			{
				if (iter != null)
				{
					((IDisposable)iter).Dispose();
				}
			}
			// The result is the columns from the last step that set any, or null when no step did.
			metaContext.e = originalColumns;
		}

		/*--------------------------------*/
		public void ApplyToFirst(NA context)
		{
			if (filterCollection == null)
			{
				/* do nothing */
				return;
			}
			// Per-row work goes only to the member returned by Mh(0), and only while C() is
			// positive.
			if (filterCollection.C() > 0)
			{
				filterCollection.Mh(0).Apply(context);
			}
		}
	}


	/*********************************************************************
	 * ColumnLimitTransform class is results iterator used to adjust
	 * the column names in the result set.
	 *********************************************************************/
	sealed class ColumnLimitTransform : Vl
	{
		private int dataCapacity;
		private bool regionTruncated;

		/*----------CTOR-----------*/
		public ColumnLimitTransform(int maxSize, bool eofReach)
		{
			this.dataCapacity = maxSize;
			this.regionTruncated = eofReach;
		}

		/*-------Imp -- IReAssignment------*/
		public void Apply(NA context)
		{
			/* keep the original columns */
            if (this.dataCapacity <= 0 && !this.regionTruncated)
            {
                // With no size limit and no truncation flag, the output columns are the input
                // array itself.
                context.e = context.j;
                return;
            }

            // Otherwise every column is copied with all properties kept except the name. The name
            // comes from FT.h, given the column's j() or, when that is null, its o().
            int n = context.j.Length;
            context.e = new KeyInfo[n];

			/* This dictionary needs to be placed outside the SP in order to persist all the
			 * then-generated pseudo virtual columns name. */
			AccessDictionary<string, string> dictionary = new AccessDictionary<string, string>();
			SP schema = new SP("");
            for (int i = 0; i < n; i++)
            {
                KeyInfo eh = context.j[i];
                string vachar = eh.j() == null ? eh.o() : eh.j();
                string result = FT.h(dictionary, schema, vachar, this.dataCapacity, this.regionTruncated);

                /* new result head */
                context.e[i] = new KeyInfo(eh.B(),
                    eh.K(), eh.N(), eh.i(), eh.V(), eh.y(), eh.o(), result, eh.g(),
                    eh.w(), eh.r(), eh.A(), eh.Bh(), eh.BB(),
                    eh.BK(), eh.BN(), eh.BX(), eh.Bi(), eh.BS(), eh.Bc(), eh.BE(), eh.BV(), eh.BL());
                // Each produced name is recorded under schema.B() plus the bracketed DataHelper.dV
                // form, so later columns in this loop are checked against the names already
                // produced.
                dictionary.r(schema.B() + "[" + DataHelper.dV(result) + "]", result);
            } 
		}

        /*--------------------------------*/
        public void ApplyToFirst(NA context)
		{
			/* nothing to do */
		}
	}

}
