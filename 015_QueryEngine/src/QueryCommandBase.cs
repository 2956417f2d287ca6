/*
 * Shared base for select commands that decides how results are produced. PrepareExecution fixes
 * phase on first use, and BuildResult then picks among an empty schema-only result, local
 * evaluation by yUA, the subclass's CreateSelectPlan, or, in phase 2, refreshing a cache and
 * querying it through generated column aliases. ResolveTable compiles the command and attaches a
 * column binder when the first column node has no description.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal abstract class QueryCommandBase : CommandBase
	{
		protected internal int phase = 0;

		protected internal abstract IResultSet CreateSelectPlan();

		public void SetPhase(int value)
		{
			this.phase = value;
		}

		protected internal override void ValidateSetup()
		{
			// Connection checks apply only when bit 2 of cK() is set: a missing connection raises
			// error 240 and a closed one raises 201.
			bool flag = (this.cK() & 2) > 0;
			if (flag)
			{
				bool flag2 = this.R == null;
				if (flag2)
				{
					throw ExceptionTranslator.k(240);
				}
				bool flag3 = !this.R.IsOpen();
				if (flag3)
				{
					throw ExceptionTranslator.k(201);
				}
			}
		}

		protected internal override void PrepareExecution()
		{
			bool flag = this.phase == 0;
			if (flag)
			{
				// Phase 2 needs autocache on and no rJ(); for example, autocache on with rJ()
				// present still gives 1. Because it is set only while phase is 0, a value from
				// SetPhase takes precedence.
				this.phase = ((this.f.rJ() != null || !this.R.HasOption("autocache", false)) ? 1 : 2);
			}
			bool flag2 = this.f.i() != null && this.f.i().vv() != null;
			if (flag2)
			{
				OCO.M(this.f.i().vv());
			}
			bool flag3 = !this.R.IsOffline();
			if (flag3)
			{
				base.PrepareExecution();
			}
		}

		protected internal override IResultSet BuildResult()
		{
			bool flag = yAv.j(this.cnn);
			IResultSet resultSet;
			ColumnCheck command;
			// Schema-only output arises when yAv.j(cnn) holds and ExecuteSchemaOnlyQueries is off,
			// or when E is set; both give an empty CachedResultSet that carries only the source
			// command's columns.
			if (flag && !ConfigurationLookup.v.j(SettingKey.ExecuteSchemaOnlyQueries, false))
			{
				command = this.GetSourceCommand();
				resultSet = new CachedResultSet(new Off<IEntry>(), command.U(), this.R, this);
			}
			else
			{
				bool flag2 = this.E;
				if (flag2)
				{
					command = this.GetSourceCommand();
					resultSet = new CachedResultSet(new Off<IEntry>(), command.U(), this.R, this);
				}
				else
				{
					// Local evaluation through yUA needs online mode, DisableLocalEvaluation off,
					// a clause from i() and an empty vT().
					bool flag3 = this.R.IsOffline() || ConfigurationLookup.v.j(SettingKey.DisableLocalEvaluation, false) || this.f.i() == null || !this.f.i().vT().Equals("");
					if (!flag3)
					{
						resultSet = new yUA(this.R, null).V(this.f);
					}
					else
					{
						// A schema-only case that fell through because ExecuteSchemaOnlyQueries is
						// on uses CreateSelectPlan even in phase 2.
						bool flag4 = flag || this.phase != 2;
						if (flag4)
						{
							resultSet = this.CreateSelectPlan();
						}
						else
						{
							IReferenceList<IQueryClause> tables = TableNameHelper.q(this.f.U());
							this.UpdateCache(tables);
							yDX executor = new yDX();
							ColumnCheck cacheCommand = ColumnCheck.n(this.f.H());
							OGI options = OGI.B(this.R.GetConnectionString(false), null, null);
							int num = tables.H();
							AliasMap<string, string> aliases = new AliasMap<string, string>();
							OCM mapping = new OCM();
							for (int i = 0; i < num; i++)
							{
								IQueryClause clause = tables.r(i);
								ColumnSet columnSet = ConnectionHelper.o(this.R, clause.t(), clause.L(), clause.a());
								int k = columnSet.k();
								for (int j = 0; j < k; j++)
								{
									ColumnDefinition definition = columnSet.S(j);
									// Each column of each table gets an alias that is unique
									// within aliases. The key is the clause's S() followed by the
									// column name in brackets, so S() of Orders and column Id give
									// Orders[Id] before StringHelper.EY processes it.
									string alias = ColumnAliasResolver.BuildAlias(aliases, clause, definition.H(), options.H, !options.C);
									string key = StringHelper.EY(clause.S() + "[" + definition.H() + "]");
									aliases.j(key, alias);
									mapping.t(clause.t(), clause.L(), clause.a(), definition.H());
									mapping.L(clause.t(), clause.L(), clause.a(), definition.H(), alias);
								}
							}
							mapping.U(cacheCommand);
							OOz outputOptions = new OOz();
							outputOptions.U(1);
							outputOptions.U(cacheCommand);
							executor.d(this.R);
							executor.cD(cacheCommand);
							executor.G(1);
							executor.cg();
							executor.M(this.R.BeginTransactionWith(false));
							IResultSet cachedResult = executor.cX(this.X);
							// The cached result is wrapped by yAy together with the columns
							// resolved under the table name FullFunction.
							ColumnCheck fullCommand = this.ResolveTable("FullFunction");
							resultSet = new yAy(cachedResult, fullCommand.U(), this.R);
						}
					}
				}
			}
			return resultSet;
		}

		public override void ApplyCommandText(ColumnCheck command)
		{
			base.ApplyCommandText(command);
		}

		/// <summary>
		/// Runs a refresh query over the given tables with CacheTolerance defaulting to 600. Empty
		/// w and O values are filled from the connection's cache settings before the query executes
		/// with an empty parameter list.
		/// </summary>
		private void UpdateCache(IReferenceList<IQueryClause> tables)
		{
			ErrorFormatter2 formatter = ErrorFormatter2.B();
			yzD source = new yzD(null);
			source.B(tables);
			formatter.d(source);
			ykq cacheQuery = new ykq(false);
			cacheQuery.d(this.R);
			cacheQuery.cD(ColumnCheck.n(formatter.x()));
			cacheQuery.G(1);
			cacheQuery.cg();
			cacheQuery.cvp = this.R.GetIntSetting("CacheTolerance", 600);
			bool flag = cacheQuery.J != null && StringHelper.Ev(cacheQuery.J.w);
			if (flag)
			{
				cacheQuery.J.w = this.R.GetCacheSettings().cg();
			}
			bool flag2 = cacheQuery.J != null && StringHelper.Ev(cacheQuery.J.O);
			if (flag2)
			{
				cacheQuery.J.O = this.R.GetCacheSettings().cK();
			}
			cacheQuery.cX(new ParameterList());
		}

		protected internal ColumnCheck GetSourceCommand()
		{
			return this.ResolveTable(null);
		}

		/// <summary>
		/// Starts from f and compiles it through QueryCompiler.r when i().n() holds. When the first
		/// column node has no description, a ProjectionBuilder for name and a QueryColumnBinder on
		/// clause h, or on an empty clause when h is null, are attached to the returned command's
		/// column spec.
		/// </summary>
		protected internal ColumnCheck ResolveTable(string name)
		{
			this.cY();
			ColumnCheck command = this.f;
			IReferenceList<INode> nodes = this.f.U().vv();
			bool flag = this.f.i() != null && this.f.i().n();
			if (flag)
			{
				command = QueryCompiler.r(this.f, this);
			}
			bool flag2 = nodes.H() > 0 && nodes.r(0).p() == null;
			if (flag2)
			{
				IQueryClause clause = this.h;
				bool flag3 = clause == null;
				if (flag3)
				{
					clause = new IQueryClause("");
				}
				bool flag4 = clause != null && clause.a() != null;
				if (flag4)
				{
					ProjectionBuilder builder = new ProjectionBuilder(this.R);
					builder.SetTableName(name);
					builder.BuildFromSource(this.f, this.cnq);
					QueryColumnBinder binder = new QueryColumnBinder(this.R, builder, clause.t(), clause.L(), clause.a(), this.cnq);
					command.U().vX(binder);
				}
			}
			return command;
		}
	}
}
