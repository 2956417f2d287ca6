/*
 * Holds module-wide static state. The static constructor adds three settings lines to Settings and
 * registers three operation types in TypeMap under upper-case dotted keys, JsonProviderGet among
 * them. The remaining fields start as false or null, and nothing in this class assigns them again.
 */
using System;

namespace FileOps
{
/**
 *         Module class for the jsonproviderops module.
 */

internal class ProviderRegistry
{
	public static Boolean IsLoaded = false;
	public static Boolean IsEnabled = false;
	public static String[] Headers = null;
	public static String[] Tokens = null;
	public static TypeMap<String, Type> TypeMap = new TypeMap<String, Type>();
	public static TypeMap<String, Type> ResolverMap = null;
	public static ConfigurationSet Settings = new ConfigurationSet();
	/// <summary>
	/// A static constructor runs once, before the class is first used, so the registrations exist
	/// before any lookup through TypeMap.
	/// </summary>
	static ProviderRegistry()
	{
		Settings.x("UseOAuth=*");
		Settings.x("XAuthProperties=Token");
		Settings.x("UseOAuthForSchemaQuery=false");
		TypeMap.u("MELMETRO.JSONPROVIDEROPS.GET", typeof(JsonProviderGet));
		TypeMap.u("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(OAuthGetAccessTokenOperation));
		TypeMap.u("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(OAuthGetAuthorizationUrlOperation));
	}
}
}
