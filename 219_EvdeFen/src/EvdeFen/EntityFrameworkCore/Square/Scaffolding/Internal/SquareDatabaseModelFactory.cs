/*
 * Reads a Square database's schema into an EF Core DatabaseModel for scaffolding.
 * ScaffoldingLoggerBase does the reading, and this class only supplies a SquareConnection built
 * from the connection string. Both constructors first register the code-page encoding provider.
 */
using System.Data.Common;
using System.Data.CData.Square;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using ScaffoldingBase;

namespace EvdeFen.EntityFrameworkCore.Square.Scaffolding.Internal
{
    public class SquareDatabaseModelFactory : ScaffoldingLoggerBase
    {
        /// <summary>
        /// Parameterless form that passes a default, that is null, scaffolding logger to the base.
        /// </summary>
        public SquareDatabaseModelFactory() : base(default(IDiagnosticsLogger<DbLoggerCategory.Scaffolding>))
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public SquareDatabaseModelFactory(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger)
            : base(logger)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        protected override DbConnection CreateConnection(string connectionString)
        {
            return new SquareConnection(connectionString);
        }

        /// <summary>
        /// Both Create overloads pass their arguments straight to the base.
        /// </summary>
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
