/*
 * Collection of ProcedureInfo built on ColumnCollectionBase, keyed by U(). GetFieldValue maps
 * CatalogName, SchemaName, ProcedureName and ProcedureType, and returns U() for any other name.
 * Error kind 1001 is ignorable exactly when the element's o() is false; other kinds go to the
 * base.
 */
namespace QueryEngine
{
	// ストアドプロシージャの配列を表します。
	class ProcedureCollection
		: ColumnCollectionBase<ProcedureInfo>
	{
		public ProcedureCollection(ProcedureInfo[] list)
			: base(list)
		{
		}

		public ProcedureCollection()
			: base(new ProcedureInfo[] { })
		{
		}

		public ProcedureInfo GetAt(int index)
		{
			ProcedureInfo proc = S(index);
			return proc;
		}

		public string GetCatalog(int index)
		{
			string val = S(index).e();
			return val;
		}

		public string GetSchema(int index)
		{
			string val = S(index).t();
			return val;
		}

		public string GetProcedureName(int index)
		{
			string val = S(index).U();
			return val;
		}

		public ProcedureInfo[] ToArray()
		{
			ProcedureInfo[] array = cok.p();
			return array;
		}

		public override string GetFieldByIndex(int index, string fieldName)
		{
			string returnString = S(index).vh(fieldName);
			return returnString;
		}

		public override string GetFieldByName(string key, string fieldName)
		{
			string returnString = M(key).vh(fieldName);
			return returnString;
		}

		public override string[] GetValuesByIndex(int index, string fieldName)
		{
			string[] returnString = S(index).Ps();
			return returnString;
		}

		public override string[] GetValuesByName(string key)
		{
			string[] val = M(key).Ps();
			return val;
		}

		protected internal override string GetFieldValue(ProcedureInfo e, string fieldName)
		{
			if (StringHelper.mK("CatalogName", fieldName))
			{
				return e.e();
			}
			else if (StringHelper.mK("SchemaName", fieldName))
			{
				return e.t();
			}
			else if (StringHelper.mK("ProcedureName", fieldName))
			{
				return e.U();
			}
			else if (StringHelper.mK("ProcedureType", fieldName))
			{
				return e.a();
			}
			else
			{
				return e.U();
			}
		}

		/// <summary>
		/// Orders by e(), then t(), then U() with L; each level decides only when it is non-zero,
		/// and a pair with a null side compares as equal.
		/// </summary>
		public override int Compare(ProcedureInfo sa, ProcedureInfo sb)
		{
			if (sa != null && sb != null)
			{
				int val = L(sa.e(), sb.e());
				if (val != 0)
				{
					return val;
				}
				val = L(sa.t(), sb.t());
				if (val != 0)
				{
					return val;
				}
				return L(sa.U(), sb.U());
			}
			else
			{
				return 0;
			}
		}

		protected internal override string GetKey(ProcedureInfo e)
		{
			string key = e.U();
			return key;
		}

		/// <summary>
		/// Out-of-range indexes and unknown names raise ConnectionException carrying the offending
		/// value.
		/// </summary>
		protected internal override void ThrowInvalidIndex(int index)
		{
			throw new ConnectionException("SqlException", ErrorFactory.y("Invalid procedure index [{0}].", new object[] {
						index
					}));
		}

		protected internal override void ThrowInvalidName(string key)
		{
			throw new ConnectionException("SqlException", ErrorFactory.y("Invalid procedure name '{0}'", new object[] {
						key
					}));
		}

		protected internal override bool IsIgnorableError(ProcedureInfo e, int errorKind, string methodName, string paramName)
		{
			if (errorKind == 1001)
			{
				return !e.o();
			}
			else
			{
				// 親オブジェクトの処理
				return base.IsIgnorableError(e, errorKind, methodName, paramName);
			}
		}
	}

}
