/*
 * Generates statement text for a DynamoDB-style target. nm writes the verb, INTO, the table if
 * present, and a VALUE item built as single-quoted JSON from each column's literal. Column
 * metadata chooses each value's JSON type unless the literal's own type maps to BT<Bz>.akh or
 * BT<Bz>.G. rw renders one SET clause per column, and nv assembles UPDATE with FROM and WHERE
 * added only when those parts are non-empty.
 */
namespace dds220b
{
	internal class Bkn : CxJ
	{
		public Bkn(CsC statement, qd e) : base(statement)
		{
			table = e;
		}

		public override string nm()
		{
			OdB sql = new OdB();
			string verb = ((CwE)cde).Q();
			sql.EG(verb).EG(" INTO ");
			if (cdg.N() > 0)
			{
				sql.EG(cdg.ToString()).EG(" ");
			}

			JH item = new JH();
			item.U('\'');
			item.h(false);

			CsR<CsG> enumerator = cde.kI().t();
			try
			{
				while (enumerator.MoveNext())
				{
					CsG column = enumerator.Current;
					try
					{
						Cfk literal = column.nO().nq();
						string d = literal.a(null);

						// The type starts from the literal through Bks.h; for any other type,
						// column metadata for statement kind (Cff)4 replaces it through xE.DR,
						// with BT<Bz>.w as the default.
						int type = Bks.h(literal.B());

						if (type != BT<Bz>.akh &&
							type != BT<Bz>.G)
						{
							CYE columnInfo = (CYE)Bks.y(table, column.y(), (Cff)4).M(1);
							if (columnInfo != null)
							{
								type = xE.DR(columnInfo.N(), BT<Bz>.w);
							}
						}

						// Each column becomes a "$json." entry named after the column inside the
						// item.
						item.D("$json." + column.y(), d, type);
					}
					catch (UP ex)
					{
						// A failing column is left out of the item; only the last such error is
						// kept, and it is thrown once all columns are read.
						lastError = ex;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			if (lastError != null)
			{
				// The stored error is cleared before it is thrown, so a later call on the same
				// object starts without it.
				UP failed = lastError;
				lastError = null;
				throw failed;
			}
			sql.EG(" VALUE ");
			sql.EG(Hq.DL(item.ToString(), false));
			string result = sql.ToString();
			return result;
		}

		public override string rw(CsH<CsG> columns)
		{
			OdB sql = new OdB();
			if (columns != null)
			{
				CsR<CsG> enumerator = columns.t();
				try
				{
					while (enumerator.MoveNext())
					{
						CsG column = enumerator.Current;
						// From the second column on, a space is added first, giving text such as "
						// SET a = 1  SET b = 2".
						if (sql.N() > 0)
						{
							sql.EG(" ");
						}

						if (column.nO() != null)
						{
							sql.EG(" SET ").EG(base.Ao(column)).EG(" = ").EG(this.hp(column.nO()));
						}
						else
						{
							sql.EG(" SET ").EG(base.Ao(column));
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}

			string result = sql.ToString();
			return result;
		}

		public override string nv()
		{
			OdB sql = new OdB();
			sql.EG("UPDATE ").EG(cdg.ToString());
			sql.EG(this.L.ToString());

			if (this.p.N() > 0)
				sql.EG(" FROM ").EG(this.p);

			if (this.cdh.N() > 0)
				sql.EG(" WHERE ").EG(this.cdh);

			string result = sql.ToString();
			return result;
		}

		private qd table;
		private UP lastError = null;
	}
}
