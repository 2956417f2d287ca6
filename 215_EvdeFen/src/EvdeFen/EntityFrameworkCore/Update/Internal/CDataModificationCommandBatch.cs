/*
 * Modification command batch on ModificationCommandBatchBase that supplies the JSON ADO.NET
 * provider factory; the command builder factory, dependencies and optional maximum batch size go
 * straight to the base.
 */
using Annotations;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using System.Data.Common;
using System.Data.CData.JSON;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.Update;

namespace EvdeFen.EntityFrameworkCore.Update.Internal
{
    public class CDataModificationCommandBatch : ModificationCommandBatchBase
    {
        public CDataModificationCommandBatch(IRelationalCommandBuilderFactory commandBuilderFactory, ModificationCommandBatchFactoryDependencies dependencies, int? maxBatchSize) : base(commandBuilderFactory, dependencies, maxBatchSize) { }

        protected override DbProviderFactory GetProviderFactory()
        {
            // Every call returns the same static JSONProviderFactory instance.
            return JSONProviderFactory.Instance;
        }
    }
}    
