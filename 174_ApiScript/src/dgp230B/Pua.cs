/*
 * Runs INSERT against a table that has schema rules. MM may rewrite the insert to read its values
 * through a sparse SELECT built from the first rule. When option 145 is set, both MM's work and
 * the rule handling are bypassed, and Ms delegates to a Pek statement.
 */
using System;

namespace dgp230B
{
	/// <summary>
	/// Specialized implementation of InsertStatement for the MongoDB provider that applies the schema rules of the table.
	/// </summary>
	internal sealed class Pua : PuM
	{
		/// <summary>
		/// Set by MM when the insert names a column that has no value in the first rule; Ms then
		/// uses base.Ms.
		/// </summary>
		private bool requiresSparseSelect = false;
		protected internal override void MM()
		{
			if (!bni.we((jWG)145, false))
			{
				base.MM();
				Md();
				FH metadata = null;
				string tName = ((base.M == null) ? null : base.M.D());

				if ((bnn != null) && (tName != null))
				{
					string tableName = tName.ToLower();
					// bnn is keyed by lower-cased table names, matching how PuR fills its map.
					if (bnn.ContainsKey(tableName))
					{
						metadata = bnn.X(tableName);
					}
				}

				PcH inst = C.t();
				if ((inst != null) && inst.ss())
				{
					Psk<vPy> rules = GetRules();
					if ((((rules != null) && (rules.Ar() > 0))))
					{
						vPy rule = rules.xg(0);

						// If rules exist but the table has no metadata, an error is raised in the
						// else branch.
						if ((metadata != null) && (C.t().Al().m() > 0))
						{
							//Check the table metadata against the rules.  If any column is missing, then
							//a sparse select is needed.
							PTb<PTG> jdks = C.t().Al().o();
							try
							{
								while (jdks.MoveNext())
								{
									PTG column = jdks.get_Current();
									if (rule.PH(column.U()) == null)
									{
										requiresSparseSelect = true;
										break;
									}
								}

							}
							finally {
								if (jdks != null)
								{
									((System.IDisposable)jdks).Dispose();
								}
							}

							// The insert is reprinted with TI(false) and the sparse select's AQ()
							// attached, then reparsed into the query through m.
							if (requiresSparseSelect)
							{
								Pcu sparsesel = BuildSparseSelect(tName, metadata, rule);

								PHF p = PHF.E();
								inst.TI(false);
								p.q(inst);
								p.X(sparsesel.t().AQ());

								m(Pcu.L(p.J()));
							}
						}
						else if (metadata == null)
						{
							throw new yR("", Zc.X("The table '{0}' was not found in the metadata database.", new object[] {
										tName}));
						}
					}
				}
			}

		}

		protected internal override eD Ms()
		{
			Psk<vPy> rules = null;
			// Option 145 hands C, bni and k() to a fresh Pek, which runs its own Mw preparation.
			if (bni.we((jWG)145, false))
			{
				Pek insertStatement = new Pek();
				insertStatement.CM(C);
				insertStatement.b(bni);
				insertStatement.f(k());
				insertStatement.Mw();

				return insertStatement.Ms();
			}
			else
			{
				if (requiresSparseSelect)
				{
					return base.Ms();
				}
				else {

					// Without a rules source the bulk result gets an empty rule list.
					bool kwgetschema = bni.Hu() != null;
					if (kwgetschema)
					{
						rules = GetRules();
					}
					else
					{
						rules = new Psk<vPy>();
					}

					Pcu q = C;
					if ((C.t() != null) && C.t().c())
					{
						q = Rk.y(C, this);
					}

					PeH bulk = new PeH(bni, q.X(), rules);

					bulk.xr(bnn);

					return bulk;
				}
			}
		}

		private Psk<vPy> GetRules()
		{
			string tableName = ((base.M == null) ? null : base.M.D());
			PbW sf = bni.Hu();
			Psk<vPy> rules;
			if (sf != null)
			{
				// A null M or an empty table name asks sf.X() for rules not tied to a table.
				rules = ((base.M == null || Ga.UG(tableName)) ? sf.X() : sf.f(tableName));
			}
			else
			{
				rules = null;
			}

			return (rules);
		}

		/// <summary>
		/// Only columns with MG(i) true are used, and type codes 2, 3, 7, 8, 10, 11, 12 and 15 are
		/// written unquoted. For example, id with code 8 and value 5, plus name with value O'Neil,
		/// give SELECT * FROM [t] WHERE [id] = 5 AND [name] = 'O''Neil'.
		/// </summary>
		private static Pcu BuildSparseSelect(string table, FH presence, vPy rule)
		{
			//SELECT <table value>
			//FROM <table>
			//WHERE presence = rule
			vkk b = new vkk();
			b.PV("SELECT * FROM [").PV(table).PV("] WHERE ");

			bool first = true;
			for (int i = 0; i < presence.G(); i++)
			{
				if (presence.MG(i))
				{
					if (!first)
					{
						b.PV(" AND ");
					}


					string name = presence.c(i);
					b.PV("[").PV(name).PV("] = ");
					bool quoted;
					switch (presence.n(i))
					{
						case 2:
						case 3:
						case 7:
						case 8:
						case 10:
						case 11:
						case 12:
						case 15:
							quoted = false;
							break;
						default:
							quoted = true;
							break;
					}
					if (!quoted)
					{
						b.PV(rule.PH(name));
					}
					else {
						b.PV("'").PV(EscapeLiteral(rule.PH(name))).PV("'");
					}
					first = false;
				}
			}

			// No selected column means no WHERE terms, so an error is thrown.
			if (first)
			{
				throw new yR("", Zc.X("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { table }));
			}

			return Pcu.L(b.ToString());
		}

		private static string EscapeLiteral(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}
	}
}
