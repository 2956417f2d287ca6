/*
 * Gets and sets the result source a component is attached to.
 */
namespace QueryEngine {
	internal interface IOwnedComponent {
		void SetConnection(QueryEngine.IResultSource connection);
		QueryEngine.IResultSource GetConnection();
	}

}
