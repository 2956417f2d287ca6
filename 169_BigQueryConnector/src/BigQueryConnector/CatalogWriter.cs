using System;
using EvdeFenODBCDA;
using EvdeFenODBCDA.ISV;
namespace BigQueryConnector
{
    /// <summary>
    /// GoogleBigQuery- Specific metatable implementation
    /// </summary>
    class CatalogWriter : IBigQueryActivity
    {
        /// <summary>
        /// Connection reference
        /// </summary>
        public ConnectionContext writer;

        /// <summary>
        /// Catalog name for this accessor
        /// </summary>
        /// <returns></returns>
        public String GetCatalogName()
        {
            String dim = "";
            return dim;
        }

        /// <summary>
        /// Return rows for all project names
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="nameOnly"></param>
        private void WriteProjectRows(ConfigRecord properties, bool nameOnly)
        {
            if (nameOnly)
            {
                writer.BZ("BaseCatalogName", "EvdeFen");
                writer.YF();
            }

            using (SetCursor<NamedItem> cursor = BigQueryCommand.ListProjects(writer, properties).N())
            {
                while (cursor.MoveNext())
                {
                    NamedItem ds = cursor.Current;
                    writer.BZ("BaseCatalogName", ds.Id);
                    writer.YF();
                }
            }
        }

        /// <summary>
        /// Get catalog information
        /// </summary>
        /// <param name="visitor"></param>
        public void WriteCatalogHeader(ConnectionContext visitor)
        {
            writer = visitor;

            ConfigRecord prop = BigQueryCommand.CreateArguments(visitor, true);
            bool nameOnly = DbTypeMapper.c(writer);

            if (StringUtils.bJ(prop.qV("OAuthAccessToken")))
            {
                writer.BZ("CatalogName", "dummy");
                writer.BZ("BaseCatalogName", "dummy");
                writer.YF();
                return;
            }
            WriteProjectRows(prop, !nameOnly);
        }
    }
}
