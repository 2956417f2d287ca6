/*
 * Parses and holds one option of an extended connection statement: a connection schema cache flag,
 * a schema cache flag, a maximum connection count, or a named setting. The constructor parses at
 * once from the given SQL text, and Clone copies the parsed fields into a new instance built with
 * a null owner. Accept does nothing, so visitors never reach this statement's contents.
 */
using System;
namespace QueryRewriting
{
    ///<summary>ALTER CONNECTION</summary>
    public class CacheStatement : TableStatement
    {
        ///<summary>SET SCHEMA CACHE</summary>
        private bool schemaCache = false;
        ///<summary>SET CONNECTION SCHEMA CACHE CLEAR</summary>
        private bool connectionSchemaCache = false;
        ///<summary>connection pool setting name</summary>
        private string settingName = null;
        ///<summary>connection pool setting integer value</summary>
        private int maxConnections = -1;
        public CacheStatement(NativeSqlText sql, ConnectionOwner owner)
          : base(owner)
        {
            Parse(sql);
        }

        ///<summary>Creates an empty statement for cloning.</summary>
        private CacheStatement(ConnectionOwner owner)
          : base(owner)
        {
        }

        ///<summary>Parses the ALTER CONNECTION statement. Extended SQL.</summary>
        public void Parse(NativeSqlText sql)
        {
            sql.W();
            // The token from sql.d() picks the branch; only the branch taken changes a field, and
            // Parse does not reset fields set by an earlier call.
            SqlToken token = sql.d();
            if (token.d("CONNECTION"))
            {
                sql.W();
                sql.x("SCHEMA");
                sql.x("CACHE");
                connectionSchemaCache = true;
            }
            else if (token.d("SCHEMA"))
            {
                sql.W();
                sql.x("CACHE");
                schemaCache = true;
            }
            else if (token.d("MAX"))
            {
                // MAX
                sql.W();
                //CONNECTIONS
                sql.x("CONNECTIONS");
                // Any failure reading or parsing the count, including a value outside the int
                // range such as 3000000000, becomes a syntax error quoting token.crr; a valid 25
                // stores 25, and maxConnections otherwise stays -1.
                try
                {
                    token = sql.W();
                    maxConnections = int.Parse(token.crr);
                }
                catch (Exception)
                {
                    throw sql.O(ErrorFactory.O("Syntax error near [{0}]. Expected an integer value.", token.crr));
                }
            }
            else
            {
                sql.W();
                // The first token's text becomes the setting name; sql.y() must then return true,
                // or a syntax error is raised.
                settingName = token.crr;
                // option value
                if (!sql.y())
                {
                    throw sql.O(ErrorFactory.O("Syntax error near [{0}]", token.crr));
                }
            }
        }

        ///<summary>Gets the value of the SCHEMA CACHE option.</summary>
        public bool IsSchemaCache()
        {
            return schemaCache;
        }

        ///<summary>Gets the value of the CONNECTION SCHEMA CACHE option.</summary>
        public bool IsConnectionCache()
        {
            return connectionSchemaCache;
        }

        ///<summary>get connection pool setting name</summary>
        public string GetSchemaName()
        {
            return settingName;
        }

        ///<summary>get connection pool setting integer value</summary>
        public int GetMaxConnections()
        {
            return maxConnections;
        }

        public override object Clone()
        {
            CacheStatement copy = new CacheStatement(null);
            copy.CopyFrom(this);
            return copy;
        }

        protected override void CopyFrom(TableStatement source)
        {
            base.CopyFrom(source);
            CacheStatement other = (CacheStatement)source;
            schemaCache = other.schemaCache;
            maxConnections = other.maxConnections;
            connectionSchemaCache = other.connectionSchemaCache;
            settingName = other.settingName;
        }

        public override void Accept(SqlVisitor visitor)
        {
        }
    }
}
