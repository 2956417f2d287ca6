/*
 * Tests a connection. ExecuteTestConnection copies the connection object from the language
 * service's _connection record onto the connection loaded by LoadConnection, then passes that
 * connection to vY with a MetadataHandler. GetDocumentation returns an empty string.
 */
using System.Data.SqlTypes;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace App.Records {
internal class TestConnectionCommand : CommandBase, ICommand {
	private ExecutionContext context = null;

	public string GetDocumentation()
	{
		string documentation = "";
		return documentation;
	}

	public void ExecuteTestConnection(ExecutionContext executionContext) {
		context = executionContext;

		ILanguageService languageService = (ILanguageService)executionContext.KT("language.service");
		IRecord connectionRecord = languageService.KF("_connection");

		this.LoadConnection(context);
		
		connection.RK("connectionobject", connectionRecord.hu("connectionobject"));

		context.vY(new MetadataHandler(), connection);			
	}
}

}  // END NAMESPACE
