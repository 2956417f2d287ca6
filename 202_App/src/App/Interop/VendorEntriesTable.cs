/*
 * Loads table columns through the inherited k for the first distinct schema of the connection's
 * catalog and records every column that reaches bN during that load. For each further schema it
 * replays the recorded columns instead of calling k again. While loading, each applyVendorEntries
 * entity gets a synthesized vendorPaymentId column and its other columns are prefixed, and every
 * column is stamped with the current schema name. The phase field tells bN whether to record
 * columns or only forward them.
 */
namespace App.Interop
{
	/// <summary>
	/// Loads the columns of the tables from discovery. Has special logic for applyVendorEntries, because it needs
	/// a vendorPaymentId key column that links it to its parent.
	/// </summary>
	class VendorEntriesTable : thr, IBatchRequest
	{
		private string schemaName;
		private HeaderList<ColumnMapping2> pendingColumns = null;
		private string lastEntityName = null;
		/// <summary>
		/// Set to applyvendor while LoadColumns runs k, and to everythingelse while replaying.
		/// </summary>
		private VendorEntriesTable.LoadPhase phase = 0;

		private enum LoadPhase
		{
			everythingelse,
			applyvendor
		}

		public void Execute(IRequestContext context)
		{
			this.dgc = (ConnectionSettings)context.QD("connection");
			this.C = context;
			try
			{
				IRequestInfo[] schemas = this.dgc.Xh(this.dgc.rz(), null, null);
				DeleteItem seen = new DeleteItem();
				foreach (IRequestInfo schema in schemas)
				{
					// Schema names are compared lowercased, so names differing only in case are
					// handled once.
					if (seen.ContainsKey(schema.B().ToLower()))
					{
						continue;
					}
					seen.d(schema.B().ToLower(), "");
					this.schemaName = schema.B();
					// Only the first distinct schema triggers k; e.g. schemas A, a, B run k for A,
					// skip a and replay for B.
					if (seen.n() == 1)
					{
						this.LoadColumns();
					}
					else
					{
						this.ReplayColumns();
					}
				}
			}
			catch (System.Exception e)
			{
				// Any failure, including one from Xh or k, is wrapped in a BatchException.
				throw new BatchException(e);
			}
		}
		private void LoadColumns()
		{
			if (this.pendingColumns == null)
			{
				this.pendingColumns = new HeaderList<ColumnMapping2>();
			}
			this.phase = VendorEntriesTable.LoadPhase.applyvendor;
			this.k(this.C, new BusinessCentralProvider());
		}

		private void ReplayColumns()
		{
			this.phase = VendorEntriesTable.LoadPhase.everythingelse;
			for (int index = 0; index < this.pendingColumns.hf(); index++)
			{
				this.bN(this.pendingColumns.Yb(index));
			}
		}

		// takes a column and table, and determines if we need to add it to the tables list
		protected internal override void bN(ColumnMapping2 column)
		{
			// The id column goes through bN before the column that triggered it.
			if (StringHelper.xA(column.y, ("applyVendorEntries")))
			{
				this.AddVendorPaymentIdColumn(column);
			}
			this.AdjustColumn(column);
			if (this.phase == VendorEntriesTable.LoadPhase.applyvendor)
			{
				base.bN(column);
				// Recorded after the base call, so ReplayColumns can feed the same entries again
				// in the same order.
				this.pendingColumns.Add(column);
			}
			else if (this.phase == VendorEntriesTable.LoadPhase.everythingelse)
			{
				base.bN(column);
			}
		}

		private void AdjustColumn(ColumnMapping2 column)
		{
			if (this.phase == VendorEntriesTable.LoadPhase.applyvendor
				&& StringHelper.xA(column.y, "applyVendorEntries") && !StringHelper.xA(column.j, ("vendorPaymentId")))
			{
				// Applies only during loading; e.g. q amount becomes applyvendorentries_amount,
				// while vendorPaymentId keeps its name.
				column.q = "applyvendorentries_" + column.q;
			}
			if (StringHelper.Pe(column.p, "NAV.ComplexTypes", true))
			{
				column.r = false;
			}
			column.X = this.schemaName;
		}

		private void AddVendorPaymentIdColumn(ColumnMapping2 column)
		{
			// lastEntityName is set on the first applyVendorEntries column, so the recursive bN
			// call for the new column and every later column of that entity, replayed ones
			// included, return here and only one id column is made.
			if (StringHelper.xA(column.y, (this.lastEntityName)))
			{
				return;
			}
			this.lastEntityName = column.y;
			// The type name and the G code are both derived from the value 0x10.
			string typeName = StringHelper.Ds(this.dgc.eM().j(0x10));
			ColumnMapping2 idColumn = new ColumnMapping2();
			idColumn.j = "vendorPaymentId";
			idColumn.G = 0x10;
			idColumn.K = typeName;
			idColumn.q = idColumn.j;
			idColumn.dlc = true;
			idColumn.O = false;
			idColumn.J = true;
			idColumn.dlb = false;
			idColumn.v = false;
			idColumn.m = false;
			idColumn.dlg = false;
			// These fields are copied from the triggering column, tying the new column to the same
			// entity y.
			idColumn.y = column.y;
			idColumn.I = column.I;
			idColumn.X = column.X;
			idColumn.U = column.U;
			idColumn.R = column.R;
			idColumn.M = column.M;
			idColumn.s = column.s;
			idColumn.e = column.e;
			idColumn.w = column.w;
			this.bN(idColumn);
		}
		public string GetNullValue()
		{
			string r = "";
			return r;
		}
	}
}
