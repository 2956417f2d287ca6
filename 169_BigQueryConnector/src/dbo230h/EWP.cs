/*
 * Runs one statement against BigQuery through Mx. Mx reads InsertStrategy and UnnestArrays, loads
 * the target schema, configures o, and then picks one path. DML and create statements get a
 * rewritten standard-SQL Query plus DestinationTable. Get and passthrough go to ExecuteSelect,
 * Post goes to EEt.k, and the remaining Merge/Delete go to EEt.Q or EEt.G. Any other statement
 * throws. LoadTableSchema must run before the dispatch tests, because it fills columns and
 * subquery and can change eko to "Create".
 */
using dbo230h;
using System;

namespace dbo230h
{
	internal class EWP : EWS
	{
		protected internal override void Mx()
		{
			this.P();
			string text = this.ekq.Ca("InsertStrategy");
			string text2 = aa.PJ(this.ekq.Ca("UnnestArrays"), "none");
			// j is true only when aa.PV matches UnnestArrays with "data"; a missing value falls
			// back to "none".
			this.j = aa.PV(text2, "data");
			if (RS.I(this.ekt))
			{
				this.r = false;
			}
			this.J();
			// When B() returns true, Mx stops before loading any schema or running anything.
			if (this.B())
			{
				return;
			}
			// Unnesting refuses passthrough and statements for which x.k() is null, then runs ExN
			// with the project and dataset settings.
			if (this.j)
			{
				if (this.n)
				{
					throw new PP("GoogleBigQuery", "Query passthrough is not supported with data unnesting");
				}
				if (((Exu)this).x.k() == null)
				{
					throw new PP("GoogleBigQuery", "Only SELECT statements are supported with data unnesting");
				}
				this.I();
				ExN exN = new ExN(((Exu)this).x.k(), this.q, this.ekq.Ca("DataProjectId"), this.ekq.Ca("DatasetId"));
				exN.k();
			}
			// LoadTableSchema only ever sets these, never clears them, so they are reset here
			// first.
			this.hasSubquery = false;
			this.subquery = null;
			try
			{
				this.LoadTableSchema();
			}
			catch (Exception ex)
			{
				throw new PP("GoogleBigQuery", "Get table schema failed: " + aa.KD(ex), ex);
			}
			this.ekq.nD("TableId", this.ekq.Ca("Table"));
			this.I();
			this.o.T(this.ekq.Ca("DataProjectId"));
			this.o.s(this.ekq.Ca("DatasetId"));
			this.o.F(this.n);
			this.o.v(this.columns);
			this.o.Y(aa.Pg(this.ekq.Ca("InsertPartitionFilter"), false));
			this.o.G(aa.PP(this.ekq.Ca("TableSamplePercent"), -1));
			this.o.k(((Exu)this).t);
			// ekv is true only for a statement with a subquery where EEt.U(EEt.O(subquery)) is
			// false.
			this.ekv = (this.hasSubquery && !EEt.U(EEt.O(this.subquery)));
			// Example: eko "Post", InsertStrategy "dml", no subquery, x and n false: flag is true,
			// so eku is true and the rewritten-query path below is taken.
			bool flag = !this.hasSubquery && this.eko.Equals("Post") && text.Equals("dml");
			bool flag2 = !this.hasSubquery && (this.eko.Equals("Delete") || this.eko.Equals("Merge"));
			this.eku = (!this.x && !this.n && (flag2 || flag || this.ekv || this.eko.Equals("Create")));
			if (this.eku)
			{
				Sfv sfv = ((Exu)this).x.c();
				if (sfv == null)
				{
					throw EKN.E("GoogleBigQueryAdoSysData", "The operation '{0}' is not supported for Google BigQuery.", new object[]
					{
						this.eko
					});
				}
				Sja sja = ((Exu)this).x.E();
				// Only these six statement kinds may go through the rewrite. The check runs after
				// the null check, so a statement without c() fails first with the
				// unsupported-operation message.
				if (sja != Sja.Insert && sja != Sja.Update && sja != Sja.Delete && sja != Sja.Merge && sja != Sja.CreateTable && sja != Sja.CreateView)
				{
					throw new PP("GoogleBigQuery", "Only the following DML statements are supported: INSERT, UPDATE, DELETE, MERGE, CREATE TABLE, CREATE VIEW");
				}
				string text3 = sfv.xe().Q();
				this.ekq.nD("DestinationTable", text3);
				this.ekq.nD("Query", this.o.v(this.eks, this.ekp, ((Exu)this).x));
				// This path always sets useLegacySql to false and priority to INTERACTIVE,
				// whatever the settings said before.
				this.ekq.nD("useLegacySql", "false");
				this.ekq.nD("priority", "INTERACTIVE");
				if (this.t != null)
				{
					this.t.wq(2, "[BigQuery] ", "Finished translating input query into BigQuery syntax.");
					this.t.t(2, "[BigQuery] ", "Normalized input query: [{0}].", new string[]
					{
						((Exu)this).x.c().ToString()
					});
					this.t.t(2, "[BigQuery] ", "Output query: [{0}].", new string[]
					{
						this.ekq.Ca("Query")
					});
				}
				// This path leaves V as a new EKb, while the EEt paths leave V null.
				this.V = new EKb();
				return;
			}
			// Passthrough always goes to ExecuteSelect, whatever eko is.
			if (this.eko.Equals("Get") || this.n)
			{
				this.ExecuteSelect();
				return;
			}
			if (this.eko.Equals("Post"))
			{
				EEt eEt = new EEt(this.ekp, this.ekq, this.eks, ((Exu)this).x, ((Exu)this).t, text);
				eEt.k(this.columns);
				eEt.k();
				this.V = null;
				return;
			}
			// With x and n false, a Merge or Delete reaches here only if it has a subquery and
			// EEt.U(EEt.O(subquery)) was true. Otherwise eku would already have been true.
			if (!this.x && (this.eko.Equals("Merge") || this.eko.Equals("Delete")))
			{
				if (text.Equals("streaming"))
				{
					throw new PP("GoogleBigQuery", "InsertMode=Streaming is not compatible with bulk UPDATE/DELETE statements");
				}
				EEt eEt = new EEt(this.ekp, this.ekq, this.eks, ((Exu)this).x, ((Exu)this).t, text);
				eEt.k(this.columns);
				if (this.eko.Equals("Merge"))
				{
					eEt.Q();
				}
				else
				{
					eEt.G();
				}
				this.V = null;
				return;
			}
			else
			{
				// Anything left, including Merge or Delete when x is true, throws.
				throw EKN.E("GoogleBigQueryAdoSysData", "It doesn't support operation '{0}' in Legacy SQL, please use Standard SQL.", new object[]
				{
					this.eko
				});
			}
		}

		private void LoadTableSchema()
		{
			bool flag = false;
			Sfv sfv = null;
			Sja sja = ((Exu)this).x.E();
			// For non-passthrough CREATE TABLE or CREATE VIEW, the created object is the target
			// and eko becomes "Create", which Mx then tests in eku.
			if (!this.n)
			{
				if (sja == Sja.CreateTable)
				{
					sfv = ((Exu)this).x.H().J();
					this.eko = "Create";
				}
				else
				{
					if (sja == Sja.CreateView)
					{
						sfv = ((Exu)this).x.z().X();
						this.eko = "Create";
					}
				}
			}
			if (sfv == null)
			{
				sfv = ((Exu)this).x.c();
			}
			if (!this.n && sfv != null)
			{
				// The schema is fetched through ExD only when not in passthrough and the target is
				// an SOa or x is false.
				flag = ((sfv is SOa || !this.x) ? true : false);
			}
			if (flag)
			{
				ExD exD = new ExD(this.q, this.q.Sa(), this.q.Se(), this.j);
				exD.J(sfv, new Exj(null), null);
				this.columns = exD.O(sfv).k();
			}
			if (!this.n)
			{
				// At most one of these can be true, since each one tests a different E() kind.
				bool flag2 = ((Exu)this).x.E() == Sja.Insert && ((Exu)this).x.wE().R() != null;
				bool flag3 = ((Exu)this).x.E() == Sja.Update && ((Exu)this).x.wI().E() != null;
				bool flag4 = ((Exu)this).x.E() == Sja.Delete && ((Exu)this).x.wv().N() != null;
				if (flag2)
				{
					this.hasSubquery = true;
					this.subquery = ((Exu)this).x.wE().R();
				}
				else
				{
					if (flag3)
					{
						this.hasSubquery = true;
						this.subquery = ((Exu)this).x.wI().E();
					}
					else
					{
						if (flag4)
						{
							this.hasSubquery = true;
							this.subquery = ((Exu)this).x.wv().N();
						}
					}
				}
			}
			// Each column name from eks.fC for the subquery is passed with its value to columns.k,
			// adding to any schema loaded above.
			if (this.subquery != null && this.subquery.xe() != null && !Sjq.A(this.subquery.xe().Q()))
			{
				hlD<string, ma> hlD = this.eks.fC(this.subquery);
				Kht keys = hlD.A();
				while (keys.en())
				{
					string text = (string)keys.eD();
					this.columns.k(text, hlD.k(text));
				}
			}
		}

		private void ExecuteSelect()
		{
			// A Query already in the settings is kept and not translated again.
			if (aa.SZ(this.ekq.Ca("Query")))
			{
				this.ekq.nD("Query", this.o.Y(this.eks, ((Exu)this).x, EWS.d(this.eks), this.ekt, this.j));
				if (this.t != null)
				{
					this.t.wq(2, "[BigQuery] ", "Finished translating input query into BigQuery syntax.");
					if (((Exu)this).x.c() != null)
					{
						this.t.t(2, "[BigQuery] ", "Normalized input query: [{0}].", new string[]
						{
							((Exu)this).x.c().ToString()
						});
					}
					else
					{
						this.t.t(2, "[BigQuery] ", "Input query - Not normalized: [{0}].", new string[]
						{
							((Exu)this).x.v()
						});
					}
					this.t.t(2, "[BigQuery] ", "Output query: [{0}].", new string[]
					{
						this.ekq.Ca("Query")
					});
				}
			}
			// Type overrides and key columns become indexed settings from 0 in key order, so two
			// aliases land at indices 0 and 1.
			if (aa.SZ(this.ekq.Ca("JobId")))
			{
				hlD<string, string> hlD = this.o.k();
				if (hlD != null)
				{
					int num = 0;
					Kht keys = hlD.A();
					while (keys.en())
					{
						string text = (string)keys.eD();
						this.ekq.fL("TypeOverrideAlias", text, num);
						this.ekq.fL("TypeOverrideType", hlD.k(text), num);
						num++;
					}
				}
				hlD<string, string> hlD2 = this.o.B();
				if (hlD2 != null)
				{
					int num = 0;
					Kht keys = hlD2.A();
					while (keys.en())
					{
						string text2 = (string)keys.eD();
						this.ekq.fL("KeyColumns", text2, num);
						num++;
					}
				}
			}
			// The result of o.d is stored back into o through H. It also decides the final
			// dispatch below.
			bool flag = this.o.d(((Exu)this).x, this.r);
			this.o.H(flag);
			if (!this.n)
			{
				// Column metadata is built only when the ColumnQueryMeta count is 0, so entries
				// already present are not rebuilt.
				if (this.ekq.Ce("ColumnQueryMeta") == 0)
				{
					if (this.x)
					{
						this.o.k(this.ekq.Ca("Query"), ((Exu)this).x, this.ekq);
					}
					else
					{
						this.o.T(((Exu)this).x, this.ekq, this.o.H());
					}
				}
				if (((Exu)this).x.k() != null && ((Exu)this).x.k().I() != null)
				{
					int num2 = ((Exu)this).x.k().s();
					// ReadLimit is set only for values of 0 or more, so 10 gives "10" and a
					// negative value leaves it untouched.
					if (num2 >= 0)
					{
						this.ekq.nD("ReadLimit", string.Concat(num2));
					}
				}
				if (aa.SZ(this.ekq.Ca("JobID")) && (flag || this.j))
				{
					// The schema is fetched here only when LoadTableSchema left columns empty.
					if (this.columns.Y() == 0)
					{
						try
						{
							this.columns = this.eks.fC(((Exu)this).x.k());
						}
						catch (Exception ex)
						{
							throw new Ni("Get table schema failed, " + KEN.O(ex));
						}
					}
					// Keys are looked up with the table name in lowercase.
					ma ma = this.columns.k(((Exu)this).x.c().xe().nU().ToLower());
					this.k(ma.Q(), null, false);
				}
			}
			// Passthrough, an existing JobId or a false o.d result leads to T when passthrough or
			// a DestinationTable is set, and to R otherwise. Only the remaining case runs E.
			if (this.n || !aa.SZ(this.ekq.Ca("JobId")) || !flag)
			{
				if (this.n || !aa.SZ(this.ekq.Ca("DestinationTable")))
				{
					this.T(this.r, this.j);
					return;
				}
				this.R(this.r);
				return;
			}
			else
			{
				this.E(this.r, this.j);
				return;
			}
		}

		private bool hasSubquery;

		private SOa subquery;

		/// <summary>
		/// Starts empty and is filled by LoadTableSchema. ExecuteSelect may replace it as a whole.
		/// </summary>
		private hlD<string, ma> columns = new hlD<string, ma>();
	}
}
