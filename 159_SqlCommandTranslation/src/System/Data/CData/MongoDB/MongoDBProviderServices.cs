namespace System.Data.CData.MongoDB
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.Common;
  using System.Data.Entity;
  using System.Data.Entity.Core.Common;
  using System.Data.Entity.Core.Common.CommandTrees;
  using System.Data.Entity.Core.Common.CommandTrees.ExpressionBuilder;
  using System.Data.Entity.Core.Metadata.Edm;
  using System.Data.Entity.Infrastructure;
  using System.Data.Entity.Migrations.Sql;
  using System.Data.SqlTypes;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.Runtime.Versioning;
  using SqlCommandTranslation;

  /// <summary>
  /// Entity SQL provider for MongoDB.
  /// </summary>
  public class MongoDBProviderServices : DbProviderServices
  {
    //--> Maintains the Singleton Instance <--
    public static readonly MongoDBProviderServices Instance = new MongoDBProviderServices();
    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public MongoDBProviderServices() { }

    //--> Dialect <--
    private static string Dialect;

    //--> Database and Provider Information <--
    /// <summary>
    /// Provider implementation for creation of the DbProviderManifestToken for the SqlProviderServices instance.
    /// </summary>
    /// <param name="connection">A dbConnection that represents the connection to the underlying database. The connection may be closed.</param>
    /// <returns>The current version of the MongoDB Provider.</returns>
    protected override string GetDbProviderManifestToken(DbConnection connection)
    {
      // The same fixed token is returned for every connection, so the connection is never opened
      // here.
      return "MongoDB";
    }
    /// <summary>
    /// Provider implementation of GetDbProviderManifest.
    /// </summary>
    /// <param name="versionHint">A string that specifies the version of the underlying database provider.</param>
    /// <returns>The current version of the MongoDBProviderManifest.</returns>
    protected override DbProviderManifest GetDbProviderManifest(string versionHint)
    {
      return MongoDBProviderManifest.Instance;
    }

    /// <summary>
    /// Provider implementation of CreateDbCommandDefinition, using the result-sharing
    /// command tree creation mechanism (CreateCommand) and also an interface for SSDL-generation-supporting
    /// command tree translators. The objects returned from CreateCommand
    /// are expected to also implement the corresponding CreateCommandDefinition results.
    /// </summary>
    /// <param name="manifest">Database information required to create SQL Generator.</param>
    /// <param name="commandTree">CommandTree.</param>
    /// <returns>Command definition.</returns>
    protected override DbCommandDefinition CreateDbCommandDefinition(
      DbProviderManifest manifest,
      DbCommandTree commandTree
    )
    {
      // The command is built first so its text and parameters are in place when the definition
      // wraps it.
      DbCommand command = this.CreateCommand(manifest, commandTree);
      DbCommandDefinition commandDefinition = this.CreateCommandDefinition(command);
      return commandDefinition;
    }

    /// <summary>
    /// Creates a command object.
    /// </summary>
    /// <param name="manifest">Specified version.</param>
    /// <param name="commandTree">Specified command tree.</param>
    /// <returns>Command instance.</returns>
    public DbCommand CreateCommand(DbProviderManifest manifest, DbCommandTree commandTree)
    {
        //--> Initialize Arguments <--
        if (manifest == null)
        {
            throw new ArgumentNullException(MessageFormatter.Format("Could not create command: The DbProviderManifest input was null."));
        }
        if (commandTree == null)
        {
            throw new ArgumentNullException(MessageFormatter.Format("Could not create command: The DbCommandTree input was null."));
        }

        //--> Construct a new MongoDBCommand <--
        MongoDBCommand command = new MongoDBCommand();

        //--> Prepare SqlBuilder <--
        global::EvdeFen.Sql.QueryParameterCollection paramList = new global::EvdeFen.Sql.QueryParameterCollection();
        // Filled by the generator with per-parameter format patterns keyed by parameter name.
        TypedHashtable<string, string> paramPatterns = new TypedHashtable<string, string>();
        // The generator also fills paramList with literal values it lifted out of the tree and
        // reports whether the text is a query or a stored procedure call.
        command.CommandText = CommandTreeSqlGenerator.GenerateCommandText(manifest, commandTree, paramList, out System.Data.CommandType cmdType, GetDialect(), ref paramPatterns);
        command.CommandType = cmdType;

        //--> Handle Parameters <--
        foreach (KeyValuePair<string, System.Data.Entity.Core.Metadata.Edm.TypeUsage> queryParam in commandTree.Parameters)
        {
            string paramName = queryParam.Key;
            string valuePattern = null;
            // Parameters with a pattern get a PatternParameter, so the value EF assigns later is
            // formatted on assignment.
            if (paramPatterns.ContainsKey(paramName))
            {
                valuePattern = paramPatterns.Get(paramName);
            }
          // Parameters start as DBNull; EF sets the actual values when the command executes.
          var dbParam = this.CreateParameter(queryParam.Key, queryParam.Value, ParameterDirection.Input, DBNull.Value, valuePattern);
            command.Parameters.Add(dbParam);
        }

        //--> Add the SQL query parameters also <--
        if (paramList != null && 0 < paramList.Count)
        {
            // Lifted literal parameters are accepted only for insert, update and delete trees; a
            // query tree that produces them throws.
            if (!(
                commandTree is System.Data.Entity.Core.Common.CommandTrees.DbInsertCommandTree |
                commandTree is System.Data.Entity.Core.Common.CommandTrees.DbUpdateCommandTree |
                commandTree is System.Data.Entity.Core.Common.CommandTrees.DbDeleteCommandTree
            ))
            {
                throw new System.InvalidOperationException(MessageFormatter.Format("SQL generation is not available for SELECT statements."));
            }

          foreach (var queryParam in paramList)
                {
                    MongoDBParameter newParam = new MongoDBParameter();
                // Names get the "@" prefix that the generated text uses to reference them.
                newParam.ParameterName = "@" + queryParam.GetName();
                newParam.Value = queryParam.GetOriginalValue();

                    // Any other direction code leaves the parameter at its default direction.
                    switch (queryParam.GetDirection())
                    {
                    case 0: { newParam.Direction = ParameterDirection.Input; } // [Input]
                        break;
                    case 1: { newParam.Direction = ParameterDirection.Output; } // [Output]
                        break;
                    case 2: { newParam.Direction = ParameterDirection.InputOutput; } // [InputOutput]
                        break;
                    default: break;
                }
                    // The generator's numeric type code is cast directly, so its values must line
                    // up with System.Data.DbType.
                    newParam.DbType = (System.Data.DbType)queryParam.GetDataType();
                command.Parameters.Add(newParam);
                }
            }

        //--> Return completed command <--
        return command;
    }
    /// <summary>
    /// Returns dialect of connection
    /// </summary>
    /// <returns></returns>
    public static string GetDialect()
    {
      // Cached in a static field for the process lifetime once read; on failure it stays null, so
      // the next call tries again.
      if (MongoDBProviderServices.Dialect == null)
      {
        try
        {
          // A connection with no connection string is used only to read the schema table.
          MongoDBConnection con = new MongoDBConnection();
          DataTable dt = con.GetSchema("DataSourceInformation");
          if (dt.Rows.Count > 0)
          {
            MongoDBProviderServices.Dialect = dt.Rows[0]["Dialect"] as string;
          }
          else
          {
            // An empty string records that there are no rows, so later calls do not query again.
            MongoDBProviderServices.Dialect = "";
          }
        }
        catch
        {
          MongoDBProviderServices.Dialect = null;
        }
      }
      return MongoDBProviderServices.Dialect;
    }
    private MongoDBParameter CreateParameter(string name, TypeUsage usage, ParameterDirection dir, object value, string valuePattern)
    {
      MongoDBParameter p = null;
      // A pattern is attached only when one is present; a null or empty pattern gives a plain
      // parameter.
      if (string.IsNullOrEmpty(valuePattern))
      {
        p = new MongoDBParameter();
      }
      else
      {
        p = new PatternParameter();
        ((PatternParameter)p).SetValuePattern(valuePattern);
      }

      p.ParameterName = name;
      // Assigned after the pattern is set, so a string value here would be formatted; with DBNull
      // it is stored unchanged and the pattern stays for the later real value.
      p.Value = value;
      p.Direction = dir;
      return p;
    }
  }
}
