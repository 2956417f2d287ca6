using System.Linq;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;
using EvdeFen.EntityFrameworkCore.MicrosoftProject.Infrastructure.Internal;
using EvdeFen.EntityFrameworkCore.Update.Internal;

namespace EvdeFen.EntityFrameworkCore.MicrosoftProject.Update.Internal;

/// <summary>
/// Factory class to create Microsoft Project command batches.
/// </summary>
public class MicrosoftProjectMidificationCommandBatchFactory
: IModificationCommandBatchFactory
{
    

        private readonly IRelationalCommandBuilderFactory _commandBuilderFactory;
        private readonly IDbContextOptions _options;
        private ModificationCommandBatchFactoryDependencies _dependencies;
        
        /// <summary>
        /// Constructor for the Microsoft Project command batch factory. This constructor
        /// sets up the Microsoft Project command builder factory.
        /// </summary>
        /// <param name="commandBuilderFactory">The command builder factory for Microsoft 
        /// Project.</param>
        /// <param name="dependencies">Update dependencies.</param>
        /// <param name="options">Database context options.</param>
        public MicrosoftProjectMidificationCommandBatchFactory(
        IRelationalCommandBuilderFactory commandBuilderFactory,
        ModificationCommandBatchFactoryDependencies dependencies,
        IDbContextOptions options)
        {
        _commandBuilderFactory = commandBuilderFactory;
        _dependencies = dependencies;
        _options = options;
}
        

        /// <summary>
        /// Base command creation method. Delegates to overloaded method for future
        /// overriding.
        /// </summary>
        /// <returns>Modification command batch object for Microsoft Project.</returns>
        public virtual ModificationCommandBatch Create()
        {

        // The first provider extension found is used; with none, the batch gets a null maximum
        // size.
        MicrosoftProjectOptionsExtension? extension = _options.Extensions.OfType<MicrosoftProjectOptionsExtension>().FirstOrDefault();

            // Null means no explicit MaxBatchSize was configured, and the batch receives null.
            var maxBatchSize = extension?.MaxBatchSize;


            // A new batch is built for each call, so batches never share state beyond the injected
            // factory and dependencies.
            return new CDataModificationCommandBatch(_commandBuilderFactory, _dependencies, maxBatchSize);
    }

}
