/*
 * Prepares a stored-procedure call for BigQuery and stores its final text in ekq under "Query". Mx
 * rejects Legacy SQL. Unless n is set, it rewrites EXEC and stored-procedure statements into a
 * CALL statement, while CALL statements pass through. BuildCallStatement fetches the procedure's
 * declared parameters and binds each argument by position, by @number or by name into one slot per
 * parameter. Every slot must be filled, and values are formatted with a plain EWh. When n is set,
 * the statement text goes to EWq with the bound parameters instead.
 */
using System;
using System.rQ;
using System.oi;
using b.K;
using System.bU;
using System.hN;
using System.BC;
using System.ph;
using System.Td;
using System.xP;
using System.wK;
using System.WB;
using System.CoreLib;
using System.aT;
using System.RC;
using System.gg;
using System.fa;
using System.ED;
using wh229Ns;
using System.LC;
using dbo230h;
using System.Vb;
using System.RT;
using System.pC;
using System.DK;
using System.hg;
using System.US;
using System.wE;
namespace dbo230h
{
	internal class EWx : EWS
	{
		protected internal override bool Mj()
		{
			return false;
		}

		/// <summary>
		/// Maps each declared parameter name to its zero-based position.
		/// </summary>
		private hlD<string, int> BuildParameterIndex(hqv[] parameters)
		{
			hlD<string, int> index = new hlD<string, int>();
			for (int i = 0; i < parameters.Length; i++)
			{
				index.k(parameters[i].I(), i);
			}
			return index;
		}

		private void BuildCallStatement(SOi procedure, SfR<Sih> arguments)
		{
			string procedureName = procedure.k('[', ']');
			EWh formatter = new EWh(Sfi.Q(new EEj()));
			formatter.m((mv)null);
			formatter.d((hlD<string, ma>)null);
			KKl builder = new KKl();
			builder.at("CALL ");
			builder.at(procedureName);
			builder.at("(");
			hqv[] parameters = eks.yj(procedure.Y(), procedure.U(), procedure.Q());
			hlD<string, int> parameterIndex = BuildParameterIndex(parameters);
			SlR<SiS> values = new SlR<SiS>();
			// One slot per parameter; null means still unbound.
			for (int i = 0; i < parameterIndex.Y(); i++)
			{
				values.Add(null);
			}
			int position = 0;
			SfZ<Sih> items = arguments.P();
			try
			{
				while (items.MoveNext())
				{
					Sih item = items.Current;
					string name = item.A();
					// ur is preferred, with uK as the fallback.
					SiS value = item.ur();
					if (value == null)
					{
						value = item.uK();
					}
					if (!aa.SZ(name) && name.StartsWith("@"))
					{
						// A leading "@" is stripped so the name matches the declared parameter
						// name.
						name = KKa.m(name, 1);
					}
					// An unnamed argument fills the slot at its position among all arguments.
					if (aa.SZ(name))
					{
						if (position < 0 || position >= values.xV())
						{
							throw new PP("BigQuery", string.Concat("EXEC has too many parameters, ", procedureName, " only accepts ", values.xV()));
						}
						values.qg(position, value);
					}
					else if (aa.Su(name))
					{
						// Numbers from 1 to the slot count are accepted and stored at number minus
						// 1, so "@2" fills slot 1.
						int number = aa.PP(name, -1);
						if (number < 1 || number > values.xV())
						{
							throw new PP("BigQuery", string.Concat("EXEC parameter @", number, " is not valid. Must be between @1 and @", values.xV()));
						}
						values.qg(number - 1, value);
					}
					else if (parameterIndex.ContainsKey(name))
					{
						values.qg(parameterIndex.k(name), value);
					}
					else
					{
						throw new PP("BigQuery", string.Concat("EXEC parameter @", name, " not accepted by ", procedureName));
					}
					// Named arguments also advance position, so a later unnamed argument lands at
					// its overall index.
					position++;
				}
			}
			finally
			{
				if (items != null)
				{
					((System.IDisposable)items).Dispose();
				}
			}
			position = 0;
			KKh<SiS> boundValues = values.R();
			try
			{
				while (boundValues.MoveNext())
				{
					SiS value = boundValues.Current;
					if (position > 0)
					{
						builder.at(",");
					}
					if (value == null)
					{
						// Any slot still null stops the build and names the parameter at that
						// position.
						throw new PP("BigQuery", string.Concat("EXEC has no binding for parameter ", parameters[position].I()));
					}
					builder.at(formatter.Oy(value));
					position++;
				}
			}
			finally
			{
				if (boundValues != null)
				{
					((System.IDisposable)boundValues).Dispose();
				}
			}
			builder.at(")");
			((Exu)this).x = SOE.O(builder.ToString());
		}

		private void RebuildProcedureStatement()
		{
			SfR<Sih> arguments = new SfR<Sih>();
			SfZ<hqN> parameters = ((Exu)this).t.P();
			try
			{
				while (parameters.MoveNext())
				{
					hqN parameter = parameters.Current;
					// Each bound parameter becomes an "@name" literal argument, so
					// BuildCallStatement binds it by name.
					SjE value = new SjE(parameter.c(), parameter.J(), SjE.b);
					Sjx literal = new Sjx(value);
					arguments.Add(new SDS("@" + parameter.d(), (SiS)literal));
				}
			}
			finally
			{
				if (parameters != null)
				{
					((System.IDisposable)parameters).Dispose();
				}
			}
			SOb reader = new SOb(((Exu)this).x.v());
			SOi parsed = StP.H(reader);
			// The procedure name is parsed again from the statement text, and only its three name
			// parts are kept.
			SOi procedure = new SOi(parsed.Y(), parsed.U(), parsed.Q());
			BuildCallStatement(procedure, arguments);
		}

		private void RebuildExecStatement()
		{
			SiR statement = ((Exu)this).x.Xw();
			BuildCallStatement(statement.xe(), statement.xL());
		}

		protected internal override void Mx()
		{
			this.P();
			r = false;
			J();
			// When base.B() holds, nothing more is prepared.
			if (base.B())
			{
				return;
			}
			if (this.x)
			{
				throw new PP("BigQuery", "Server-side stored procedures are not supported in Legacy SQL");
			}
			if (!n)
			{
				switch (((Exu)this).x.E())
				{
					case Sja.Call:
						break;
					case Sja.Exec:
						try
						{
							RebuildExecStatement();
						}
						catch (System.Exception ex)
						{
							throw new PP("BigQuery", "Could not rebuild EXEC statement: " + aa.KD(ex), ex);
						}
						break;
					case Sja.StoredProcedure:
						try
						{
							RebuildProcedureStatement();
						}
						catch (System.Exception ex)
						{
							throw new PP("BigQuery", "Could not rebuild SP statement: " + aa.KD(ex), ex);
						}
						break;
					default:
						throw new PP("BigQuery", "Unsupported statement type for calling stored procedure");
				}
			}
			this.C = true;
			ekq.nD("TableId", ekq.Ca("Table"));
			I();
			string query;
			if (n)
			{
				query = ((Exu)this).x.v();
				// Aggregate parameters are refused unless the AllowAggregateParameters setting is
				// true.
				bool allowAggregates = eks.yo("AllowAggregateParameters", false);
				EWq parameterizer = new EWq(query, ((Exu)this).t, allowAggregates);
				query = parameterizer.T();
			}
			else
			{
				try
				{
					// Formats the rewritten statement with m and d cleared, as BuildCallStatement
					// does.
					EWh formatter = new EWh(Sfi.Q(new EEj()));
					formatter.m((mv)null);
					formatter.d((hlD<string, ma>)null);
					formatter.X(((Exu)this).x.c());
					query = formatter.v();
				}
				catch (System.Exception ex)
				{
					throw new PP("BigQuery", "Could not rebuild stored procedure call: " + aa.KD(ex), ex);
				}
			}
			ekq.nD("Query", query);
			this.R(false);
		}
	}
}
