/*
 * Maps a column to the field at its index in the column list, or returns null when the column is
 * absent.
 */
using System;

namespace eg220n {
internal sealed class FieldMapper : coZ {
 private Eyh[] fields;
 private EIT<EIJ> columns;
 public FieldMapper(EIT<EIJ> columns, Eyh[] fields)
 {
  this.columns = columns;
  this.fields = fields;
 }
 public override Eyh qF(ERZ source, EIJ column)
 {
  int index = columns.IndexOf(column);
  if (index > -1) {
   return fields[index];
  }
  return null;
 }
}
}
