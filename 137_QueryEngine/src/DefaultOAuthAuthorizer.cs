/*
 * Implements IReportWriter with a virtual WriteReport that writes nothing and a GetReport that
 * returns an empty string.
 */
namespace QueryEngine { 
/// <summary>
/// AzureServicePrincipalJWT FetchScheme.
/// </summary>
internal class DefaultOAuthAuthorizer : IReportWriter {
#region Methods

public virtual void WriteReport(IDocumentEditor editor) {
}

public string GetReport() {
string report = ""; 
return report; 
}
#endregion
}
}
