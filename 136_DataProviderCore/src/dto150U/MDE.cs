/*
 * Shared base for the OData-style commands here. r wires a command to its context, to the query
 * node D and to a settings node B that MDn.r fills. J turns the entity descriptions returned by
 * running Mtf into a map from uppercased table name to that table's column entries. The map is
 * kept per connection id in a static dictionary guarded by cacheLock, so later commands on the
 * same connection reuse it until V is called for that id. O resolves the query's table to its
 * TableName, and a maps an Edm type name to a simpler type word; r must run before O, J or V,
 * since they read B and D.
 */
using System;
using System.IO.Compression;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;

namespace dto150U
{
    internal class MDE
    {
#region Fields
        private MIP connectionNode = null;
        /// <summary>
        /// A settings node created by r and filled by MDn.r; J reads its connectionid attribute as
        /// the cache key.
        /// </summary>
        protected internal MIP B = null;
        /// <summary>
        /// The language service's "_query" node; its table attribute names the table a command
        /// works on.
        /// </summary>
        protected internal MIP D = null;
        protected internal Mfw Q = null;
        private static MUv cacheLock = new MUv();
        /// <summary>
        /// Keyed by connection id, then by uppercased table name. It is static, so every instance
        /// and thread shares it, which is why each access goes through cacheLock.
        /// </summary>
        private static Mxt<String, Mxt<String, MxU>> metadataCache = new Mxt<String, Mxt<String, MxU>>();
#endregion

#region Public Methods
        /// <summary>
        /// Returns the TableName stored on the first column entry for the query's table, or null
        /// when the table is absent from J's map or has no entries. The key is uppercased to match
        /// the keys J stores.
        /// </summary>
        public String O(Mfw context)
        {
            MxU metadataentries = null;
            string tableName = null;
            string tableKey = this.D.GetAttr("table").ToUpper();
            if (MUP.Ak(tableKey))
            {
                throw nEQ.p("Core", "The table name is required");
            }
            Mxt<String, MxU> metadata = this.J(context);
            if (metadata.ContainsKey(tableKey))
            {
                metadataentries = ((MxU)(metadata.g(tableKey)));
            }
            if (((metadataentries != null) && (metadataentries.I() > 0)))
            {
                MIP metadatanode = ((MIP)(metadataentries.e(0)));
                tableName = metadatanode.GetAttr("TableName");
            }
            return tableName;
        }
#endregion

#region Protected Methods
        /// <summary>
        /// Passes the id to metadataCache.O while cacheLock is held through k; the finally makes S
        /// run even if O throws.
        /// </summary>
        protected internal void V(String connectionId)
        {
            MDE.cacheLock.k();
            try
            {
                MDE.metadataCache.O(connectionId);
            }
            finally
            {
                MDE.cacheLock.S();
            }
        }

        /// <summary>
        /// Returns the table map for the connection in B. This is either the map already stored for
        /// that id, or one built from the nodes that running Mtf with B returns, which is then
        /// stored under the id.
        /// </summary>
        protected internal Mxt<String, MxU> J(Mfw context)
        {
            string connection = this.B.GetAttr("connectionid");
            MDE.cacheLock.U();
            try
            {
                if ((MDE.metadataCache.ContainsKey(connection) == true))
                {
                    return (Mxt<String, MxU>)(MDE.metadataCache.g(connection));
                }
            }
            finally
            {
                MDE.cacheLock.r();
            }
            Mxt<String, MxU> metadata = new Mxt<String, MxU>();
            MIP[] nodes = context.EE(new Mtf(), B);
            for (int i = 0; (i < nodes.Length); i++)
            {
                MIP node = ((MIP)(nodes[i]));
                string TableName = null;
                MxU metadataentries = new MxU();
                // Columns arrive as parallel, indexed odata:property_* attributes; the count of
                // property names sets how many indexes are read.
                Int32 count = node.GetAttrCount("odata:property_name");
                string ename = node.GetAttr("odata:entityname");
                string nsname = node.GetAttr("odata:schemanamespace");
                Int32 index = 0;
                for (; (index < count); index++)
                {
                    MIP metadatanode = context.GC();
                    string ColumnName = node.GetAttr("odata:property_name", index);
                    string ColumnDataType = node.GetAttr("odata:property_type", index);
                    string ColumnValues = node.GetAttr("odata:property_values", index);
                    string ColumnIsKey = node.GetAttr("odata:property_iskey", index);
                    string ColumnRequied = node.GetAttr("odata:property_required", index);
                    string ColumnMultiselect = node.GetAttr("odata:property_multiselect", index);
                    string ColumnColumnIscollection = node.GetAttr("odata:property_iscollection", index);
                    // Only entities whose names end in "Item" give entries. For "CustomersItem"
                    // (13 characters), MwB.X gets 0 and 9, which drops the four-character suffix.
                    // Other entities add nothing to the map.
                    if ((MUP.Ak(ename) == false) && ename.EndsWith("Item"))
                    {
                        TableName = MwB.X(ename, 0, (ename.Length - 4));
                        metadatanode.SetAttr("TableName", TableName);
                        metadatanode.SetAttr("EntityName", ename);
                        metadatanode.SetAttr("ColumnName", ColumnName);
                        metadatanode.SetAttr("ColumnType", ColumnDataType);
                        metadatanode.SetAttr("ColumnValues", ColumnValues);
                        metadatanode.SetAttr("ColumnIsKey", ColumnIsKey);
                        metadatanode.SetAttr("ColumnRequied", ColumnRequied);
                        metadatanode.SetAttr("SchemaNamespace", nsname);
                        metadatanode.SetAttr("ColumnMultiselect", ColumnMultiselect);
                        metadatanode.SetAttr("ColumnIscollection", ColumnColumnIscollection);
                        metadataentries.Add(metadatanode);
                    }
                    // A node with no properties is never stored; otherwise the same list goes
                    // under the same uppercased key once per column.
                    if ((MUP.Ak(TableName) == false))
                    {
                        metadata.Q(TableName.ToUpper(), metadataentries);
                    }
                }
            }
            // The map was built outside the lock, so another caller may have stored one for this
            // id in the meantime; the ContainsKey check guards the O call before Q.
            MDE.cacheLock.k();
            try
            {
                if ((MDE.metadataCache.ContainsKey(connection) == true))
                {
                    MDE.metadataCache.O(connection);
                }
                MDE.metadataCache.Q(connection, metadata);
                return metadata;
            }
            finally
            {
                MDE.cacheLock.S();
            }
        }

        protected internal void r(Mfw context)
        {
            this.Q = context;
            MQQ clb = ((MQQ)(context.oh("language.service")));
            this.connectionNode = clb.GY("_connection");
            this.D = clb.GY("_query");
            this.B = context.GC();
            MUP.YV(context.Gx(), this.B, false);
            MDn.r(context, this.B);
        }

        /// <summary>
        /// Accepts "Edm.X" or a qualified "Namespace.Edm.X" and returns null for anything else. For
        /// "Schema.Address.Edm.String", IndexOf(".Edm") is 14, so MwB.X gets 15. Edm names not
        /// listed below, such as Edm.String or Edm.Guid, map to "String".
        /// </summary>
        protected internal String a(String type)
        {
            string result = null;
            if ((!type.StartsWith("Edm.")))
            {
                if ((!type.Contains(".Edm.")))
                {
                    return null;
                }
                type = MwB.X(type, (type.IndexOf(".Edm") + 1), type.Length);
            }
            if (type.Equals("Edm.Boolean"))
            {
                result = "boolean";
            }
            else
            {
                if ((type.Equals("Edm.DateTime") || type.Equals("Edm.DateTimeOffset")))
                {
                    result = "datetime";
                }
                else
                {
                    if ((type.Equals("Edm.Time") || type.Equals("Edm.TimeOfDay")))
                    {
                        result = "time";
                    }
                    else
                    {
                        if (type.Equals("Edm.Double"))
                        {
                            result = "double";
                        }
                        else
                        {
                            if (type.Equals("Edm.Decimal"))
                            {
                                result = "decimal";
                            }
                            else
                            {
                                if ((type.Equals("Edm.Byte") || (type.Equals("Edm.SByte") || (type.Equals("Edm.Int16") || type.Equals("Edm.Int32")))))
                                {
                                    result = "int";
                                }
                                else
                                {
                                    if (type.Equals("Edm.Int64"))
                                    {
                                        result = "long";
                                    }
                                    else
                                    {
                                        result = "String";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
#endregion
    }
}
