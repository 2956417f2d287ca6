/*
 * Notified with a SqlBuilder, optionally together with a name string.
 */
namespace QueryEngine {
	internal interface EventListener {
		void OnEvent(QueryEngine.SqlBuilder builder);
		void OnEvent(QueryEngine.SqlBuilder builder, string name);
	}
}
