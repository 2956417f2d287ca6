/*
 * Sets BaseCatalogName to the connection's catalog and BaseSchemaName to Financials, Procurement
 * and ProjectManagement in turn on the request's row source, calling fX after each pair.
 */
namespace App.Buffers {
	internal class BaseSchemaRegistrar : GeneratorBase {
		public void AddBaseSchemas(IRequestContext b, IRequestTarget c, RequestContext d) {
			//read the model
			IRowSource m = d.GetRequest();

			m.jw("BaseCatalogName", b.Ez());
			m.jw("BaseSchemaName", "Financials");
			// Both values are set before fX runs.
			m.fX();

			m.jw("BaseCatalogName", b.Ez());
			m.jw("BaseSchemaName", "Procurement");
			m.fX();

			m.jw("BaseCatalogName", b.Ez());
			m.jw("BaseSchemaName", "ProjectManagement");
			m.fX();
		} //AddBaseSchemas
	}
}
