/*
 * Builds an update request: resource path from the metadata adapter, PUT for most tables and POST
 * for Sprints, and a JSON body from the update values.
 */
using melmetro.jiraado.src.metadata;
using melmetro.jiraado.src.util;
using melmetro.odbcm.src.ie;
using melmetro.util.src;

namespace melmetro.jiraado.src.data
{
	internal class JIRAUpdateOperation : WriteOperation
	{
		public override void BuildRequest()
		{
			// Prepare runs first because the resource path and columns used below come from the
			// prepared adapter.
			m_metadataAdapter.Prepare();
			m_url = m_baseUrl + m_metadataAdapter.GetResourcePath();
			m_method = Utils.EqualsIgnoreCase(m_tableName, "Sprints") ? "post" : "put";
			m_item.SetAttribute("postdata", BuildPostData(((JIRAMetadataAdapter)m_metadataAdapter).Columns, m_tableName, true, false, m_values));
			m_hasPostData = true;
		}

		public override void AddResult(DataItem item)
		{
			m_results.Add(item);
		}
	}
}
