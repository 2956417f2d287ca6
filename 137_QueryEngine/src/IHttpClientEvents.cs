/*
 * Combines two settings contracts and adds a header setter.
 */
namespace QueryEngine {
	internal interface IHttpClientEvents : QueryEngine.ConnectionOptions2, QueryEngine.ConnectionSettings {
		void SetHeader(string name, string value);
	}

}
