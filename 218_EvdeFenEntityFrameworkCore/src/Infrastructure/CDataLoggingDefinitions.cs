/*
 * Logging definitions type with no members of its own, built through LoggingDefinitionsBase's
 * parameterless constructor.
 */
using Annotations;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace EvdeFen.EntityFrameworkCore.Infrastructure {
  public class CDataLoggingDefinitions : LoggingDefinitionsBase {
    public CDataLoggingDefinitions() : base() { }
  }
}
