/*
 * Declares an internal contract with two read-only properties: a diagnostics logger for database
 * command events and a relational type mapping source.
 */
using EvdeFen.EntityFrameworkCore.JSON;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Diagnostics;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace Annotations
{
  internal interface IRelationalContext
  {
    IDiagnosticsLogger<Microsoft.EntityFrameworkCore.DbLoggerCategory.Database.Command> Logger
    {
	    get;
    }

    IRelationalTypeMappingSource TypeMapper
    {
    	get;
    }
  }
}
