/*
 * An activity that supplies only an empty description and adds nothing to QueryResponseHandler.
 */
using System;

namespace BigQueryConnector {

	internal class NoOpJob : QueryResponseHandler, IBigQueryActivity {
		public string GetDescription() {
			String description = "";
			return description;
		}
	}
}
