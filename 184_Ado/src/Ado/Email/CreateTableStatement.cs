/*
 * Runs CREATE TABLE in one of two ways, chosen in xM. xM stores generateOnCreate, so xM must run
 * before xs, otherwise xs always takes the plain path. With generateOnCreate, xs fills the
 * "CreateUserTable.rsb" script with the table's names and column settings and runs it, instead of
 * sending the statement to the session. Either way, xs ends with the optional CQ call when
 * AutoManageMetadataDB is on.
 */
#region Using Directives
using System;
using System.Data.Common;
#endregion

#pragma warning disable

namespace Ado.Email
{
	/// <summary>
	/// 
	/// Summary description for CreateTableImpl.
	/// 
	/// </summary>
	internal sealed class CreateTableStatement : CommandBase
	{
		/// <summary>
		/// Created on first use by GetScriptStore and then reused for every later script run on
		/// this statement.
		/// </summary>
		private ScriptStore scriptStore;
		protected internal override DataCursor xs()
		{
			CommandRequest map = new CommandRequest(bzo, bzp, (string)null, (string)null);
			DataCursor result;
			// generateOnCreate keeps its default of false unless xM has run and matched the
			// GenerateSchemaFiles setting.
			if ( generateOnCreate )
			{
				result = CreateUserTable();
			}
			else
			{
				SessionContext vc = P();
				bzm = cQ(vc, map);
				result = P().kh(bzm, i, bzn);
			}
			if ( this.D.Di(ConnectionOption.AutoManageMetadataDB, false) )
			{
                try
                {
                    // Failures here are logged at level 3 and swallowed, so the CREATE result is
                    // still returned.
                    CQ();
                }
                catch (Exception ex)
                {
                    this.D.kG(3, LogLevel.DU, "Resetting cache in CREATE TABLE statement is failed. Error: " + StringUtil2.UE(ex));
                }
			}
			return result;
		}

		/// <summary>
		/// \brief
		/// 
		/// Checks whether the action is safe.
		/// 
		/// \returns
		/// Nothing.
		/// 
		/// \throws Exception if the action is not safe.
		/// 
		/// </summary>
		protected internal override void xM()
		{
			base.xM();
			if ( bzx && ! this.D.qD(OptionKey.D) )
			{
				throw q("CreateTableStatement", "CREATE");
			}
			// generateOnCreate is true only when StringUtil2.Dk matches "OnCreate" against the
			// GenerateSchemaFiles setting and the _ignore_generateschemafiles flag is not set.
			string generateSchemaFiles = this.D.cc("GenerateSchemaFiles");
			bool ignore = this.D.DD("_ignore_generateschemafiles", false);
			generateOnCreate = (StringUtil2.Dk("OnCreate", generateSchemaFiles) && !ignore);
			if ( generateOnCreate )
			{
				// Script generation needs a second permission on top of the CREATE check above,
				// OptionKey.o, and is reported to the user as CREATE SCHEMA.
				if ( bzx && ! this.D.qD(OptionKey.o) )
				{
					throw ErrorFactory2.y("CreateTableStatement", "The provider does not allow the \"{0}\" operation." , "CREATE SCHEMA");
				}
			}
		}

		/// <summary>
		/// When writer.P finds no "CreateUserTable.rsb" script, nothing runs and a result with
		/// count 0 is still returned.
		/// </summary>
		private DataCursor CreateUserTable()
		{
			CollectionCommand table = bzo.J();
			ColumnCollection<ColumnDescriptor> cols = table.C();
			ScriptStore writer = GetScriptStore();
			ScriptHandle sql = writer.P("CreateUserTable.rsb");
			if ( sql != null )
			{
				QueryOptions cc = new QueryOptions();
				ScriptRunner cmd = writer.P((QueryBuilder)null, cc);
				Uff compiledScript = (Uff)cmd.Ql();
				HeaderCollection setter = compiledScript.H();
				TableRef tableName = table.Wi();
				setter.VR("CreateNotExist", string.Concat(table.q()));
				// An empty catalog or schema on the table reference falls back to the connection
				// values fZ and cY.
				if ( StringUtil2.DZ(tableName.y()) )
				{
					setter.VR("CatalogName", this.D.fZ());
				}
				else
				{
					setter.VR("CatalogName", tableName.y());
				}
				if ( StringUtil2.DZ(tableName.F()) )
				{
					setter.VR("SchemaName", this.D.cY());
				}
				else
				{
					setter.VR("SchemaName", tableName.F());
				}
				setter.VR("TableName", tableName.C());
				// Every column adds one value under each "...#" name at index i, so the lists stay
				// in step. For example, the third column is written at index 2 in all eight lists.
				for ( int i = 0; i < cols.v(); i++ )
				{
					ColumnDescriptor c = cols.g(i);
					setter.fZ("ColumnNames#", c.x, i);
					setter.fZ("ColumnDataTypes#", c.O, i);
					setter.fZ("ColumnSizes#", c.S, i);
					// A null scale is passed as an empty string rather than null.
					setter.fZ("ColumnScales#", c.i == null ? "" : c.i, i);
					setter.fZ("ColumnIsKeys#", string.Concat(c.Q), i);
					setter.fZ("ColumnIsNulls#", string.Concat(c.f), i);
					setter.fZ("ColumnDefaults#", c.G, i);
					setter.fZ("ColumnAutoIncrements#", c.E, i);
				}
				setter.VR("location", this.D.Su());
				writer.U(cmd, sql);
				ResultList<RowItem> stuff = cc.r();
				int affectedTables = 0;
				// affectedTables stays 0 when the script returns no rows. Otherwise it is read
				// from the first row's AffectedTables value, with 0 as the fallback given to DU.
				if ( stuff.hG() > 0 )
				{
					affectedTables = StringUtil2.DU(stuff.VB(0).aZ("AffectedTables"), 0);
				}
				// lW is called only when the script reports at least one affected table.
				if ( affectedTables > 0 )
				{
					this.D.lW(tableName.y(), tableName.F(), tableName.C());
				}
			}
			return new ExecutionResult(this.D, null).J(0).m();
		}

		private ScriptStore GetScriptStore()
		{
			if ( scriptStore == null )
			{
				scriptStore = new ScriptStore(W, P());
			}
			return scriptStore;
		}

		private bool generateOnCreate = false;
	}
}
