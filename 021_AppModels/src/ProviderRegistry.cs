/*
 * Holds process-wide provider settings and type registrations, all in public static fields. The
 * static constructor runs once before first use: it registers ExecutorFactory with Mo, adds the
 * default connection settings, and maps upper-case provider names to the types that handle them.
 */
using System;

using MelmeTro;

namespace App.Models
{
	internal class ProviderRegistry
	{
		
		public static Sj DefaultSettings = new Sj();
		
		public static bool IsSetUp = false;
		
		public static bool UseCache = false;
		
		public static string[] KnownTables = null;
		
		public static string[] KnownColumns = null;
		
		public static Udx<string, System.Type> ProviderTypes = new Udx<string, System.Type>();
		
		/// <summary>
		/// Left null here; nothing in this class fills it.
		/// </summary>
		public static Udx<string, System.Type> ProviderTypeOverrides = null;
		
		static ProviderRegistry()
		{
			Mo.c(new ExecutorFactory());
			DefaultSettings.i("UseOAuth=*");
			DefaultSettings.i("UseMappedInput=true");
			DefaultSettings.i("XAuthProperties=User,Password");
			DefaultSettings.i("UseOAuthForSchemaQuery=true");
			ProviderTypes.i("MELMETRO.GOOGLESHEETSADOOPS.GOOGLESHEETSADOCORE", typeof(UTZ));
			ProviderTypes.i("MELMETRO.GOOGLESHEETSADOOPS.OAUTH", typeof(OAuthAuthenticator));
			ProviderTypes.i("MELMETRO.GOOGLESHEETSADOOPS.SYSDATA", typeof(SheetTableHandler));
			ProviderTypes.i("MELMETRO.GOOGLESHEETSADOOPS.SYSTABLECOLUMNS", typeof(UZF));
			ProviderTypes.i("MELMETRO.GOOGLESHEETSADOOPS.SYSTABLES", typeof(UZG));
		}
	}
}
