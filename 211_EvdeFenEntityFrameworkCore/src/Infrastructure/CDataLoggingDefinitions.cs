/*
 * Logging definitions for the provider; it declares no events of its own beyond those of the base
 * class.
 */
using System.Diagnostics.CodeAnalysis;
using Annotations;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Logging;

namespace EvdeFen.EntityFrameworkCore.Infrastructure
{
    public class CDataLoggingDefinitions : LoggingDefinitionsBase
    {
        public CDataLoggingDefinitions()
        {
        }
    }
}
