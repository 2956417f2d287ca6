using EvdeFen.EntityFrameworkCore.GoogleAnalytics.Storage.Internal;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Storage;
using System.Collections.Generic;

namespace EvdeFen.EntityFrameworkCore.GoogleAnalytics.Storage
{
    /// <summary>
    /// A <see cref="IRelationalCommandBuilderFactory" /> for GoogleAnalytics.
    /// </summary>
    public class GoogleAnalyticsCommandBuilderFactory : RelationalCommandBuilderFactory, ICommandBuilderFactoryHook
    {
        /// <summary>
        /// Nothing in this class assigns it, so Logger returns null unless a derived type sets it.
        /// </summary>
        private IDiagnosticsLogger<DbLoggerCategory.Database.Command> _logger;
        private IRelationalTypeMappingSource _relationalTypeMapper;
        private RelationalCommandBuilderDependencies _dependencies;

        /// <summary>
        /// The command logger.
        /// </summary>
        public IDiagnosticsLogger<DbLoggerCategory.Database.Command> Logger
        {
            get
            {
                return _logger;
            }
        }

        /// <summary>
        /// See <see cref="RelationalCommandBuilderDependencies.TypeMappingSource" />.
        /// </summary>
        public IRelationalTypeMappingSource TypeMapper
        {
            get
            {
                return _relationalTypeMapper;
            }
        }

        /// <summary>
        ///		Initializes a new instance of <see cref="GoogleAnalyticsCommandBuilderFactory" />.
        /// </summary>
        /// <param name="dependencies"> The dependencies.</param>
        public GoogleAnalyticsCommandBuilderFactory(RelationalCommandBuilderDependencies dependencies)
            : base(dependencies)
        {
            // The dependencies are kept so every builder created here is given the same type
            // mapping source and logger.
            _dependencies = dependencies;
            _relationalTypeMapper = dependencies.TypeMappingSource;
        }

        /// <summary>
        /// Creates a new <see cref="RelationalCommandBuilder" />.
        /// </summary>
        /// <returns> The builder. </returns>
        public override IRelationalCommandBuilder Create()
            => new GoogleAnalyticsCommandBuilder(_dependencies);
    }

    /// <summary>
    ///     <para>
    ///    GoogleAnalytics <see cref="IRelationalCommandBuilder" />.
    ///     </para>
    ///     <para>
    ///         This type is typically used by database providers; it is generally not used in application code.
    ///     </para>
    /// </summary>
    public class GoogleAnalyticsCommandBuilder : RelationalCommandBuilder
    {
        /// <summary>
        /// Initializes a new instance of <see cref="GoogleAnalyticsCommandBuilder"/>.
        /// </summary>
        /// <param name="dependencies"> The dependencies.</param>
        public GoogleAnalyticsCommandBuilder(RelationalCommandBuilderDependencies dependencies)
            : base(dependencies)
        {}

        /// <summary>
        /// Creates the command.
        /// </summary>
        /// <returns> The command.</returns>
        public override IRelationalCommand Build()
        {
            // The text is taken from the builder's current contents, so later appends do not
            // change a command that has already been built.
            return
                CreateCommand(
                    Dependencies,
                    ToString(),
                    Parameters);
        }

        private static IRelationalCommand CreateCommand(
            RelationalCommandBuilderDependencies dependencies,
            string commandText, IReadOnlyList<IRelationalParameter> parameters)
        {
            // Returns the provider command type rather than the base relational command, so
            // execution goes through GoogleAnalyticsRelationalCommand.
            return new GoogleAnalyticsRelationalCommand(dependencies, commandText, parameters);
        }
    }
}
