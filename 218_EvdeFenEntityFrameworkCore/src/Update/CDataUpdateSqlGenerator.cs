/*
 * Update SQL generator that adds nothing to RelationalUpdateSqlGeneratorBase and only forwards the
 * update SQL generator dependencies to it.
 */
using Annotations;
using EvdeFen.EntityFrameworkCore.Storage.Internal;
using EvdeFen.EntityFrameworkCore.SendGrid.Storage;
using Microsoft.EntityFrameworkCore.Update;
using Microsoft.EntityFrameworkCore.Storage;
using System.Diagnostics.CodeAnalysis;

namespace EvdeFen.EntityFrameworkCore.Update {
  public class CDataUpdateSqlGenerator : RelationalUpdateSqlGeneratorBase {
    public CDataUpdateSqlGenerator(UpdateSqlGeneratorDependencies dependencies)
    : base(dependencies) {}
  }
}
