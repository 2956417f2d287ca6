using cl220T;
	namespace cl220T
	{
		internal sealed class igZ : HCJ
		{
			/// <summary>
			/// Callers get null here rather than an HCJ, so they must check for null before using
			/// the result.
			/// </summary>
			public HCJ Dv()
			{
				HCJ left = null;
				return left;
			}
			public int DW()
			{
				int left = 0;
				return left;
			}
			public bool Df()
			{
				bool left = false;
				return left;
			}
			/// <summary>
			/// Each array method builds a fresh zero-length array, so callers can loop over the
			/// result without a null check.
			/// </summary>
			public JTC[] DM()
			{
				JTC[] array = new JTC[0];
				return array;
			}
			public Jng[] PG(string collectionName)
			{
				Jng[] array = new Jng[0];
				return array;
			}
			public Jnl[] RP(string collectionName, string restrictionName, string restrictionValue, string[] connectionString)
			{
				Jnl[] array = new Jnl[0];
				return array;
			}
			public JTg[] Yj(string tableName, string restrictionValue, string connectionString)
			{
				JTg[] array = new JTg[0];
				return array;
			}
			public Jnk[] Yl(string tableName, string restrictionValue, string connectionString)
			{
				Jnk[] array = new Jnk[0];
				return array;
			}
			public JTO[] Rh(string tableName, string restrictionValue, string connectionString, int timeoutSeconds)
			{
				JTO[] array = new JTO[0];
				return array;
			}
			public JTT[] YO(string tableName, string restrictionValue, string connectionString)
			{
				JTT[] array = new JTT[0];
				return array;
			}
			public Jnb[] YC(string database, string restrictionValue, string connectionString)
			{
				Jnb[] array = new Jnb[0];
				return array;
			}
			public Jnu[] YD(string database, string restrictionValue, string connectionString)
			{
				Jnu[] array = new Jnu[0];
				return array;
			}
			/// <summary>
			/// PR, PY and YP return null whatever row or table is passed in.
			/// </summary>
			public HuQ PR(JnW xmlRow)
			{
				HuQ result = null;
				return result;
			}
			public JnP PY(HuQ table)
			{
				JnP result = null;
				return result;
			}
			public HgX YP(HuQ table, Jna exportTarget, int value)
			{
				HgX result = null;
				return result;
			}
			/// <summary>
			/// Like the other void methods, this has an empty body and changes nothing.
			/// </summary>
			public void Dt()
			{
			}
			public void Da()
			{
			}
			public void De()
			{
			}
			public void DN()
			{
			}
			public void Pj(bool value)
			{
			}
			public void Dq()
			{
			}
			public void DX()
			{
			}
			public void DS()
			{
			}
			public void Pl(int value)
			{
			}
			public void PO(HuQ table)
			{
			}
		}
	}
