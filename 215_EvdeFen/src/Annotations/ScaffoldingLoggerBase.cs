/*
 * Abstract scaffolding base that only forwards a scaffolding diagnostics logger to
 * CustomDatabaseModelFactory. The parameterless constructor chains to the logger constructor with
 * null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Metadata;
using System.Data.Common;
using EvdeFen.EntityFrameworkCore.Design;

namespace Annotations
{
    public abstract class ScaffoldingLoggerBase : CustomDatabaseModelFactory
    {
        /// <summary>
        /// The cast picks the logger overload for the null argument.
        /// </summary>
        public ScaffoldingLoggerBase() : this((IDiagnosticsLogger<DbLoggerCategory.Scaffolding>)null) { }

        public ScaffoldingLoggerBase(IDiagnosticsLogger<DbLoggerCategory.Scaffolding> logger) : base(logger) { }
    }
}
