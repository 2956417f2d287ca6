/*
 * Supplies the key-column table that OperationBase uses to split a select into one query per key
 * value. Each entry maps a lower-case table name to its key columns in priority order.
 * ExpandKeyFilters tries the columns in that order and expands on the first one for which the
 * filter gives values. Tables without an entry are never expanded.
 */
namespace App.Records {

    /// <summary>
    /// Named as the OperationType in ConnectorRegistry's settings.
    /// </summary>
    internal class ResourceMappings : OperationBase {
        /// <summary>
        /// Called by ProcessRequest after ColumnMap has been cleared, so the whole table is rebuilt
        /// for every request.
        /// </summary>
        public override void InitializeMappings() {
            // Keys are lower case because ProcessRequest lower-cases the table name before looking
            // it up.
            ColumnMap.m("authorizedapps", new string[] { "Id" });
            // Example: a filter naming both WorkflowId and Id expands on WorkflowId alone, because
            // it comes first.
            ColumnMap.m("automationemailqueues", new string[] { "WorkflowId", "EmailId", "ListId", "Id" });
            ColumnMap.m("automationemails", new string[] { "WorkflowId", "Id" });
            ColumnMap.m("automations", new string[] { "Id" });
            ColumnMap.m("automationsremovedsubscribers", new string[] { "WorkflowId", "ListId", "Id" });
            // Here CampaignId is tried first. A filter on FeedbackId alone still expands, because
            // no earlier column yields values.
            ColumnMap.m("campaignfeedback", new string[] { "CampaignId", "FeedbackId", "ParentId", "BlockId" });
            ColumnMap.m("campaignfolders", new string[] { "Id" });
            ColumnMap.m("campaigns", new string[] { "Id" });
            ColumnMap.m("campaignopenemaildetails", new string[] { "CampaignId" });
            ColumnMap.m("conversationmessages", new string[] { "ConversationId", "Id", "ListId" });
            ColumnMap.m("conversations", new string[] { "CampaignId", "Id", "ListId" });
            // Five key columns. A filter on ProductId alone expands only when StoreId, CartId and
            // Id give no values.
            ColumnMap.m("ecommercecartlines", new string[] { "StoreId", "CartId", "Id", "ProductId", "ProductVariantId" });
            ColumnMap.m("ecommercecarts", new string[] { "StoreId", "Id", "CampaignId" });
            ColumnMap.m("ecommercecustomers", new string[] { "StoreId", "Id" });
            ColumnMap.m("ecommerceorderlines", new string[] { "StoreId", "OrderId", "Id", "ProductId", "ProductVariantId" });
            ColumnMap.m("ecommerceorders", new string[] { "StoreId", "Id", "CampaignId" });
            ColumnMap.m("ecommerceproducts", new string[] { "StoreId", "Id" });
            ColumnMap.m("ecommerceproductvariants", new string[] { "StoreId", "ProductId", "Id" });
            ColumnMap.m("filemanagerfiles", new string[] { "FolderId", "Id" });
            ColumnMap.m("filemanagerfolders", new string[] { "Id" });
            // A filter on UniqueEmailId alone still expands, as the third choice after ListId and
            // Id.
            ColumnMap.m("listmembers", new string[] { "ListId", "Id", "UniqueEmailId" });
            ColumnMap.m("listmemberactivity", new string[] { "ListId", "MemberId", "EmailId", "CampaignId" });
            ColumnMap.m("listmemberevents", new string[] { "ListId", "MemberId" });
            ColumnMap.m("listmembernotes", new string[] { "ListId", "MemberId", "Id" });
            ColumnMap.m("listmembertags", new string[] { "ListId", "ListMemberId", "Id" });
            ColumnMap.m("listmergefields", new string[] { "ListId", "MergeId" });
            ColumnMap.m("lists", new string[] { "Id" });
            ColumnMap.m("listsegments", new string[] { "ListId", "Id" });
            ColumnMap.m("listsegmentmembers", new string[] { "ListId", "SegmentId", "Id", "UniqueEmailId" });
            ColumnMap.m("listactivity", new string[] { "ListId" });
            ColumnMap.m("listclients", new string[] { "ListId" });
            ColumnMap.m("listinterestcategories", new string[] { "ListId", "Id" });
            ColumnMap.m("listgrowthhistory", new string[] { "ListId" });
            ColumnMap.m("liststwitterleadgencards", new string[] { "ListId", "TwitterCardId", "TwitterAccountId", "Id" });
            ColumnMap.m("listsignupforms", new string[] { "ListId" });
            ColumnMap.m("listswebhooks", new string[] { "ListId", "Id" });
            ColumnMap.m("listinterests", new string[] { "ListId", "CategoryId", "Id" });
            ColumnMap.m("listabuse", new string[] { "ListId", "Id", "CampaignId", "EmailId" });
            ColumnMap.m("reportabuse", new string[] { "CampaignId", "Id", "ListId", "EmailId" });
            ColumnMap.m("reportadvice", new string[] { "CampaignId" });
            ColumnMap.m("reportclickdetails", new string[] { "CampaignId", "Id" });
            ColumnMap.m("reportdomainperformance", new string[] { "CampaignId" });
            ColumnMap.m("reportemailactivity", new string[] { "CampaignId", "ListId", "EmailId" });
            ColumnMap.m("reportlocations", new string[] { "CampaignId" });
            ColumnMap.m("reportsentto", new string[] { "CampaignId", "ListId", "EmailId" });
            ColumnMap.m("reports", new string[] { "Id" });
            ColumnMap.m("templatefolders", new string[] { "Id" });
            // Id is tried before FolderId here, while filemanagerfiles puts FolderId first.
            ColumnMap.m("templates", new string[] { "Id", "FolderId" });
            ColumnMap.m("reportunsubscribes", new string[] { "CampaignId", "ListId", "EmailId" });
            ColumnMap.m("reportclickdetailsmembers", new string[] { "CampaignId", "UrlId", "ListId", "EmailId" });
            // An entry with a single column expands only on that column.
            ColumnMap.m("transactionalmessagecontent", new string[] { "Id" });
            ColumnMap.m("surveyresponses", new string[] { "SurveyId" });
        }
    }
}
