/*
 * Sets up the connector's shared static state once, in a static constructor: default flags, the
 * list of pseudocolumn names, and the ProviderTypes map from full table and schema names to the
 * types that serve them. It also hands a search provider factory, several option strings and a
 * COUNT pseudocolumn to other registries. CountPseudoColumn supplies the value for COUNT from the
 * row's count attribute, which MailMessagesTable fills in when it answers a count query.
 */
using System;
using System.Web;

namespace GmailConnector
{
    internal class GmailConnectorSetup
    {
        public static bool IsInitialized;
        public static bool IsStrictMode;
        public static string [] PseudoColumnNames;
        public static string [] ExtraPseudoColumnNames;
        public static TypeRegistry<string, Type> ProviderTypes;
        public static TypeRegistry<string, Type> CachedProviderTypes;
        public static SchemaOptions Options;

        /// <summary>
        /// C# runs a static constructor once, before the first access to any static member, so code
        /// that reads ProviderTypes or Options always sees the entries added here.
        /// </summary>
        static GmailConnectorSetup() {
            IsInitialized = false;
            IsStrictMode = false;
            // This name matches the CountPseudoColumn created at the end of the constructor and
            // the count attribute that CountPseudoColumn reads.
            PseudoColumnNames = new string []{"COUNT"};
            ExtraPseudoColumnNames = null;
            ProviderTypes = new TypeRegistry<string, Type> ();
            CachedProviderTypes = null;
            Options = new SchemaOptions();
            ProviderRegistry.L (new GmailSearchProviderFactory ());
Options.X("UseOAuth=*");
Options.X("UseOAuthForSchemaQuery=true");
Options.X("XAuthProperties=Password");
// These names match the request attributes that MailMessagesTable reads, such as IsHTML,
// ShowLabels, UIDMode, DownloadAttachments and Overwrite.
Options.X("Pseudocolumns=MaxItems,ItemsPerPage,SearchCriteria,IsHTML,Importance,Priority,Sensitivity,DeliveryNotification,ReadReceipt,ShowLabels,ShowThreadId,ShowMsgId,UIDMode,HasAttachments,DownloadAttachments,AttachmentFolder,EMLFolder,Overwrite");
            // Keys are full table and schema names. OAuthTable derives from StoredProceduresTable,
            // so both stored-procedure names go through the same Execute dispatch.
            ProviderTypes.S ("MELMETRO.GMAILADOOPS.STOREDPROCEDURES", typeof(StoredProceduresTable));
ProviderTypes.S ("MELMETRO.GMAILADOOPS.OAUTH", typeof(OAuthTable));
ProviderTypes.S ("MELMETRO.GMAILADOOPS.MAILMESSAGES", typeof(MailMessagesTable));
ProviderTypes.S ("MELMETRO.GMAILADOOPS.SYSTABLECOLUMNS", typeof(MessagesSchema));
ProviderTypes.S ("MELMETRO.GMAILADOOPS.SYSTABLES", typeof(MailboxesSchema));
// The arguments "int", 1 and 1 reach the PseudoColumn base constructor as type, purposeCode and
// order.
PseudoColumnRegistry.N(new CountPseudoColumn("COUNT", "int", 1, 1));
        }
    }

    internal sealed class CountPseudoColumn : PseudoColumn {
        #region PseudoColumn implementation
        public CountPseudoColumn (string name, string type, int purposeCode, int order) : base(name, type, purposeCode, order) {

        }

        /// <summary>
        /// Returns the row's count attribute as given, or "0" when OperationHelper.Bh holds for it.
        /// The column context and the two info arrays are not used here.
        /// </summary>
        public override string GetValue (AttributeRow sprms, ColumnContext sLib, string [] tInfo, string [] vInfo) {
            string count;
            if(OperationHelper.Bh(sprms.GetAttr ("count"))) {
                count = "0";
            } else {
                count = sprms.GetAttr ("count");
            }
            return count;
        }

        /// <summary>
        /// Both capability checks always return true for COUNT.
        /// </summary>
        public override bool SupportsFilter () {
            bool ret = true;
            return ret;
        }

        public override bool SupportsOrdering () {
            bool ret = true;
            return ret;
        }
        #endregion
    }
}
