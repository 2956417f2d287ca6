/*
 * Normalizes a DbObject using a connection source.
 */
namespace QueryEngine {
	internal interface INormalizer {
		void Normalize(QueryEngine.DbObject node, QueryEngine.IConnectionSource source);
	}

}
