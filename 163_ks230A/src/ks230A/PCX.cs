/*
 * Builds projections from the columns eM reports for a source: each column with XQ() true becomes
 * a PQt using its name for both arguments, and the other columns are skipped.
 */
using lwd;
namespace ks230A {
  /// <summary>
  /// Builds the projection columns of a table
  /// </summary>
  internal class PCX:PCP {

    public virtual PoN<Por> xI(gy source, eM metadata) {
      PoN<Por> projections = new PoN<Por>();
      Pzi[] columns = metadata.MA(source);
      Pzi column;
      string name;
      PoN<Por> result;
      foreach(Pzi item in columns) {
        column = item;
        name = column.i();
        if (column.XQ()) {
          projections.Add(new PQt(name, name));
        }

      }
      result = projections;
      return result;

    }
  }
}
