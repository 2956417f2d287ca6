/*
 * Holds process-wide registration for the Gmail ADO layer. The static constructor registers the
 * provider, the connection schema properties, a map from upper-cased class names to operation
 * types, and metadata for the COUNT column. AdoColMD supplies that column's value.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Xml;
using System.Net.Security;
using System.Web;

using EvdeFen.Java;
using MelmeTro;
using Microsoft.Win32;
using System.IO.IsolatedStorage;

namespace GmailAdoOps
{
	class AdoGmail
	{
		public static bool emailAttachments;
		public static bool testURL;

		public static string[] NoInsert = { "COUNT" };
		public static string[] NoUpdate = null;

		public static HashTableEx<String, Type> RegistryEx = new HashTableEx<String, Type>();
		public static HashTableEx<String, Type> TypeDataCfg = null;

		public static ConnectionSchema ADOSchemas = new ConnectionSchema();

		/// <summary>
		/// Runs once, before the first use of any static member of AdoGmail.
		/// </summary>
		static AdoGmail()
		{
			ProviderRegistry.Register(new GmailProvider());

			ADOSchemas.AddProp("UseOAuth=*");
			ADOSchemas.AddProp("UseOAuthForSchemaQuery=true");
			ADOSchemas.AddProp("XAuthProperties=Password");
			// These names are accepted as pseudocolumns rather than stored columns.
			ADOSchemas.AddProp("Pseudocolumns=MaxItems,ItemsPerPage,SearchCriteria,IsHTML,Importance,Priority,Sensitivity,DeliveryNotification,ReadReceipt,ShowLabels,ShowThreadId,ShowMsgId,UIDMode,HasAttachments,DownloadAttachments,AttachmentFolder,EMLFolder,Overwrite");

			// Maps upper-cased qualified names to the classes that handle each table or procedure.
			RegistryEx.Add("MELMETRO.GMAILADOOPS.STOREDPROCEDURES", typeof(StoredProcedures));
			RegistryEx.Add("MELMETRO.GMAILADOOPS.OAUTH", typeof(OAuth));
            RegistryEx.Add("MELMETRO.GMAILADOOPS.MAILMESSAGES", typeof(MailMessages));
            RegistryEx.Add("MELMETRO.GMAILADOOPS.SYSTABLECOLUMNS", typeof(SysTableColumns));
            RegistryEx.Add("MELMETRO.GMAILADOOPS.SYSTABLES", typeof(SysTables));

            ColumnRegistry.Add(new AdoColMD("COUNT", "int", 1, 1));
        }
	}

    sealed class AdoColMD : SchemaColMD
    {
        public AdoColMD(string type, string netDb, int min, int max)
            : base(type, netDb, min, max) { }

        /// <summary>
        /// Returns the count attribute, or "0" when it is empty. The encoder and the attribute
        /// lists are not used.
        /// </summary>
        public override string ConvertFromColumn(Xml input, CharacterEncoder enc, string[] fileAttrs, string[] dataAttrs)
        {
            string countAttr;

            if (input.GetAttr("count").Equals(""))
                countAttr = "0";
            else
                countAttr = input.GetAttr("count");

            return countAttr;
        }

        public override bool IsSubQueryable()
        {
            bool value = true;
            return value;
        }

        public override bool AlwaysReturn()
        {
            bool value = true;
            return value;
        }
    }
}
