/*
 * Pairs a source column with a target marker style.
 */
namespace QueryEngine {
	internal interface IParameterBinding {
		QueryEngine.IColumnInfo GetSource();
		QueryEngine.MarkerStyle GetTarget();
	}

}
