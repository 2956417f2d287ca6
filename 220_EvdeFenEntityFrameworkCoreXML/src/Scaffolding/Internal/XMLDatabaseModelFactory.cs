/*
 * Scaffolding factory that reads a database model through DatabaseModelFactoryBase, supplying a
 * CData XMLConnection built from the connection string. Both Create overloads pass their arguments
 * unchanged to the base. Each constructor makes code-page encodings available before any
 * connection is created.
 */
using System.Data.Common;
using System.Data.CData.XML;
using System.Text;
using Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Diagnostics.Internal;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Update.Internal;

namespace EvdeFen.EntityFrameworkCore.XML.Scaffolding.Internal
{
    public class XMLDatabaseModelFactory : DatabaseModelFactoryBase
    {

        /// <summary>
        /// Passes a null logger to the base, for use without dependency injection.
        /// </summary>
        public XMLDatabaseModelFactory()
            : base(default(IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Scaffolding>))
        {
            // Registers the code-page encodings with Encoding so that legacy code pages can be
            // resolved by name or number.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public XMLDatabaseModelFactory(IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Scaffolding> logger)
            : base(logger)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new XMLConnection(connectionString);
        }

        public override DatabaseModel Create(
            string connectionString,
            DatabaseModelFactoryOptions options)
            => base.Create(connectionString, options);

        public override DatabaseModel Create(
            DbConnection connection,
            DatabaseModelFactoryOptions options)
            => base.Create(connection, options);


    }
}
