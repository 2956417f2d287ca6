namespace rfo230H
{
	/// <summary>
	///  Dynamic table columns
	/// </summary>
	abstract class Acc : AMo, AcM, Asg, Asf, AsW, Asc
	{
		private AME defaultNodes;

		private sR tree;

		/// <summary>
		/// Columns of this dynamic table.
		/// </summary>
		private IZf[] columns;

		private AQu session;

		protected abstract void rs(AQu pAqu);

		protected abstract sR rm(AsZ pAsz);

		protected abstract IZf[] oi();

		protected abstract Asc Pc(sR pSr, int pI);

		protected Acc(string pStr, Asf pAsf)
			: base(pStr, pAsf)
		{
		}

		/// <summary>
		/// Optimize a relation tree.
		/// </summary>
		private void Optimize(AQu pAqu)
		{
			// Any earlier relation tree is released before a new optimization is run.
			e();    // Clear
			rs(pAqu);
		}

		/// <summary>
		/// Creates the relation tree if there is none.
		/// </summary>
		private void EnsureTree(AsZ pAsz)
		{
			if (null == tree)
			{
				tree = rm(pAsz);
			}
		}

		/// <summary>
		/// Clears relation tree.
		/// </summary>
		protected void e()
		{
			if (null != tree)
			{
				tree.AX();
			}
			tree = null;
		}

		/// <summary>
		/// Cache metadata for dynamic table cols.
		/// </summary>
		private void EnsureDefaults()
		{
			if (columns == null)
			{
				columns = oi();
			}

			if (defaultNodes == null) //  Allocates cache
			{
				// One default node per column, each set to AMA.c; it is returned whenever no
				// usable tree exists.
				defaultNodes = new AMt(rK(), session);
				for (int i = 0; i < columns.Length; i++)
				{
					defaultNodes.bN(AMA.c);
				}
			}
		}

		/// <summary>
		/// Creates column builder for dynamic table.
		/// </summary>
		/// <returns></returns>
		private AMu BuildNodes()
		{
			AMu builder = new AMu(rK(), null, session);

			for (int i = 0; i < tree.Ab(); i++)
			{
				Asc n = Pc(tree, i);
				builder.bN(n);
			}

			return builder;
		}

		protected AMo M(AsZ pAsz)
		{
			return (AMo)base.Ky(pAsz);
		}

		protected Asf[] k()
		{
			return base.UN();
		}

		protected IZf[] B()
		{
			return columns;
		}

		public override void Ko(AQu pAqu)
		{
			// The session must be stored before EnsureDefaults, which passes it on to the cache.
			this.session = pAqu;
			base.Ko(pAqu);
			Optimize(pAqu);
			EnsureDefaults();
		}

		public override Asc Ky(AsZ pAsz)
		{
			EnsureTree(pAsz);

			if (null == tree)
			{
				return defaultNodes;
			}
			else if (!tree.Al())
			{
				// Do not construct the nodes for the projects, just clear
				e();

				// Don't use default nodes when tree is valid.
				return defaultNodes;
			}
			else
			{
				return BuildNodes();
			}
		}

		public override void Um()
		{
			e(); // Clear any to cache

			base.Um();
		}

		/// <summary>
		/// Columns that this resource provides.
		/// </summary>
		public override Asf[] UN()
		{
			int size = columns.Length;
			Asf[] cols = new Asf[size];

			while (0 < size)
			{
				// Every column slot points to this resource itself.
				cols[--size] = this;
			}

			return cols;
		}


		public override IZf Ps(int pDepth, int pIndex)
		{
			string columnName;
			// An index out of range describes a single anonymous column, named by rE() or "" when
			// that is null.
			if (0 > pIndex || pIndex >= columns.Length)
			{
				// * since they have been expanded already, we just create the
				// column for specified column name or a anonynous column name
				columnName = rE();
				if (columnName == null) {
					columnName = "";
				}
				return new ARt(pDepth, "", "", columnName, columnName, rK()
					, rv(), 13, 0, this.Kw(), 0, 0, false, false, false, true, true, false,
					false, null, null, null);
			}
			else
			{
				IZf result = columns[pIndex];
				return ARt.X(pDepth, result.j(), result.bQ(), result.p(), result.bT(), result);
			}
		}
	}
}
