/*
 * Collection of stored procedure parameter descriptions built on ColumnCollectionBase, keyed and
 * sorted by V(). Each typed getter reads one property of the element at an index, and name lookups
 * go through M(key). FindParameterIndex scans linearly with an optional owner filter. Index and
 * name errors include GetOwnerName(0) when the collection is non-empty.
 */
using System;

namespace QueryEngine
{
	// ストアドプロシージャの入出力パラメタ配列を表します。
	class ParameterCollection
		: ColumnCollectionBase<ProcedureParameterInfo>
	{
		public ParameterCollection()
			: base(new ProcedureParameterInfo[] { })
		{
		}

		public ParameterCollection(ProcedureParameterInfo[] list)
			: base(list)
		{
		}

		public ProcedureParameterInfo GetParameter(int index)
		{
			ProcedureParameterInfo returnPO = base.S(index);
			return returnPO;
		}

		public string GetCatalogName(int index)
		{
			string val = base.S(index).e();
			return val;
		}

		public string GetProcedureName(int index)
		{
			string val = base.S(index).a();
			return val;
		}

		public string GetSchemaName(int index)
		{
			string val = base.S(index).p();
			return val;
		}

		public string GetOwnerName(int index)
		{
			string val = base.S(index).C();
			return val;
		}

		public string GetColumnName(int index)
		{
			string val = base.S(index).V();
			return val;
		}

		public int GetSize(int index)
		{
			int val = base.S(index).d();
			return val;
		}

		public string GetName(int index)
		{
			string val = base.S(index).y();
			return val;
		}

		public int GetPrecision(int index)
		{
			int val = base.S(index).k();
			return val;
		}

		public int GetScale(int index)
		{
			int val = base.S(index).q();
			return val;
		}

		public int GetMaxLength(int index)
		{
			int val = base.S(index).S();
			return val;
		}

		public override string GetFieldByIndex(int index, string fieldName)
		{
			string returnStr = base.S(index).vh(fieldName);
			return returnStr;
		}

		public override string GetFieldByName(string key, string fieldName)
		{
			string returnStr = M(key).vh(fieldName);
			return returnStr;
		}

		public override string[] GetValuesByIndex(int index, string fieldName)
		{
			string[] returnString = base.S(index).Ps();
			return returnString;
		}

		public override string[] GetValuesByName(string key)
		{
			string[] val = M(key).Ps();
			return val;
		}

		/// <summary>
		/// Orders by V() with string.CompareTo, which is culture-sensitive; a pair with a null side
		/// compares as equal.
		/// </summary>
		public override int Compare(ProcedureParameterInfo sa, ProcedureParameterInfo sb)
		{
			if (sa != null && sb != null)
			{
				return sa.V().CompareTo(sb.V());
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Field names are matched with StringHelper.mK. Direction is q() turned into a string, and
		/// any unrecognized name returns C(), the same as ProcedureName.
		/// </summary>
		protected internal override string GetFieldValue(ProcedureParameterInfo a, string fieldName)
		{
			string returnStr;
			if (StringHelper.mK("CatalogName", fieldName))
			{
				returnStr = a.a();
			}
			else if (StringHelper.mK("SchemaName", fieldName))
			{
				returnStr = a.p();
			}
			else if (StringHelper.mK("ProcedureName", fieldName))
			{
				returnStr = a.C();
			}
			else if (StringHelper.mK("ColumnName", fieldName))
			{
				returnStr = a.V();
			}
			else if (StringHelper.mK("Direction", fieldName))
			{
				returnStr = string.Concat((object)a.q());
			}
			else
			{
				returnStr = a.C();
			}

			return returnStr;
		}

		/// <summary>
		/// Matches by name only, with no owner filter.
		/// </summary>
		public int IndexOfParameter(string name)
		{
			return FindParameterIndex(null, name);
		}

		/// <summary>
		/// Returns the first index whose V() passes TextUtil.e against prm2. When prm1 is not
		/// Ev-blank, entries whose C() fails TextUtil.e against prm1 are skipped. A null prm2 never
		/// matches, and an exception during the scan also yields -1.
		/// </summary>
		public int FindParameterIndex(string prm1, string prm2)
		{
			try
			{
				for (int i = 0; i < this.k(); i++)
				{
					ProcedureParameterInfo tPO = base.S(i);
					if (!StringHelper.Ev(prm1))
					{
						if (!TextUtil.e(prm1, tPO.C()))
						{
							continue;
						}
					}

					if (prm2 != null && TextUtil.e(prm2, tPO.V()))
					{
						return i;
					}
				}
			}
			catch (System.Exception)
			{
			}

			return -1;
		}

		public ProcedureParameterInfo[] ToArray()
		{
			ProcedureParameterInfo[] array = cok.p();
			return array;
		}

		protected internal override string GetKey(ProcedureParameterInfo e)
		{
			string key = e.V();
			return key;
		}

		/// <summary>
		/// An empty collection gives a message without the owner name; ThrowInvalidName below
		/// follows the same pattern.
		/// </summary>
		protected internal override void ThrowInvalidIndex(int index)
		{
			if (this.k() > 0)
			{
				throw new ConnectionException("SqlException", ErrorFactory.y("Invalid parameter index [{0}] for procedure '{1}'.", new object[] {
							index,
							GetOwnerName(0)
						}));
			}
			else
			{
				throw new ConnectionException("SqlException", ErrorFactory.y("Invalid parameter index [{0}].", new object[] {
							index
						}));
			}
		}

		protected internal override void ThrowInvalidName(string key)
		{
			if (this.k() > 0)
			{
				throw new ConnectionException("SqlException", ErrorFactory.y("Invalid parameter name '{0}' for procedure '{1}'", new object[] {
							key,
							GetOwnerName(0)
						}));
			}
			else
			{
				throw new ConnectionException("SqlException", ErrorFactory.y("Invalid parameter name '{0}'.", new object[] {
							key
						}));
			}
		}
	}

}
