/*
 * Holds four cache-state flags, each starting Empty, shared across metadata cache entries.
 */
namespace eg220n {
internal sealed class CacheStates {
 public EPb TableState = EPb.Empty;
 public EPb ViewState = EPb.Empty;
 public EPb ProcedureState = EPb.Empty;
 public EPb ColumnState = EPb.Empty;
 public CacheStates()
 {
 }
}
}
