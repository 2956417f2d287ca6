using System.Data.Odbc;
namespace App.Buffers {
/// <summary>Executes the http request for Live mode.</summary>
internal class RootMetadataGetHandler : RootGetHandler {
}
}
