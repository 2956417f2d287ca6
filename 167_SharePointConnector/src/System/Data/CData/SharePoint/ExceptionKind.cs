/*
 * Lists error categories, including configuration, authentication, SQL syntax, network, permission
 * and API-limit failures.
 */
namespace System.Data.CData.SharePoint {
	public enum ExceptionKind {
		OtherError,
		ConfigurationError,
		AuthenticationError,
		SqlSyntaxError,
		NetworkError,
		PermissionsError,
		ApiLimitError,
		CertValidation,
		DynamicsSQL,
	}
}
