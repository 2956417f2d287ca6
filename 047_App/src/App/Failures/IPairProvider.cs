/*
 * Returns a ColumnInfo and an nmQ source; ISqlCommand.Combine takes arrays of these.
 */
namespace App.Failures {
  internal interface IPairProvider {
    ColumnInfo GetPair();
    nmQ GetSource();
  }
}
