/*
 * Converts API operation names to ApiOperation members and back, and looks up the request details
 * for each member: a base endpoint URL, a slash-separated path starting at /json, an offset
 * parameter name, a count parameter name and a page size. A caller usually turns a name into a
 * member with ParseOperation, then passes that member to the other lookups. Every lookup is static
 * and keeps no state, so the calls can come in any order. Each lookup is a switch whose unmatched
 * members fall back to a fixed value: None, an empty string, /json or -1. For example,
 * search_contacts parses to SearchContacts, which gets the /json/contacts path, vidOffset, count
 * and a page size of 100.
 */
namespace ApiRouting {
    internal partial class RequestRouter {
        /// <summary>
        /// Gets the member by exact string comparison after upper-casing the name. A name that
        /// matches no case label returns ApiOperation.None and does not raise an error, so a caller
        /// has to check for None to detect an unknown name. Each label maps to one member and there
        /// are no aliases, so CREATE-CONTACT with a hyphen, or CREATECONTACT with no separator,
        /// returns None.
        /// </summary>
        public static ApiOperation ParseOperation(string name) {
            // The switch below has no default branch, so this initial None is the result whenever
            // no label matches.
            ApiOperation operation = ApiOperation.None;
            // Upper-casing first makes the match case-insensitive, because every case label is
            // written in upper case: create_contact becomes CREATE_CONTACT and maps to
            // CreateContact. ToUpper with no arguments follows the current culture's casing rules.
            // A null name throws NullReferenceException here before any matching, so null is not
            // treated the same way as an unknown name.
            name = name.ToUpper();
            // A C# switch on a string uses exact, ordinal equality and does no trimming. So "
            // CREATE_CONTACT" with a leading space, or "CREATE_CONTACT " with a trailing one,
            // matches nothing and returns None.
            switch (name) {
                // Each case sets one member and then breaks; the braces only scope the block. The
                // @ prefix makes each label a verbatim string, but no label contains a backslash
                // or a quote, so the prefix does not change any value.
                case @"ADD_CONTACT_TO_LIST": {
                    operation = ApiOperation.AddContactToList;
                    break;
                }
                // The CREATE_ labels share a prefix but are distinct whole strings. CREATE_COMPANY
                // therefore matches only CreateCompany and never CreateCompanyProperty or
                // CreateCompanyPropertyGroup, whichever order the cases are in. The order of cases
                // has no effect on the result, because a string switch tests for equality and not
                // for prefixes.
                case @"CREATE_COMPANY": {
                    operation = ApiOperation.CreateCompany;
                    break;
                }
                case @"CREATE_COMPANY_PROPERTY": {
                    operation = ApiOperation.CreateCompanyProperty;
                    break;
                }
                case @"CREATE_COMPANY_PROPERTY_GROUP": {
                    operation = ApiOperation.CreateCompanyPropertyGroup;
                    break;
                }
                case @"CREATE_CONTACT": {
                    operation = ApiOperation.CreateContact;
                    break;
                }
                case @"CREATE_CONTACT_LIST": {
                    operation = ApiOperation.CreateContactList;
                    break;
                }
                case @"CREATE_CONTACT_PROPERTY": {
                    operation = ApiOperation.CreateContactProperty;
                    break;
                }
                case @"CREATE_CONTACT_PROPERTY_GROUP": {
                    operation = ApiOperation.CreateContactPropertyGroup;
                    break;
                }
                case @"CREATE_DEAL": {
                    operation = ApiOperation.CreateDeal;
                    break;
                }
                case @"CREATE_DEAL_PROPERTY": {
                    operation = ApiOperation.CreateDealProperty;
                    break;
                }
                case @"CREATE_DEAL_PROPERTY_GROUP": {
                    operation = ApiOperation.CreateDealPropertyGroup;
                    break;
                }
                case @"CREATE_FORM": {
                    operation = ApiOperation.CreateForm;
                    break;
                }
                case @"CREATE_SETTING": {
                    operation = ApiOperation.CreateSetting;
                    break;
                }
                case @"CREATE_SOCIAL_MEDIA_MESSAGE": {
                    operation = ApiOperation.CreateSocialMediaMessage;
                    break;
                }
                case @"CREATE_WORKFLOW": {
                    operation = ApiOperation.CreateWorkflow;
                    break;
                }
                // The DELETE_ labels follow the same VERB_OBJECT pattern as the CREATE_ labels.
                // DELETE_EMAIL_SUBSCRIPTION has no CREATE_ or UPDATE_ counterpart in this switch,
                // so CREATE_EMAIL_SUBSCRIPTION returns None.
                case @"DELETE_COMPANY": {
                    operation = ApiOperation.DeleteCompany;
                    break;
                }
                case @"DELETE_COMPANY_PROPERTY": {
                    operation = ApiOperation.DeleteCompanyProperty;
                    break;
                }
                case @"DELETE_COMPANY_PROPERTY_GROUP": {
                    operation = ApiOperation.DeleteCompanyPropertyGroup;
                    break;
                }
                case @"DELETE_CONTACT": {
                    operation = ApiOperation.DeleteContact;
                    break;
                }
                case @"DELETE_CONTACT_LIST": {
                    operation = ApiOperation.DeleteContactList;
                    break;
                }
                case @"DELETE_CONTACT_PROPERTY": {
                    operation = ApiOperation.DeleteContactProperty;
                    break;
                }
                case @"DELETE_CONTACT_PROPERTY_GROUP": {
                    operation = ApiOperation.DeleteContactPropertyGroup;
                    break;
                }
                case @"DELETE_DEAL": {
                    operation = ApiOperation.DeleteDeal;
                    break;
                }
                case @"DELETE_DEAL_PROPERTY": {
                    operation = ApiOperation.DeleteDealProperty;
                    break;
                }
                case @"DELETE_DEAL_PROPERTY_GROUP": {
                    operation = ApiOperation.DeleteDealPropertyGroup;
                    break;
                }
                case @"DELETE_EMAIL_SUBSCRIPTION": {
                    operation = ApiOperation.DeleteEmailSubscription;
                    break;
                }
                case @"DELETE_FORM": {
                    operation = ApiOperation.DeleteForm;
                    break;
                }
                case @"DELETE_SETTING": {
                    operation = ApiOperation.DeleteSetting;
                    break;
                }
                case @"DELETE_SOCIAL_MEDIA_MESSAGE": {
                    operation = ApiOperation.DeleteSocialMediaMessage;
                    break;
                }
                case @"DELETE_WORKFLOW": {
                    operation = ApiOperation.DeleteWorkflow;
                    break;
                }
                // RECENT_CONTACTS has no SELECT_ or SEARCH_ prefix, unlike the other read labels.
                // It maps to RecentContacts, a member separate from SelectRecentContactsInList,
                // which has its own label further down.
                case @"RECENT_CONTACTS": {
                    operation = ApiOperation.RecentContacts;
                    break;
                }
                case @"REMOVE_CONTACT_FROM_LIST": {
                    operation = ApiOperation.RemoveContactFromList;
                    break;
                }
                // OAuth appears as OAUTH in this label. Because the input is upper-cased first,
                // refresh_oauth_token and Refresh_OAuth_Token both reach RefreshOAuthToken, while
                // REFRESH_O_AUTH_TOKEN returns None.
                case @"REFRESH_OAUTH_TOKEN": {
                    operation = ApiOperation.RefreshOAuthToken;
                    break;
                }
                // The SELECT_ALL_ labels map to the list-everything members. Several of these
                // members also get a results path, an offset name, a count name or a page size
                // from the lookups further down.
                case @"SELECT_ALL_COMPANIES": {
                    operation = ApiOperation.SelectAllCompanies;
                    break;
                }
                case @"SELECT_ALL_COMPANY_PROPERTIES": {
                    operation = ApiOperation.SelectAllCompanyProperties;
                    break;
                }
                case @"SELECT_ALL_COMPANY_PROPERTY_GROUPS": {
                    operation = ApiOperation.SelectAllCompanyPropertyGroups;
                    break;
                }
                case @"SELECT_ALL_CONTACT_LISTS": {
                    operation = ApiOperation.SelectAllContactLists;
                    break;
                }
                case @"SELECT_ALL_CONTACT_PROPERTIES": {
                    operation = ApiOperation.SelectAllContactProperties;
                    break;
                }
                case @"SELECT_ALL_CONTACT_PROPERTY_GROUPS": {
                    operation = ApiOperation.SelectAllContactPropertyGroups;
                    break;
                }
                case @"SELECT_ALL_CONTACTS": {
                    operation = ApiOperation.SelectAllContacts;
                    break;
                }
                case @"SELECT_ALL_DEALS": {
                    operation = ApiOperation.SelectAllDeals;
                    break;
                }
                case @"SELECT_ALL_DEAL_PROPERTIES": {
                    operation = ApiOperation.SelectAllDealProperties;
                    break;
                }
                case @"SELECT_ALL_DEAL_PROPERTY_GROUPS": {
                    operation = ApiOperation.SelectAllDealPropertyGroups;
                    break;
                }
                // EMAILCAMPAIGNS is one word in this label, although the member is
                // SelectAllEmailCampaigns. SELECT_ALL_EMAIL_CAMPAIGNS, with an extra underscore,
                // returns None. The other EMAILCAMPAIGN labels below use the same one-word
                // spelling.
                case @"SELECT_ALL_EMAILCAMPAIGNS": {
                    operation = ApiOperation.SelectAllEmailCampaigns;
                    break;
                }
                case @"SELECT_ALL_FORMS": {
                    operation = ApiOperation.SelectAllForms;
                    break;
                }
                case @"SELECT_ALL_SETTINGS": {
                    operation = ApiOperation.SelectAllSettings;
                    break;
                }
                case @"SELECT_ALL_SOCIAL_MEDIA_CHANNELS": {
                    operation = ApiOperation.SelectAllSocialMediaChannels;
                    break;
                }
                case @"SELECT_ALL_SOCIAL_MEDIA_MESSAGES": {
                    operation = ApiOperation.SelectAllSocialMediaMessages;
                    break;
                }
                case @"SELECT_ALL_WORKFLOWS": {
                    operation = ApiOperation.SelectAllWorkflows;
                    break;
                }
                // The BY_ID labels for blog content each map to one member. In GetEndpointUrl,
                // each of these members shares a base URL with the matching SEARCH_ member.
                case @"SELECT_BLOG_AUTHOR_BY_ID": {
                    operation = ApiOperation.SelectBlogAuthorById;
                    break;
                }
                case @"SELECT_BLOG_BY_ID": {
                    operation = ApiOperation.SelectBlogById;
                    break;
                }
                case @"SELECT_BLOG_TOPIC_BY_ID": {
                    operation = ApiOperation.SelectBlogTopicById;
                    break;
                }
                case @"SELECT_BLOG_POST_BY_ID": {
                    operation = ApiOperation.SelectBlogPostById;
                    break;
                }
                case @"SELECT_COMPANY_BY_ID": {
                    operation = ApiOperation.SelectCompanyById;
                    break;
                }
                case @"SELECT_COMPANY_PROPERTY_BY_NAME": {
                    operation = ApiOperation.SelectCompanyPropertyByName;
                    break;
                }
                case @"SELECT_COMPANY_PROPERTY_GROUP_BY_NAME": {
                    operation = ApiOperation.SelectCompanyPropertyGroupByName;
                    break;
                }
                case @"SELECT_COMMENT_BY_ID": {
                    operation = ApiOperation.SelectCommentById;
                    break;
                }
                case @"SELECT_CONTACT_EMAILS": {
                    operation = ApiOperation.SelectContactEmails;
                    break;
                }
                case @"SELECT_CONTACT_IDS": {
                    operation = ApiOperation.SelectContactIds;
                    break;
                }
                case @"SELECT_CONTACT_LIST_IDS": {
                    operation = ApiOperation.SelectContactListIds;
                    break;
                }
                // GROUPNAME is one word here, while GROUP_ID in the next label is split. Callers
                // must send these exact spellings: SELECT_CONTACT_PROPERTY_GROUP_NAME returns
                // None. The deal labels further down use the same mixed spelling.
                case @"SELECT_CONTACT_PROPERTY_GROUPNAME": {
                    operation = ApiOperation.SelectContactPropertyGroupName;
                    break;
                }
                case @"SELECT_CONTACT_PROPERTY_GROUP_ID": {
                    operation = ApiOperation.SelectContactPropertyGroupId;
                    break;
                }
                case @"SELECT_CONTACT_PROPERTY_NAME": {
                    operation = ApiOperation.SelectContactPropertyName;
                    break;
                }
                case @"SELECT_CONTACT_STATISTICS": {
                    operation = ApiOperation.SelectContactStatistics;
                    break;
                }
                // USERTOKENS is one word, so SELECT_CONTACT_USER_TOKENS returns None even though
                // the member is SelectContactUserTokens.
                case @"SELECT_CONTACT_USERTOKENS": {
                    operation = ApiOperation.SelectContactUserTokens;
                    break;
                }
                case @"SELECT_CONTACTS_IN_LIST": {
                    operation = ApiOperation.SelectContactsInList;
                    break;
                }
                case @"SELECT_CONTACTS_IN_COMPANY": {
                    operation = ApiOperation.SelectContactsInCompany;
                    break;
                }
                case @"SELECT_DEAL_BY_ID": {
                    operation = ApiOperation.SelectDealById;
                    break;
                }
                case @"SELECT_DEAL_PROPERTY_GROUPNAME": {
                    operation = ApiOperation.SelectDealPropertyGroupName;
                    break;
                }
                case @"SELECT_DEAL_PROPERTY_GROUP_ID": {
                    operation = ApiOperation.SelectDealPropertyGroupId;
                    break;
                }
                case @"SELECT_DEAL_PROPERTY_NAME": {
                    operation = ApiOperation.SelectDealPropertyName;
                    break;
                }
                case @"SELECT_DOMAIN_BY_ID": {
                    operation = ApiOperation.SelectDomainById;
                    break;
                }
                case @"SELECT_EMAILCAMPAIGN_BY_ID": {
                    operation = ApiOperation.SelectEmailCampaignById;
                    break;
                }
                case @"SELECT_EMAILCAMPAIGN_EVENTS": {
                    operation = ApiOperation.SelectEmailCampaignEvents;
                    break;
                }
                case @"SELECT_EMAILCAMPAIGN_EVENT_ID": {
                    operation = ApiOperation.SelectEmailCampaignEventId;
                    break;
                }
                case @"SELECT_DYNAMIC_CONTACT_LISTS": {
                    operation = ApiOperation.SelectDynamicContactLists;
                    break;
                }
                case @"SELECT_EMAIL_SUBSCRIPTION_TYPE": {
                    operation = ApiOperation.SelectEmailSubscriptionType;
                    break;
                }
                case @"SELECT_EMAIL_SUBSCRIPTIONS": {
                    operation = ApiOperation.SelectEmailSubscriptions;
                    break;
                }
                case @"SELECT_FILE_BY_ID": {
                    operation = ApiOperation.SelectFileById;
                    break;
                }
                case @"SELECT_FOLDER_BY_ID": {
                    operation = ApiOperation.SelectFolderById;
                    break;
                }
                // SELECT_FORMS_ID uses the plural FORMS and has no BY_, unlike SELECT_FILE_BY_ID.
                // SELECT_FORM_BY_ID therefore returns None. The social media and workflow ID
                // labels below also leave out BY_.
                case @"SELECT_FORMS_ID": {
                    operation = ApiOperation.SelectFormsId;
                    break;
                }
                case @"SELECT_PAGE_BY_ID": {
                    operation = ApiOperation.SelectPageById;
                    break;
                }
                case @"SELECT_RECENT_CONTACTS_IN_LIST": {
                    operation = ApiOperation.SelectRecentContactsInList;
                    break;
                }
                case @"SELECT_SOCIAL_MEDIA_CHANNEL_ID": {
                    operation = ApiOperation.SelectSocialMediaChannelId;
                    break;
                }
                case @"SELECT_SOCIAL_MEDIA_MESSAGE_ID": {
                    operation = ApiOperation.SelectSocialMediaMessageId;
                    break;
                }
                case @"SELECT_STATIC_CONTACT_LISTS": {
                    operation = ApiOperation.SelectStaticContactLists;
                    break;
                }
                case @"SELECT_TEMPLATE_BY_ID": {
                    operation = ApiOperation.SelectTemplateById;
                    break;
                }
                case @"SELECT_URL_MAPPING_BY_ID": {
                    operation = ApiOperation.SelectUrlMappingById;
                    break;
                }
                case @"SELECT_WORKFLOW_ID": {
                    operation = ApiOperation.SelectWorkflowId;
                    break;
                }
                // The SEARCH_ labels map to the search members. Apart from SEARCH_CONTACTS, each
                // one has a SELECT_..._BY_ID label above, and the pair shares a base URL in
                // GetEndpointUrl.
                case @"SEARCH_BLOGS": {
                    operation = ApiOperation.SearchBlogs;
                    break;
                }
                case @"SEARCH_BLOG_AUTHORS": {
                    operation = ApiOperation.SearchBlogAuthors;
                    break;
                }
                case @"SEARCH_BLOG_POSTS": {
                    operation = ApiOperation.SearchBlogPosts;
                    break;
                }
                case @"SEARCH_BLOG_TOPICS": {
                    operation = ApiOperation.SearchBlogTopics;
                    break;
                }
                case @"SEARCH_COMMENTS": {
                    operation = ApiOperation.SearchComments;
                    break;
                }
                case @"SEARCH_CONTACTS": {
                    operation = ApiOperation.SearchContacts;
                    break;
                }
                case @"SEARCH_DOMAINS": {
                    operation = ApiOperation.SearchDomains;
                    break;
                }
                case @"SEARCH_FILES": {
                    operation = ApiOperation.SearchFiles;
                    break;
                }
                case @"SEARCH_FOLDERS": {
                    operation = ApiOperation.SearchFolders;
                    break;
                }
                case @"SEARCH_PAGES": {
                    operation = ApiOperation.SearchPages;
                    break;
                }
                case @"SEARCH_TEMPLATES": {
                    operation = ApiOperation.SearchTemplates;
                    break;
                }
                case @"SEARCH_URL_MAPPINGS": {
                    operation = ApiOperation.SearchUrlMappings;
                    break;
                }
                // There are UPDATE_ labels for companies, contacts, contact lists, deals, forms,
                // settings and the property variants. There are none for workflows or social media
                // messages, so UPDATE_WORKFLOW returns None.
                case @"UPDATE_COMPANY": {
                    operation = ApiOperation.UpdateCompany;
                    break;
                }
                case @"UPDATE_COMPANY_PROPERTY": {
                    operation = ApiOperation.UpdateCompanyProperty;
                    break;
                }
                case @"UPDATE_COMPANY_PROPERTY_GROUP": {
                    operation = ApiOperation.UpdateCompanyPropertyGroup;
                    break;
                }
                case @"UPDATE_CONTACT": {
                    operation = ApiOperation.UpdateContact;
                    break;
                }
                case @"UPDATE_CONTACT_LIST": {
                    operation = ApiOperation.UpdateContactList;
                    break;
                }
                case @"UPDATE_CONTACT_PROPERTY": {
                    operation = ApiOperation.UpdateContactProperty;
                    break;
                }
                case @"UPDATE_CONTACT_PROPERTY_GROUP": {
                    operation = ApiOperation.UpdateContactPropertyGroup;
                    break;
                }
                case @"UPDATE_DEAL": {
                    operation = ApiOperation.UpdateDeal;
                    break;
                }
                case @"UPDATE_DEAL_PROPERTY": {
                    operation = ApiOperation.UpdateDealProperty;
                    break;
                }
                case @"UPDATE_DEAL_PROPERTY_GROUP": {
                    operation = ApiOperation.UpdateDealPropertyGroup;
                    break;
                }
                case @"UPDATE_FORM": {
                    operation = ApiOperation.UpdateForm;
                    break;
                }
                case @"UPDATE_SETTING": {
                    operation = ApiOperation.UpdateSetting;
                    break;
                }
            }
            // Returns the matched member or None. For a name that is not null, this method never
            // throws.
            return operation;
        }
        /// <summary>
        /// Works as the inverse of ParseOperation: it gives the upper-case, underscore-separated
        /// name for a member. The strings match ParseOperation's case labels, so ParseOperation of
        /// the name returned here gives back the same member. None becomes NONE; ParseOperation has
        /// no label for NONE, but it still maps back to None through its fallback.
        /// </summary>
        public static string GetOperationName(ApiOperation operation) {
            // The switch has no default branch, so an empty string is the result for a value with
            // no case, such as an integer cast to ApiOperation. A caller can test for empty to
            // tell that no name exists.
            string result = "";
            string value;
            ApiOperation current = operation;
            switch (current) {
                // None gets the explicit name NONE, so it can be told apart from a value with no
                // case, which gets an empty string.
                case ApiOperation.None: {
                    result = @"NONE";
                    break;
                }
                case ApiOperation.AddContactToList: {
                    result = @"ADD_CONTACT_TO_LIST";
                    break;
                }
                case ApiOperation.CreateCompany: {
                    result = @"CREATE_COMPANY";
                    break;
                }
                case ApiOperation.CreateCompanyProperty: {
                    result = @"CREATE_COMPANY_PROPERTY";
                    break;
                }
                case ApiOperation.CreateCompanyPropertyGroup: {
                    result = @"CREATE_COMPANY_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.CreateContact: {
                    result = @"CREATE_CONTACT";
                    break;
                }
                case ApiOperation.CreateContactList: {
                    result = @"CREATE_CONTACT_LIST";
                    break;
                }
                case ApiOperation.CreateContactProperty: {
                    result = @"CREATE_CONTACT_PROPERTY";
                    break;
                }
                case ApiOperation.CreateContactPropertyGroup: {
                    result = @"CREATE_CONTACT_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.CreateDeal: {
                    result = @"CREATE_DEAL";
                    break;
                }
                case ApiOperation.CreateDealProperty: {
                    result = @"CREATE_DEAL_PROPERTY";
                    break;
                }
                case ApiOperation.CreateDealPropertyGroup: {
                    result = @"CREATE_DEAL_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.CreateForm: {
                    result = @"CREATE_FORM";
                    break;
                }
                case ApiOperation.CreateSetting: {
                    result = @"CREATE_SETTING";
                    break;
                }
                case ApiOperation.CreateSocialMediaMessage: {
                    result = @"CREATE_SOCIAL_MEDIA_MESSAGE";
                    break;
                }
                case ApiOperation.CreateWorkflow: {
                    result = @"CREATE_WORKFLOW";
                    break;
                }
                case ApiOperation.DeleteCompany: {
                    result = @"DELETE_COMPANY";
                    break;
                }
                case ApiOperation.DeleteCompanyProperty: {
                    result = @"DELETE_COMPANY_PROPERTY";
                    break;
                }
                case ApiOperation.DeleteCompanyPropertyGroup: {
                    result = @"DELETE_COMPANY_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.DeleteContact: {
                    result = @"DELETE_CONTACT";
                    break;
                }
                case ApiOperation.DeleteContactList: {
                    result = @"DELETE_CONTACT_LIST";
                    break;
                }
                case ApiOperation.DeleteContactProperty: {
                    result = @"DELETE_CONTACT_PROPERTY";
                    break;
                }
                case ApiOperation.DeleteContactPropertyGroup: {
                    result = @"DELETE_CONTACT_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.DeleteDeal: {
                    result = @"DELETE_DEAL";
                    break;
                }
                case ApiOperation.DeleteDealProperty: {
                    result = @"DELETE_DEAL_PROPERTY";
                    break;
                }
                case ApiOperation.DeleteDealPropertyGroup: {
                    result = @"DELETE_DEAL_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.DeleteEmailSubscription: {
                    result = @"DELETE_EMAIL_SUBSCRIPTION";
                    break;
                }
                case ApiOperation.DeleteForm: {
                    result = @"DELETE_FORM";
                    break;
                }
                case ApiOperation.DeleteSetting: {
                    result = @"DELETE_SETTING";
                    break;
                }
                case ApiOperation.DeleteSocialMediaMessage: {
                    result = @"DELETE_SOCIAL_MEDIA_MESSAGE";
                    break;
                }
                case ApiOperation.DeleteWorkflow: {
                    result = @"DELETE_WORKFLOW";
                    break;
                }
                case ApiOperation.RecentContacts: {
                    result = @"RECENT_CONTACTS";
                    break;
                }
                case ApiOperation.RemoveContactFromList: {
                    result = @"REMOVE_CONTACT_FROM_LIST";
                    break;
                }
                // The name comes from ParseOperation's label and not from splitting the member
                // name mechanically. RefreshOAuthToken gives REFRESH_OAUTH_TOKEN, not
                // REFRESH_O_AUTH_TOKEN.
                case ApiOperation.RefreshOAuthToken: {
                    result = @"REFRESH_OAUTH_TOKEN";
                    break;
                }
                case ApiOperation.SelectAllCompanies: {
                    result = @"SELECT_ALL_COMPANIES";
                    break;
                }
                case ApiOperation.SelectAllCompanyProperties: {
                    result = @"SELECT_ALL_COMPANY_PROPERTIES";
                    break;
                }
                case ApiOperation.SelectAllCompanyPropertyGroups: {
                    result = @"SELECT_ALL_COMPANY_PROPERTY_GROUPS";
                    break;
                }
                case ApiOperation.SelectAllContactLists: {
                    result = @"SELECT_ALL_CONTACT_LISTS";
                    break;
                }
                case ApiOperation.SelectAllContactProperties: {
                    result = @"SELECT_ALL_CONTACT_PROPERTIES";
                    break;
                }
                case ApiOperation.SelectAllContactPropertyGroups: {
                    result = @"SELECT_ALL_CONTACT_PROPERTY_GROUPS";
                    break;
                }
                case ApiOperation.SelectAllContacts: {
                    result = @"SELECT_ALL_CONTACTS";
                    break;
                }
                case ApiOperation.SelectAllDeals: {
                    result = @"SELECT_ALL_DEALS";
                    break;
                }
                case ApiOperation.SelectAllDealProperties: {
                    result = @"SELECT_ALL_DEAL_PROPERTIES";
                    break;
                }
                case ApiOperation.SelectAllDealPropertyGroups: {
                    result = @"SELECT_ALL_DEAL_PROPERTY_GROUPS";
                    break;
                }
                // SelectAllEmailCampaigns gives SELECT_ALL_EMAILCAMPAIGNS with EMAILCAMPAIGNS as
                // one word, which matches the label ParseOperation expects. A name built by
                // splitting the member's words would not parse back.
                case ApiOperation.SelectAllEmailCampaigns: {
                    result = @"SELECT_ALL_EMAILCAMPAIGNS";
                    break;
                }
                case ApiOperation.SelectAllForms: {
                    result = @"SELECT_ALL_FORMS";
                    break;
                }
                case ApiOperation.SelectAllSettings: {
                    result = @"SELECT_ALL_SETTINGS";
                    break;
                }
                case ApiOperation.SelectAllSocialMediaChannels: {
                    result = @"SELECT_ALL_SOCIAL_MEDIA_CHANNELS";
                    break;
                }
                case ApiOperation.SelectAllSocialMediaMessages: {
                    result = @"SELECT_ALL_SOCIAL_MEDIA_MESSAGES";
                    break;
                }
                case ApiOperation.SelectAllWorkflows: {
                    result = @"SELECT_ALL_WORKFLOWS";
                    break;
                }
                case ApiOperation.SelectBlogAuthorById: {
                    result = @"SELECT_BLOG_AUTHOR_BY_ID";
                    break;
                }
                case ApiOperation.SelectBlogById: {
                    result = @"SELECT_BLOG_BY_ID";
                    break;
                }
                case ApiOperation.SelectBlogTopicById: {
                    result = @"SELECT_BLOG_TOPIC_BY_ID";
                    break;
                }
                case ApiOperation.SelectBlogPostById: {
                    result = @"SELECT_BLOG_POST_BY_ID";
                    break;
                }
                case ApiOperation.SelectCompanyById: {
                    result = @"SELECT_COMPANY_BY_ID";
                    break;
                }
                case ApiOperation.SelectCompanyPropertyByName: {
                    result = @"SELECT_COMPANY_PROPERTY_BY_NAME";
                    break;
                }
                case ApiOperation.SelectCompanyPropertyGroupByName: {
                    result = @"SELECT_COMPANY_PROPERTY_GROUP_BY_NAME";
                    break;
                }
                case ApiOperation.SelectCommentById: {
                    result = @"SELECT_COMMENT_BY_ID";
                    break;
                }
                case ApiOperation.SelectContactEmails: {
                    result = @"SELECT_CONTACT_EMAILS";
                    break;
                }
                case ApiOperation.SelectContactIds: {
                    result = @"SELECT_CONTACT_IDS";
                    break;
                }
                case ApiOperation.SelectContactListIds: {
                    result = @"SELECT_CONTACT_LIST_IDS";
                    break;
                }
                // The member is SelectContactPropertyGroupName, but the returned name writes
                // GROUPNAME as one word, while the GroupId member two cases below gives GROUP_ID.
                // The same split appears for the deal members further down.
                case ApiOperation.SelectContactPropertyGroupName: {
                    result = @"SELECT_CONTACT_PROPERTY_GROUPNAME";
                    break;
                }
                case ApiOperation.SelectContactPropertyGroupId: {
                    result = @"SELECT_CONTACT_PROPERTY_GROUP_ID";
                    break;
                }
                case ApiOperation.SelectContactPropertyName: {
                    result = @"SELECT_CONTACT_PROPERTY_NAME";
                    break;
                }
                case ApiOperation.SelectContactStatistics: {
                    result = @"SELECT_CONTACT_STATISTICS";
                    break;
                }
                // SelectContactUserTokens gives USERTOKENS as one word, which matches
                // ParseOperation's label for this member.
                case ApiOperation.SelectContactUserTokens: {
                    result = @"SELECT_CONTACT_USERTOKENS";
                    break;
                }
                case ApiOperation.SelectContactsInList: {
                    result = @"SELECT_CONTACTS_IN_LIST";
                    break;
                }
                case ApiOperation.SelectContactsInCompany: {
                    result = @"SELECT_CONTACTS_IN_COMPANY";
                    break;
                }
                case ApiOperation.SelectDealById: {
                    result = @"SELECT_DEAL_BY_ID";
                    break;
                }
                case ApiOperation.SelectDealPropertyGroupName: {
                    result = @"SELECT_DEAL_PROPERTY_GROUPNAME";
                    break;
                }
                case ApiOperation.SelectDealPropertyGroupId: {
                    result = @"SELECT_DEAL_PROPERTY_GROUP_ID";
                    break;
                }
                case ApiOperation.SelectDealPropertyName: {
                    result = @"SELECT_DEAL_PROPERTY_NAME";
                    break;
                }
                case ApiOperation.SelectDomainById: {
                    result = @"SELECT_DOMAIN_BY_ID";
                    break;
                }
                case ApiOperation.SelectEmailCampaignById: {
                    result = @"SELECT_EMAILCAMPAIGN_BY_ID";
                    break;
                }
                case ApiOperation.SelectEmailCampaignEvents: {
                    result = @"SELECT_EMAILCAMPAIGN_EVENTS";
                    break;
                }
                case ApiOperation.SelectEmailCampaignEventId: {
                    result = @"SELECT_EMAILCAMPAIGN_EVENT_ID";
                    break;
                }
                case ApiOperation.SelectDynamicContactLists: {
                    result = @"SELECT_DYNAMIC_CONTACT_LISTS";
                    break;
                }
                case ApiOperation.SelectEmailSubscriptionType: {
                    result = @"SELECT_EMAIL_SUBSCRIPTION_TYPE";
                    break;
                }
                case ApiOperation.SelectEmailSubscriptions: {
                    result = @"SELECT_EMAIL_SUBSCRIPTIONS";
                    break;
                }
                case ApiOperation.SelectFileById: {
                    result = @"SELECT_FILE_BY_ID";
                    break;
                }
                case ApiOperation.SelectFolderById: {
                    result = @"SELECT_FOLDER_BY_ID";
                    break;
                }
                case ApiOperation.SelectFormsId: {
                    result = @"SELECT_FORMS_ID";
                    break;
                }
                case ApiOperation.SelectPageById: {
                    result = @"SELECT_PAGE_BY_ID";
                    break;
                }
                case ApiOperation.SelectRecentContactsInList: {
                    result = @"SELECT_RECENT_CONTACTS_IN_LIST";
                    break;
                }
                case ApiOperation.SelectSocialMediaChannelId: {
                    result = @"SELECT_SOCIAL_MEDIA_CHANNEL_ID";
                    break;
                }
                case ApiOperation.SelectSocialMediaMessageId: {
                    result = @"SELECT_SOCIAL_MEDIA_MESSAGE_ID";
                    break;
                }
                case ApiOperation.SelectStaticContactLists: {
                    result = @"SELECT_STATIC_CONTACT_LISTS";
                    break;
                }
                case ApiOperation.SelectTemplateById: {
                    result = @"SELECT_TEMPLATE_BY_ID";
                    break;
                }
                case ApiOperation.SelectUrlMappingById: {
                    result = @"SELECT_URL_MAPPING_BY_ID";
                    break;
                }
                case ApiOperation.SelectWorkflowId: {
                    result = @"SELECT_WORKFLOW_ID";
                    break;
                }
                case ApiOperation.SearchBlogs: {
                    result = @"SEARCH_BLOGS";
                    break;
                }
                case ApiOperation.SearchBlogAuthors: {
                    result = @"SEARCH_BLOG_AUTHORS";
                    break;
                }
                case ApiOperation.SearchBlogPosts: {
                    result = @"SEARCH_BLOG_POSTS";
                    break;
                }
                case ApiOperation.SearchBlogTopics: {
                    result = @"SEARCH_BLOG_TOPICS";
                    break;
                }
                case ApiOperation.SearchComments: {
                    result = @"SEARCH_COMMENTS";
                    break;
                }
                case ApiOperation.SearchContacts: {
                    result = @"SEARCH_CONTACTS";
                    break;
                }
                case ApiOperation.SearchDomains: {
                    result = @"SEARCH_DOMAINS";
                    break;
                }
                case ApiOperation.SearchFiles: {
                    result = @"SEARCH_FILES";
                    break;
                }
                case ApiOperation.SearchFolders: {
                    result = @"SEARCH_FOLDERS";
                    break;
                }
                case ApiOperation.SearchPages: {
                    result = @"SEARCH_PAGES";
                    break;
                }
                case ApiOperation.SearchTemplates: {
                    result = @"SEARCH_TEMPLATES";
                    break;
                }
                case ApiOperation.SearchUrlMappings: {
                    result = @"SEARCH_URL_MAPPINGS";
                    break;
                }
                case ApiOperation.UpdateCompany: {
                    result = @"UPDATE_COMPANY";
                    break;
                }
                case ApiOperation.UpdateCompanyProperty: {
                    result = @"UPDATE_COMPANY_PROPERTY";
                    break;
                }
                case ApiOperation.UpdateCompanyPropertyGroup: {
                    result = @"UPDATE_COMPANY_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.UpdateContact: {
                    result = @"UPDATE_CONTACT";
                    break;
                }
                case ApiOperation.UpdateContactList: {
                    result = @"UPDATE_CONTACT_LIST";
                    break;
                }
                case ApiOperation.UpdateContactProperty: {
                    result = @"UPDATE_CONTACT_PROPERTY";
                    break;
                }
                case ApiOperation.UpdateContactPropertyGroup: {
                    result = @"UPDATE_CONTACT_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.UpdateDeal: {
                    result = @"UPDATE_DEAL";
                    break;
                }
                case ApiOperation.UpdateDealProperty: {
                    result = @"UPDATE_DEAL_PROPERTY";
                    break;
                }
                case ApiOperation.UpdateDealPropertyGroup: {
                    result = @"UPDATE_DEAL_PROPERTY_GROUP";
                    break;
                }
                case ApiOperation.UpdateForm: {
                    result = @"UPDATE_FORM";
                    break;
                }
                case ApiOperation.UpdateSetting: {
                    result = @"UPDATE_SETTING";
                    break;
                }
            }
            // Copies the result and returns it. For any member that has a case here, the returned
            // string is not empty.
            value = result;
            return value;
        }
        /// <summary>
        /// Gives the base URL for a member; every URL here is on the same API host. Several members
        /// share one base: for example, the four contact-list create, delete, select-all and update
        /// members all get the same lists URL. The URL alone therefore does not identify the
        /// operation, and anything else needed to build the request has to come from outside this
        /// method. None, and any member without a case, gives an empty string.
        /// </summary>
        public static string GetEndpointUrl(ApiOperation operation) {
            // The switch has no default branch, so this empty string is what an unlisted member
            // gets. A caller can test for empty before building a request.
            string result = "";
            string value;
            ApiOperation current = operation;
            switch (current) {
                // None is mapped to an empty string explicitly, which is the same result as the
                // fallback. From this method's output alone, None cannot be told apart from an
                // unlisted member.
                case ApiOperation.None: {
                    result = "";
                    break;
                }
                case ApiOperation.CreateContact: {
                    result = @"https://api.hubapi.com/contacts/v1/contact";
                    break;
                }
                case ApiOperation.SelectAllContacts: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/all/contacts/all";
                    break;
                }
                case ApiOperation.RecentContacts: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/recently_updated/contacts/recent";
                    break;
                }
                // The three contact batch lookups share one URL shape and differ only in the
                // segment before batch (vids, emails, utks). A new batch lookup needs its own case
                // with its own segment.
                case ApiOperation.SelectContactIds: {
                    result = @"https://api.hubapi.com/contacts/v1/contact/vids/batch";
                    break;
                }
                case ApiOperation.SelectContactEmails: {
                    result = @"https://api.hubapi.com/contacts/v1/contact/emails/batch";
                    break;
                }
                case ApiOperation.SelectContactUserTokens: {
                    result = @"https://api.hubapi.com/contacts/v1/contact/utks/batch";
                    break;
                }
                case ApiOperation.SearchContacts: {
                    result = @"https://api.hubapi.com/contacts/v1/search/query";
                    break;
                }
                // Stacked case labels share one block, so these four contact-list members all get
                // the same base URL. Changing this string changes the base for all four.
                case ApiOperation.CreateContactList:
                case ApiOperation.DeleteContactList:
                case ApiOperation.SelectAllContactLists:
                case ApiOperation.UpdateContactList: {
                    result = @"https://api.hubapi.com/contacts/v1/lists";
                    break;
                }
                // DeleteContact and UpdateContact share a base ending in a vid segment. This is
                // separate from the CreateContact base, which ends at contact.
                case ApiOperation.DeleteContact:
                case ApiOperation.UpdateContact: {
                    result = @"https://api.hubapi.com/contacts/v1/contact/vid";
                    break;
                }
                case ApiOperation.SelectContactListIds: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/batch";
                    break;
                }
                case ApiOperation.SelectStaticContactLists: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/static";
                    break;
                }
                case ApiOperation.SelectDynamicContactLists: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/dynamic";
                    break;
                }
                case ApiOperation.CreateContactPropertyGroup:
                case ApiOperation.DeleteContactPropertyGroup:
                case ApiOperation.SelectAllContactPropertyGroups:
                case ApiOperation.SelectContactPropertyGroupName:
                case ApiOperation.SelectContactPropertyGroupId:
                case ApiOperation.UpdateContactPropertyGroup: {
                    result = @"https://api.hubapi.com/contacts/v1/groups";
                    break;
                }
                case ApiOperation.CreateContactProperty:
                case ApiOperation.DeleteContactProperty:
                case ApiOperation.SelectAllContactProperties:
                case ApiOperation.SelectContactPropertyName:
                case ApiOperation.UpdateContactProperty: {
                    result = @"https://api.hubapi.com/contacts/v1/properties";
                    break;
                }
                // SelectAllDeals gets a recent/modified path and not the plain deal base that the
                // create, delete, select-by-id and update members share below.
                case ApiOperation.SelectAllDeals: {
                    result = @"https://api.hubapi.com/deals/v1/deal/recent/modified";
                    break;
                }
                case ApiOperation.CreateDeal:
                case ApiOperation.DeleteDeal:
                case ApiOperation.SelectDealById:
                case ApiOperation.UpdateDeal: {
                    result = @"https://api.hubapi.com/deals/v1/deal";
                    break;
                }
                // Deal property groups are split between two bases. Create and select-all use the
                // plain groups base, while delete, the two selects by name and id, and update use
                // groups/named. For example, UpdateDealPropertyGroup gets groups/named. Moving a
                // member between these two case groups changes the URL it receives.
                case ApiOperation.CreateDealPropertyGroup:
                case ApiOperation.SelectAllDealPropertyGroups: {
                    result = @"https://api.hubapi.com/deals/v1/groups";
                    break;
                }
                case ApiOperation.DeleteDealPropertyGroup:
                case ApiOperation.SelectDealPropertyGroupName:
                case ApiOperation.SelectDealPropertyGroupId:
                case ApiOperation.UpdateDealPropertyGroup: {
                    result = @"https://api.hubapi.com/deals/v1/groups/named";
                    break;
                }
                // Deal properties follow the same kind of split, but only delete and update use
                // properties/named. SelectDealPropertyName stays on the plain properties base with
                // create and select-all.
                case ApiOperation.DeleteDealProperty:
                case ApiOperation.UpdateDealProperty: {
                    result = @"https://api.hubapi.com/deals/v1/properties/named";
                    break;
                }
                case ApiOperation.CreateDealProperty:
                case ApiOperation.SelectAllDealProperties:
                case ApiOperation.SelectDealPropertyName: {
                    result = @"https://api.hubapi.com/deals/v1/properties";
                    break;
                }
                case ApiOperation.SelectContactStatistics: {
                    result = @"https://api.hubapi.com/contacts/v1/contacts/statistics";
                    break;
                }
                // {0} is a composite-format placeholder for a path segment. The string must go
                // through string.Format, or something equivalent, before it is used: formatting it
                // with 42 gives lists/42/contacts/all as the tail of the path. Four cases in this
                // method, this one and the three after it, contain a placeholder.
                case ApiOperation.SelectContactsInList: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/{0}/contacts/all";
                    break;
                }
                case ApiOperation.AddContactToList: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/{0}/add";
                    break;
                }
                case ApiOperation.RemoveContactFromList: {
                    result = @"https://api.hubapi.com/contacts/v1/lists/{0}/remove";
                    break;
                }
                // This base has its {0} segment after companies and sits on a different API area
                // from the contact-list bases above. The same formatting step applies before use.
                case ApiOperation.SelectContactsInCompany: {
                    result = @"https://api.hubapi.com/companies/v2/companies/{0}/contacts";
                    break;
                }
                // These four workflow members share one base. The switch has no UpdateWorkflow
                // member, which matches ParseOperation having no UPDATE_WORKFLOW label.
                case ApiOperation.CreateWorkflow:
                case ApiOperation.DeleteWorkflow:
                case ApiOperation.SelectAllWorkflows:
                case ApiOperation.SelectWorkflowId: {
                    result = @"https://api.hubapi.com/automation/v2/workflows";
                    break;
                }
                // The form members use a base under the contacts area and not a separate forms
                // area. All five form members get the identical string.
                case ApiOperation.CreateForm:
                case ApiOperation.DeleteForm:
                case ApiOperation.SelectAllForms:
                case ApiOperation.SelectFormsId:
                case ApiOperation.UpdateForm: {
                    result = @"https://api.hubapi.com/contacts/v1/forms";
                    break;
                }
                // The subscription delete and the two subscription selects share one base. The
                // paths below differ between the type and status results in GetResourcePath.
                case ApiOperation.DeleteEmailSubscription:
                case ApiOperation.SelectEmailSubscriptionType:
                case ApiOperation.SelectEmailSubscriptions: {
                    result = @"https://api.hubapi.com/email/public/v1/subscriptions";
                    break;
                }
                case ApiOperation.SelectAllEmailCampaigns:
                case ApiOperation.SelectEmailCampaignById: {
                    result = @"https://api.hubapi.com/email/public/v1/campaigns";
                    break;
                }
                case ApiOperation.SelectEmailCampaignEvents:
                case ApiOperation.SelectEmailCampaignEventId: {
                    result = @"https://api.hubapi.com/email/public/v1/events";
                    break;
                }
                case ApiOperation.CreateCompany:
                case ApiOperation.DeleteCompany:
                case ApiOperation.SelectAllCompanies:
                case ApiOperation.SelectCompanyById:
                case ApiOperation.UpdateCompany: {
                    result = @"https://api.hubapi.com/companies/v2/companies";
                    break;
                }
                // The company groups and properties bases for create and select-all end with a
                // slash, unlike the named variants that follow them. A caller appending a segment
                // gets whatever separator results from joining the two strings.
                case ApiOperation.CreateCompanyPropertyGroup:
                case ApiOperation.SelectAllCompanyPropertyGroups: {
                    result = @"https://api.hubapi.com/companies/v2/groups/";
                    break;
                }
                // For company property groups, delete, select by name and update use groups/named,
                // while create and select-all use the groups base above.
                case ApiOperation.DeleteCompanyPropertyGroup:
                case ApiOperation.SelectCompanyPropertyGroupByName:
                case ApiOperation.UpdateCompanyPropertyGroup: {
                    result = @"https://api.hubapi.com/companies/v2/groups/named";
                    break;
                }
                case ApiOperation.CreateCompanyProperty:
                case ApiOperation.SelectAllCompanyProperties: {
                    result = @"https://api.hubapi.com/companies/v2/properties/";
                    break;
                }
                case ApiOperation.DeleteCompanyProperty:
                case ApiOperation.SelectCompanyPropertyByName:
                case ApiOperation.UpdateCompanyProperty: {
                    result = @"https://api.hubapi.com/companies/v2/properties/named";
                    break;
                }
                case ApiOperation.CreateSetting:
                case ApiOperation.DeleteSetting:
                case ApiOperation.SelectAllSettings:
                case ApiOperation.UpdateSetting: {
                    result = @"https://api.hubapi.com/settings/v1/settings";
                    break;
                }
                // The channel list uses a longer path ending in setting/publish/current, while
                // SelectSocialMediaChannelId uses the bare channels base. The two bases are not
                // interchangeable.
                case ApiOperation.SelectAllSocialMediaChannels: {
                    result = @"https://api.hubapi.com/broadcast/v1/channels/setting/publish/current";
                    break;
                }
                case ApiOperation.SelectSocialMediaChannelId: {
                    result = @"https://api.hubapi.com/broadcast/v1/channels";
                    break;
                }
                case ApiOperation.CreateSocialMediaMessage:
                case ApiOperation.DeleteSocialMediaMessage:
                case ApiOperation.SelectAllSocialMediaMessages:
                case ApiOperation.SelectSocialMediaMessageId: {
                    result = @"https://api.hubapi.com/broadcast/v1/broadcasts";
                    break;
                }
                // RefreshOAuthToken has its own base under the auth area and shares it with no
                // other member.
                case ApiOperation.RefreshOAuthToken: {
                    result = @"https://api.hubapi.com/auth/v1/refresh";
                    break;
                }
                // From here to the end, each content type pairs a select-by-id member with a
                // search member on one shared base. The other lookups tell the two apart: only the
                // search member gets /json/objects, an offset name, a count name and a page size
                // of 100, while the by-id member gets /json, empty names and -1.
                case ApiOperation.SelectBlogById:
                case ApiOperation.SearchBlogs: {
                    result = @"https://api.hubapi.com/content/api/v2/blogs";
                    break;
                }
                case ApiOperation.SelectBlogPostById:
                case ApiOperation.SearchBlogPosts: {
                    result = @"https://api.hubapi.com/content/api/v2/blog-posts";
                    break;
                }
                case ApiOperation.SelectCommentById:
                case ApiOperation.SearchComments: {
                    result = @"https://api.hubapi.com/comments/v3/comments";
                    break;
                }
                case ApiOperation.SelectBlogAuthorById:
                case ApiOperation.SearchBlogAuthors: {
                    result = @"https://api.hubapi.com/blogs/v3/blog-authors";
                    break;
                }
                case ApiOperation.SelectBlogTopicById:
                case ApiOperation.SearchBlogTopics: {
                    result = @"https://api.hubapi.com/blogs/v3/topics";
                    break;
                }
                case ApiOperation.SelectPageById:
                case ApiOperation.SearchPages: {
                    result = @"https://api.hubapi.com/content/api/v2/pages";
                    break;
                }
                case ApiOperation.SelectDomainById:
                case ApiOperation.SearchDomains: {
                    result = @"https://api.hubapi.com/content/api/v2/domains";
                    break;
                }
                case ApiOperation.SelectTemplateById:
                case ApiOperation.SearchTemplates: {
                    result = @"https://api.hubapi.com/content/api/v2/templates";
                    break;
                }
                case ApiOperation.SelectUrlMappingById:
                case ApiOperation.SearchUrlMappings: {
                    result = @"https://api.hubapi.com/url-mappings/v3/url-mappings";
                    break;
                }
                case ApiOperation.SelectFileById:
                case ApiOperation.SearchFiles: {
                    result = @"https://api.hubapi.com/filemanager/api/v2/files";
                    break;
                }
                case ApiOperation.SelectFolderById:
                case ApiOperation.SearchFolders: {
                    result = @"https://api.hubapi.com/filemanager/api/v2/folders";
                    break;
                }
            }
            // Returns the chosen base, or an empty string for None and unlisted members.
            value = result;
            return value;
        }
        /// <summary>
        /// Returns a slash-separated path that always starts with /json, with a further segment for
        /// some members, such as /json/contacts or /json/objects. Members with no case, including
        /// None, and the ones listed explicitly below, get plain /json.
        /// </summary>
        public static string GetResourcePath(ApiOperation operation) {
            // Unlike the other lookups, the fallback here is a usable path, /json, and not an
            // empty string. A member with no case therefore still gets a non-empty result.
            string result = "/json";
            string value;
            ApiOperation current = operation;
            switch (current) {
                // These six contact-returning members share /json/contacts. Set membership here
                // does not follow the offset and page-size tables: GetResourcePath,
                // GetOffsetParameter, GetCountParameter and GetPageSize each keep their own list
                // of members, so adding paging for a member means adding it to each lookup that
                // applies.
                case ApiOperation.RecentContacts:
                case ApiOperation.SelectAllContacts:
                case ApiOperation.SelectContactsInList:
                case ApiOperation.SelectContactsInCompany:
                case ApiOperation.SelectRecentContactsInList:
                case ApiOperation.SearchContacts: {
                    result = @"/json/contacts";
                    break;
                }
                case ApiOperation.SelectAllCompanies: {
                    result = @"/json/companies";
                    break;
                }
                // SelectAllDeals gets /json/results, a segment that does not repeat the entity
                // name, unlike /json/companies above.
                case ApiOperation.SelectAllDeals: {
                    result = @"/json/results";
                    break;
                }
                // The asterisk is part of the returned string; this method does nothing to expand
                // it. Only these two batch members get it.
                case ApiOperation.SelectContactEmails:
                case ApiOperation.SelectContactIds: {
                    result = @"/json/*";
                    break;
                }
                case ApiOperation.SelectAllContactLists:
                case ApiOperation.SelectContactListIds:
                case ApiOperation.SelectDynamicContactLists:
                case ApiOperation.SelectStaticContactLists: {
                    result = @"/json/lists";
                    break;
                }
                case ApiOperation.SelectAllWorkflows: {
                    result = @"/json/workflows";
                    break;
                }
                // Returning /json for these members gives the same result as the fallback, so a
                // change to the fallback would not affect them.
                case ApiOperation.SelectAllCompanyProperties:
                case ApiOperation.SelectAllCompanyPropertyGroups:
                case ApiOperation.SelectAllContactProperties:
                case ApiOperation.SelectAllContactPropertyGroups:
                case ApiOperation.SelectAllDealProperties:
                case ApiOperation.SelectAllDealPropertyGroups:
                case ApiOperation.SelectAllForms:
                case ApiOperation.SelectAllSettings:
                case ApiOperation.SelectAllSocialMediaChannels:
                case ApiOperation.SelectAllSocialMediaMessages: {
                    result = @"/json";
                    break;
                }
                // Both property-group-by-name selects get /json/properties. The matching GroupId
                // members are not listed, so they get plain /json.
                case ApiOperation.SelectContactPropertyGroupName:
                case ApiOperation.SelectDealPropertyGroupName: {
                    result = @"/json/properties";
                    break;
                }
                case ApiOperation.SelectEmailSubscriptionType: {
                    result = @"/json/subscriptionDefinitions";
                    break;
                }
                case ApiOperation.SelectEmailSubscriptions: {
                    result = @"/json/subscriptionStatuses";
                    break;
                }
                case ApiOperation.SelectAllEmailCampaigns: {
                    result = @"/json/campaigns";
                    break;
                }
                case ApiOperation.SelectEmailCampaignEvents: {
                    result = @"/json/events";
                    break;
                }
                // Every search member in this switch gets /json/objects, and the select-by-id
                // members paired with them get the fallback /json.
                case ApiOperation.SearchBlogs:
                case ApiOperation.SearchBlogAuthors:
                case ApiOperation.SearchBlogPosts:
                case ApiOperation.SearchBlogTopics:
                case ApiOperation.SearchComments:
                case ApiOperation.SearchDomains:
                case ApiOperation.SearchFiles:
                case ApiOperation.SearchFolders:
                case ApiOperation.SearchPages:
                case ApiOperation.SearchTemplates:
                case ApiOperation.SearchUrlMappings: {
                    result = @"/json/objects";
                    break;
                }
            }
            // Returns the path; it is never empty, because both the fallback and every case start
            // with /json.
            value = result;
            return value;
        }
        /// <summary>
        /// Returns the offset parameter name for a member, or an empty string when this method
        /// gives it none. Contact reads use vidOffset, while the companies, deals, campaigns, list
        /// and content-search reads use offset.
        /// </summary>
        public static string GetOffsetParameter(ApiOperation operation) {
            // Empty is the fallback for every member without a case, including None, so a caller
            // can test for empty to skip sending an offset.
            string result = "";
            string value;
            ApiOperation current = operation;
            switch (current) {
                // These five contact-returning members use vidOffset, a different name from the
                // plain offset used by the group below. A member moved between the two groups
                // changes which name is sent.
                case ApiOperation.RecentContacts:
                case ApiOperation.SelectAllContacts:
                case ApiOperation.SelectContactsInList:
                case ApiOperation.SelectRecentContactsInList:
                case ApiOperation.SearchContacts: {
                    result = @"vidOffset";
                    break;
                }
                // These members all share the name offset. The list of members here is kept
                // separately from GetPageSize and GetCountParameter, so being listed here does not
                // by itself give a member a page size or a count name.
                case ApiOperation.SelectAllCompanies:
                case ApiOperation.SelectAllContactLists:
                case ApiOperation.SelectAllDeals:
                case ApiOperation.SelectAllEmailCampaigns:
                case ApiOperation.SelectDynamicContactLists:
                case ApiOperation.SelectStaticContactLists:
                case ApiOperation.SearchBlogs:
                case ApiOperation.SearchBlogAuthors:
                case ApiOperation.SearchBlogPosts:
                case ApiOperation.SearchBlogTopics:
                case ApiOperation.SearchComments:
                case ApiOperation.SearchDomains:
                case ApiOperation.SearchFiles:
                case ApiOperation.SearchFolders:
                case ApiOperation.SearchPages:
                case ApiOperation.SearchTemplates:
                case ApiOperation.SearchUrlMappings: {
                    result = @"offset";
                    break;
                }
            }
            // Returns vidOffset, offset or an empty string; no other values are possible.
            value = result;
            return value;
        }
        /// <summary>
        /// Returns 100 for the listed members and -1 for all others, including None. For example,
        /// SearchFiles gives 100 and SelectFileById gives -1.
        /// </summary>
        public static int GetPageSize(ApiOperation operation) {
            // -1 marks that there is no page size. It cannot be confused with a real size, because
            // 100 is the only other value this method returns, so a caller must check for -1
            // before using the result as a count.
            int result = -1;
            int value;
            ApiOperation current = operation;
            switch (current) {
                // Every listed member gets the same size, 100. A different size for one member
                // would need its own case block with its own value.
                case ApiOperation.RecentContacts:
                case ApiOperation.SelectAllContactLists:
                case ApiOperation.SelectAllContacts:
                case ApiOperation.SelectContactsInList:
                case ApiOperation.SelectDynamicContactLists:
                case ApiOperation.SelectRecentContactsInList:
                case ApiOperation.SelectStaticContactLists:
                case ApiOperation.SearchBlogs:
                case ApiOperation.SearchBlogAuthors:
                case ApiOperation.SearchBlogPosts:
                case ApiOperation.SearchBlogTopics:
                case ApiOperation.SearchComments:
                case ApiOperation.SearchContacts:
                case ApiOperation.SearchDomains:
                case ApiOperation.SearchFiles:
                case ApiOperation.SearchFolders:
                case ApiOperation.SearchPages:
                case ApiOperation.SearchTemplates:
                case ApiOperation.SearchUrlMappings: {
                    result = 100;
                    break;
                }
            }
            // Returns 100 or -1.
            value = result;
            return value;
        }
        /// <summary>
        /// Returns the name of the count parameter for a member: count for the contact,
        /// contact-list and social-message reads, limit for the content searches, and an empty
        /// string otherwise. For example, SearchContacts gives count, and SearchBlogs gives limit,
        /// with 100 from GetPageSize for both.
        /// </summary>
        public static string GetCountParameter(ApiOperation operation) {
            // Empty is the fallback for every member without a case, including None.
            string result = "";
            string value;
            ApiOperation current = operation;
            switch (current) {
                // These members use the name count. SelectAllSocialMediaMessages is listed here
                // but is not in GetPageSize's list, so it gets count as a name and -1 as a size;
                // the two lookups are independent.
                case ApiOperation.RecentContacts:
                case ApiOperation.SelectAllContactLists:
                case ApiOperation.SelectAllContacts:
                case ApiOperation.SelectAllSocialMediaMessages:
                case ApiOperation.SelectContactsInList:
                case ApiOperation.SelectDynamicContactLists:
                case ApiOperation.SelectRecentContactsInList:
                case ApiOperation.SelectStaticContactLists:
                case ApiOperation.SearchContacts: {
                    result = @"count";
                    break;
                }
                // The content searches use limit. They have the same membership as the search
                // members that get offset and 100 in the two lookups above.
                case ApiOperation.SearchBlogs:
                case ApiOperation.SearchBlogAuthors:
                case ApiOperation.SearchBlogPosts:
                case ApiOperation.SearchBlogTopics:
                case ApiOperation.SearchComments:
                case ApiOperation.SearchDomains:
                case ApiOperation.SearchFiles:
                case ApiOperation.SearchFolders:
                case ApiOperation.SearchPages:
                case ApiOperation.SearchTemplates:
                case ApiOperation.SearchUrlMappings: {
                    result = @"limit";
                    break;
                }
            }
            // Returns count, limit or an empty string; no other values are possible.
            value = result;
            return value;
        }
        /// <summary>
        /// Public constructor that calls the base constructor with no arguments and sets nothing.
        /// None of the lookups above need an instance, since they are all static.
        /// </summary>
        public RequestRouter() : base() {
        }
    }
}
