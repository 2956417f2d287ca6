/*
 * Builds a fixed list that describes REST resources as tables and views. The one method appends
 * one string array per entry to a list supplied by the caller. Each array starts with the kind,
 * "TABLE" or "VIEW", and is followed by alternating key and value strings. The keys include
 * "title", "description", "other:href" and "other:keycolumnname". Child entries also carry
 * "other:parenthref", which equals the href of the parent entry. Braces in a child href, such as
 * {PartyNumber}, name a column of that parent, and for accounts that column is also the parent's
 * key column.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace ConnectionProperties {
	internal partial class ApiTableCatalog {
		/// <summary>
		/// Adds entries in the order written and never clears or checks the list, so a second call
		/// adds every entry again, and a null list fails on the first Add. Every array has odd
		/// length, 1 + 2n. AccountAddresses, for example, has seven pairs, so 1 + 14 = 15 elements.
		/// Every value is a string, including "true", "false" and "20". The "other:decodecolumns"
		/// value may hold several column names separated by commas, as in
		/// "activitydescription,activitymtgminutes". Entries with
		/// "other:requiresselectforupdateanddelete" set to "true" also give an
		/// "other:selectpathforuniqueid" template.
		/// </summary>
		private static void FillTableDescriptors(List<string[]> tables)
		{
			//AccountAddresses
			tables.Add(new string[] { "TABLE", "title", "AccountAddresses", "description", "The address resource is used to view, create, and update addresses of an account. An address represents the location information of an account.", "other:apiName", "Address", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/Address", "other:keycolumnname", "AddressNumber", "other:isInternal", "true" });

			//AccountAddressPurposes
			tables.Add(new string[] { "TABLE", "title", "AccountAddressPurposes", "description", "The address purpose resource is used to view, create, or modify the address purpose. The address purpose describes the use of an address, such as shipping address or billing address.", "other:apiName", "Address.AddressPurpose", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/Address/{AddressNumber}/child/AddressPurpose", "other:keycolumnname", "AddressPurposeId", "other:isInternal", "true" });

			//AccountAttachments
			tables.Add(new string[] { "VIEW", "title", "AccountAttachments", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "An attachment includes additional information about an account.", "other:apiname", "Attachment", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/Attachment", "other:keycolumnname", "AttachedDocumentId", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//AccountContactPoints
			tables.Add(new string[] { "TABLE", "title", "AccountContactPoints", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The contact point resource is used to view, create, update, and delete contact points for an account. Contact points can be geographical addresses, phone numbers, e-mail IDs, URLs, messenger IDs, and so on.", "other:apiname", "ContactPoint", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/ContactPoint", "other:keycolumnname", "ContactPointId ", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//AccountHierarchy
			tables.Add(new string[] { "VIEW", "title", "AccountHierarchy", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The account hierarchy summaries resource is used to view the account hierarchy information.", "other:apiname", "AccountHierarchySummary", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/AccountHierarchySummary", "other:keycolumnname", "PartyId ", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:requiresselectforupdateanddelete", "false","other:version", "20", "other:isinternal", "true"});

			//AccountNotes
			tables.Add(new string[] { "TABLE", "title", "AccountNotes", "description", "The note resource is used to capture comments, information, or instructions for an account.", "other:apiName", "Note", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/Note", "other:keycolumnname", "NoteId", "other:decodecolumns", "notetxt", "other:isInternal", "true" });

			//AccountOrganizationContacts
			tables.Add(new string[] { "TABLE", "title", "AccountOrganizationContacts", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The account contacts resource is used to view, create, update, and delete an account contact. It refers to a person who functions as a contact for an account.", "other:apiname", "AccountContact", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/AccountContact", "other:keycolumnname", "AccountContactId", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//AccountPrimaryAddresses
			tables.Add(new string[] { "TABLE", "title", "AccountPrimaryAddresses", "description", "The primary address resource is used to view, create, and update primary address of an account. A primary address is the default communication address of an account.", "other:apiName", "PrimaryAddress", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/PrimaryAddress", "other:keycolumnname", "AddressNumber", "other:isInternal", "true" });

			//AccountRelationships
			tables.Add(new string[] { "TABLE", "title", "AccountRelationships", "description", "The relationship resource is used to view, create, and update account relationships.", "other:apiname", "Relationship", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/Relationship", "other:keycolumnname", "RelationshipRecId", "other:isInternal", "true" });

			//AccountResources
			tables.Add(new string[] { "TABLE", "title", "AccountResources", "description", "The sales team member resource represents a resource party and is assigned to a sales account team. A sales account team member has a defined access role for the sales account.", "other:apiname", "SalesTeamMember", "other:parenthref", "/crmRestApi/resources/latest/accounts", "other:href", "/crmRestApi/resources/latest/accounts/{PartyNumber}/child/SalesTeamMember", "other:keycolumnname", "TeamMemberId", "other:isInternal", "true" });

			//Accounts
			tables.Add(new string[] { "TABLE", "title", "Accounts", "description", "The sales team member resource represents a resource party and is assigned to a sales account team. A sales account team member has a defined access role for the sales account.", "other:href", "/crmRestApi/resources/latest/accounts", "other:keycolumnname", "PartyNumber", "other:resourceApiName", "accounts", "other:isInternal", "true" });

			//Activities
			tables.Add(new string[] { "TABLE", "title", "Activities", "description", "Table to capture task and appointment information.", "other:href", "/crmRestApi/resources/latest/activities", "other:keycolumnname", "ActivityNumber", "other:resourceApiName", "activities", "other:isInternal", "true", "other:decodecolumns","activitydescription,activitymtgminutes" });

			//ActivityAssignees
			tables.Add(new string[] { "TABLE", "title", "ActivityAssignees", "description", "Table used to capture the assignees/resources associated to the activity.", "other:apiname", "ActivityAssignee", "other:parenthref", "/crmRestApi/resources/latest/activities", "other:href", "/crmRestApi/resources/latest/activities/{ActivityNumber}/child/ActivityAssignee", "other:tablename", "ActivityAssignees", "other:keycolumnname", "ActivityAssigneeId", "other:selectpathforuniqueid", "/crmRestApi/resources/latest/activities/{ActivityNumber}/child/ActivityAssignee?q=ActivityId={ActivityId};AssigneeId={AssigneeId}", "other:isInternal", "true", "other:requiresselectforupdateanddelete", "true" });

			//ActivityAttachments
			tables.Add(new string[] { "VIEW", "title", "ActivityAttachments", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "An attachment includes additional information about an activity", "other:apiname", "Attachments", "other:href", "/crmRestApi/resources/latest/activities/{ActivityNumber}/child/Attachments", "other:keycolumnname", "AttachedDocumentId", "other:parenthref", "/crmRestApi/resources/latest/activities", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//ActivityContacts
			tables.Add(new string[] { "TABLE", "title", "ActivityContacts", "description", "Table used to capture the contacts associated to the activity.", "other:apiname", "ActivityContact", "other:parenthref", "/crmRestApi/resources/latest/activities", "other:href", "/crmRestApi/resources/latest/activities/{ActivityNumber}/child/ActivityContact", "other:tablename", "ActivityContacts", "other:keycolumnname", "ActivityContactID", "other:requiresselectforupdateanddelete", "true", "other:selectpathforuniqueid", "/crmRestApi/resources/latest/activities/{ActivityNumber}/child/ActivityContact?ActivityId={ActivityId};ContactId={ContactId}", "other:isInternal", "true" });

			//ActivityFunctionLookups
			tables.Add(new string[] { "VIEW", "title", "ActivityFunctionLookups", "description", "", "other:href", "/crmRestApi/resources/latest/activityFunctionLookups", "other:keycolumnname", "LookupCode", "other:isInternal", "true" });

			//ActivityNotes
			tables.Add(new string[] { "TABLE", "title", "ActivityNotes", "description", "Note data objects that capture comments, information or instructions for an Oracle Fusion Applications business object.", "other:apiname", "Note", "other:parenthref", "/crmRestApi/resources/latest/activities", "other:href", "/crmRestApi/resources/latest/activities/{ActivityNumber}/child/Note", "other:keycolumnname", "NoteId", "other:decodecolumns", "notetxt", "other:isInternal", "true" });

			//ActivityObjectives
			tables.Add(new string[] { "TABLE", "title", "ActivityObjectives", "description", "Table used to capture the objectives associated to the activity.", "other:apiname", "ActivityObjectives", "other:parenthref", "/crmRestApi/resources/latest/activities", "other:href", "/crmRestApi/resources/latest/activities/{ActivityNumber}/child/ActivityObjectives", "other:tablename", "ActivityObjectives", "other:keycolumnname", "ObjectiveId", "other:isInternal", "true" });

			//Assets
			tables.Add(new string[] { "TABLE", "title", "Assets", "description", "", "other:href", "/crmRestApi/resources/latest/assets", "other:keycolumnname", "AssetId", "other:isInternal", "true" });

			//CatalogProductGroups
			tables.Add(new string[] { "VIEW", "title", "CatalogProductGroups", "description", "", "other:href", "/crmRestApi/resources/latest/catalogProductGroups", "other:keycolumnname", "ProductGroupDenormId", "other:isInternal", "true" });

			//CompetitorAccounts
			tables.Add(new string[] { "TABLE", "title", "CompetitorAccounts", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The competitor accounts resource is used to view, create, and update a competitor account and manage competitor details.", "other:href", "/crmRestApi/resources/latest/competitorAccounts", "other:keycolumnname", "PartyId", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//ContactAddresses
			tables.Add(new string[] { "TABLE", "title", "ContactAddresses", "description", "Table that includes attributes used to store values while creating or updating an address. An address represents the location information of an account, contact or household.", "other:apiname", "Address", "other:parenthref", "/crmRestApi/resources/latest/contacts/", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/Address", "other:keycolumnname", "AddressNumber", "other:isInternal", "true" });

			//ContactAddressPurposes
			tables.Add(new string[] { "TABLE", "title", "ContactAddressPurposes", "description", "The address purpose resource is used to view, create, or modify the address purpose. The address purpose describes the use of an address, such as shipping address or billing address.", "other:apiname", "Address.AddressPurpose", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/Address/{AddressNumber}/child/AddressPurpose", "other:keycolumnname", "AddressPurposeId", "other:isInternal", "true" });

			//ContactAttachments
			tables.Add(new string[] { "VIEW", "title", "ContactAttachments", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "An attachment includes additional information about a contact.", "other:apiname", "Attachment", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/Attachment", "other:keycolumnname", "AttachedDocumentId", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:requiresselectforupdateanddelete", "false" , "other:isinternal", "true"});

			//ContactContactPoints
			tables.Add(new string[] { "TABLE", "title", "ContactContactPoints", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The contact point resource is used to view, create, update, and delete contact points for an account. Contact points can be geographical addresses, phone numbers, e-mail IDs, URLs, messenger IDs, and so on.", "other:apiname", "ContactPoint", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/ContactPoint", "other:keycolumnname", "ContactPointId ", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//ContactNotes
			tables.Add(new string[] { "TABLE", "title", "ContactNotes", "description", "The note resource is used to capture comments, information, or instructions for a contact.", "other:apiname", "Note", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/Note", "other:keycolumnname", "NoteId", "other:decodecolumns", "notetxt", "other:isInternal", "true" });

			//ContactPrimaryAddresses
			tables.Add(new string[] { "TABLE", "title", "ContactPrimaryAddresses", "description", "The primary address resource is used to view, create, or modify a primary address of a contact. A primary address is the default communication address of an entity.", "other:apiname", "PrimaryAddress", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/PrimaryAddress", "other:keycolumnname", "AddressNumber", "other:isInternal", "true" });

			//ContactRelationships
			tables.Add(new string[] { "TABLE", "title", "ContactRelationships", "description", "The relationship resource includes attributes that are used to store values while viewing, creating, or updating a relationship.", "other:apiname", "Relationship", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/Relationship", "other:keycolumnname", "RelationshipRecId", "other:isInternal", "true" });

			//ContactSalesAccountResources
			tables.Add(new string[] { "TABLE", "title", "ContactSalesAccountResources", "description", "The sales team member resource represents a resource party and is assigned to a sales account team. A sales account team member has a defined access role for the sales account.", "other:apiname", "SalesTeamMember", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/SalesTeamMember", "other:keycolumnname", "TeamMemberId", "other:isInternal", "true" });

			//ContactsPictureAttachments
			tables.Add(new string[] { "VIEW", "title", "ContactsPictureAttachments", "description", "The contact picture attachment resource is used to view, create, and update the resource's picture.Get a resource's picture", "other:apiname", "PictureAttachment", "other:parenthref", "/crmRestApi/resources/latest/contacts", "other:href", "/crmRestApi/resources/latest/contacts/{PartyNumber}/child/PictureAttachment", "other:keycolumnname", "AddressPurposeId", "other:isInternal", "true" });

			//Contacts
			tables.Add(new string[] { "TABLE", "title", "Contacts", "description", "Table resource items include attributes used to store values while creating or updating a contact.", "other:href", "/crmRestApi/resources/latest/contacts", "other:keycolumnname", "PartyNumber", "other:resourceApiName", "contacts", "other:isInternal", "true" });

			//EmployeeResourceAttachments
			tables.Add(new string[] { "VIEW", "title", "EmployeeResourceAttachments", "description", "The contact picture attachment resource is used to view, create, and update the resource's picture.Get a resource's picture", "other:apiname", "PictureAttachment", "other:parenthref", "/crmRestApi/resources/latest/resources", "other:href", "/crmRestApi/resources/latest/resources/{PartyNumber}/child/PictureAttachment", "other:keycolumnname", "AddressPurposeId", "other:isInternal", "true" });

			//EmployeeResources
			tables.Add(new string[] { "VIEW", "title", "EmployeeResources", "description", "The resources resource is used to view, create, and update a resource. A resource is a person within the deploying company who can be assigned work to accomplish business objectives, such as sales persons or partner members. The EmployeeResources is deprecated, please use Resources view to access resource data.", "other:href", "/crmRestApi/resources/latest/resources", "other:keycolumnname", "PartyNumber", "other:apiname", "", "other:parenthref", "", "other:isInternal", "true" });

			//Leads
			tables.Add(new string[] { "TABLE", "title", "Leads", "description", "", "other:href", "/crmRestApi/resources/latest/leads", "other:keycolumnname", "LeadId", "other:requiresselectforupdateanddelete", "true", "other:selectpathforuniqueid", "/crmRestApi/resources/latest/leads/{LeadId}", "other:isInternal", "true" });

			//LightboxDocuments
			tables.Add(new string[] { "TABLE", "title", "LightboxDocuments", "description", "", "other:href", "/crmRestApi/resources/latest/lightboxDocuments", "other:keycolumnname", "LightboxDocumentId", "other:isInternal", "true" });

			//Opportunities
			tables.Add(new string[] { "TABLE", "title", "Opportunities", "description", "The opportunity competitor resource is used to view, create, and update the competitors for an opportunity. The opportunity competitors is used to store information about the competitors associated with the opportunity.", "other:href", "/crmRestApi/resources/latest/opportunities", "other:keycolumnname", "OptyNumber", "other:resourceApiName", "opportunities", "other:isInternal", "true" });

			//OpportunityAssessments
			tables.Add(new string[] { "TABLE", "title", "OpportunityAssessments", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The assessments resource is used to view, create, update, and delete the assessment of an opportunity.", "other:apiname", "Assessments", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/Assessments", "other:keycolumnname", "AssessmentId", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//OpportunityAttachments
			tables.Add(new string[] { "VIEW", "title", "OpportunityAttachments", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "An attachment includes additional information about an opportunity.", "other:apiname", "Attachment", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/Attachment", "other:keycolumnname", "AttachedDocumentId", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//OpportunityCampaigns
			tables.Add(new string[] { "TABLE", "title", "OpportunityCampaigns", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The opportunity campaigns resource is used to view, create, update, and delete campaigns associated with an opportunity.", "other:apiname", "OpportunityCampaigns", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityCampaigns", "other:keycolumnname", "OptyCampaignId", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//OpportunityCompetitors
			tables.Add(new string[] { "TABLE", "title", "OpportunityCompetitors", "description", "The opportunity competitor resource is used to view, create, and update the competitors for an opportunity. The opportunity competitors is used to store information about the competitors associated with the opportunity.", "other:apiname", "OpportunityCompetitor2", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityCompetitor2", "other:keycolumnname", "OptyCompetitorId", "other:isInternal", "true" });

			//OpportunityContacts
			tables.Add(new string[] { "TABLE", "title", "OpportunityContacts", "description", "The opportunity contact resource is used to view, create, and update the contacts of an opportunity.The contact associated with the opportunity. You can specify a contact's role, affinity, and influence level on an opportunity. A single contact can be marked as primary.", "other:apiname", "OpportunityContact", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityContact", "other:keycolumnname", "OptyConId", "other:isInternal", "true" });

			//OpportunityDeals
			tables.Add(new string[] { "VIEW", "title", "OpportunityDeals", "description", "A deal associated with the opportunity.", "other:apiname", "OpportunityDeal", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityDeal", "other:keycolumnname", "OptyDeaId", "other:isInternal", "true" });

			//OpportunityLeads
			tables.Add(new string[] { "TABLE", "title", "OpportunityLeads", "description", "The opportunity lead resource is used to view, create, and update the lead that resulted in an opportunity.", "other:apiname", "OpportunityLead", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityLead", "other:keycolumnname", "OptyLeadId", "other:isInternal", "true" });

			//OpportunityNotes
			tables.Add(new string[] { "TABLE", "title", "OpportunityNotes", "description", "The note resource is used to capture comments, information, or instructions for an opportunity.", "other:apiname", "Note", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/Note", "other:keycolumnname", "NoteId", "other:decodecolumns", "notetxt", "other:isInternal", "true" });

			//OpportunityPartners
			tables.Add(new string[] { "TABLE", "title", "OpportunityPartners", "description", "The opportunity partner resource is used to view, create, and update the partners associated with this opportunity.The opportunity partner is used to store information about partners who are contributing to the selling effort of the current opportunity.", "other:apiname", "RevenuePartnerPrimary", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/RevenuePartnerPrimary", "other:keycolumnname", "RevnPartOrgPartyId", "other:isInternal", "true" });

			//OpportunityRevenueItemsChildSplitRevenue
			tables.Add(new string[] { "TABLE", "title", "OpportunityRevenueItemsChildSplitRevenue", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The child split revenue resource is used to view, create, update, and delete a split revenue. The revenue or nonrevenue credit is allocated to the resource which has contributed to the selling effort for an opportunity revenue line.", "other:apiname", "ChildRevenue.ChildSplitRevenue", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{ChildRevenueRevnId}/child/ChildSplitRevenue", "other:keycolumnname", "RevnId", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:requiresselectforupdateanddelete", "true", "other:selectpathforuniqueid", "/crmRestApi/resources/latest/{OptyNumber}/child/ChildRevenue/{ChildRevenueRevnId}/child/ChildSplitRevenue/{RevnId}", "other:isinternal", "true"});

			//OpportunityRevenueItemsRecurringRevenues
			tables.Add(new string[] { "TABLE", "title", "OpportunityRevenueItemsRecurringRevenues", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The recurring revenues resource is used to view, create, update, and delete a recurring revenue. The revenues that span over a period of time sourced from the same product on an opportunity.", "other:apiname", "ChildRevenue.RecurringRevenue", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{ChildRevenueRevnId}/child/RecurringRevenue", "other:keycolumnname", "RevnId", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:requiresselectforupdateanddelete", "true", "other:selectpathforuniqueid", "/crmRestApi/resources/latest/{OptyNumber}/child/ChildRevenue/{ChildRevenueRevnId}/child/RecurringRevenue/{RevnId}", "other:isinternal", "true"});

			//OpportunityRevenueItems
			tables.Add(new string[] { "TABLE", "title", "OpportunityRevenueItems", "description", "The revenue items resource is used to view, create, and update revenue items of an opportunity. The revenue items associated with opportunities are products, services, or other items a customer might be interested in purchasing. You add revenue items by selecting a product group or product to associate with an opportunity.", "other:apiname", "ChildRevenue", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue", "other:keycolumnname", "RevnId", "other:requiresselectforupdateanddelete", "true", "other:selectpathforuniqueid", "/crmRestApi/resources/latest/{OptyNumber}/child/ChildRevenue/{RevnId}", "other:isInternal", "true" });

			//OpportunityRevenueProductGroups
			tables.Add(new string[] { "VIEW", "title", "OpportunityRevenueProductGroups", "description", "The product group resource is used to view, create, and update the product groups associated with an opportunity. The product group let you categorize products and services that you sell.", "other:apiname", "ChildRevenue.productGroups", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/productGroups", "other:keycolumnname", "ProdGroupId", "other:isInternal", "true" });

			//OpportunityRevenueProducts
			tables.Add(new string[] { "VIEW", "title", "OpportunityRevenueProducts", "description", "The following table describes the default response for this task.", "other:apiname", "ChildRevenue.products", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/products", "other:keycolumnname", "ProductNum", "other:isInternal", "true" });

			//OpportunityRevenueTerritories
			tables.Add(new string[] { "TABLE", "title", "OpportunityRevenueTerritories", "description", "The opportunity revenue territories resource is used to view, create, and update the revenue territories of an opportunity. The territories assigned to an opportunity revenue line. The territories provide the rules for automatically assigning salespeople and other resources to customers, partners, leads, and opportunity line items.", "other:apiname", "ChildRevenue.RevenueTerritory", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/RevenueTerritory", "other:keycolumnname", "RevnTerrId", "other:requiresselectforupdateanddelete", "true", "other:selectpathforuniqueid", "/crmRestApi/resources/latest/{OptyNumber}/child/ChildRevenue/{RevnId}/child/RevenueTerritory/{RevnTerrId}", "other:isInternal", "true" });

			//OpportunitySources
			tables.Add(new string[] { "TABLE", "title", "OpportunitySources", "description", "The opportunity source resource is used to view, create, and update the source of an opportunity.The opportunity source is used to capture the marketing or sales campaign that resulted in this opportunity.", "other:apiname", "OpportunitySource1", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/OpportunitySource1", "other:keycolumnname", "OptySrcId", "other:isInternal", "true" });

			//OpportunityTeamMembers
			tables.Add(new string[] { "TABLE", "title", "OpportunityTeamMembers", "description", "The opportunity team members resource is used to view, create, and update the team members associated with an opportunity. The opportunity team member of the deploying organization associated with the opportunity.", "other:apiname", "OpportunityResource", "other:parenthref", "/crmRestApi/resources/latest/opportunities", "other:href", "/crmRestApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityResource", "other:keycolumnname", "OptyResourceId", "other:requiresselectforupdateanddelete", "true", "other:selectpathforuniqueid", "/crmRestApi/resources/11.13.18.05/opportunities/{OptyNumber}/child/OpportunityResource/{OptyResourceId}", "other:isInternal", "true" });

			//PartnerContacts
			tables.Add(new string[] { "TABLE", "title", "PartnerContacts", "description", "", "other:href", "/crmRestApi/resources/latest/partnerContacts", "other:keycolumnname", "PartyId", "other:isInternal", "true" });

			//PartnerProgramBenefits
			tables.Add(new string[] { "TABLE", "title", "PartnerProgramBenefits", "description", "", "other:href", "/crmRestApi/resources/latest/partnerProgramBenefits", "other:keycolumnname", "ProgramBenefitId", "other:isInternal", "true" });

			//PartnerPrograms
			tables.Add(new string[] { "TABLE", "title", "PartnerPrograms", "description", "", "other:href", "/crmRestApi/resources/latest/partnerPrograms", "other:keycolumnname", "PartnerProgramId", "other:isInternal", "true" });

			//Partners
			tables.Add(new string[] { "TABLE", "title", "Partners", "description", "", "other:href", "/crmRestApi/resources/latest/partners", "other:keycolumnname", "OrganizationProfileId", "other:isInternal", "true" });

			//ProgramEnrollments
			tables.Add(new string[] { "TABLE", "title", "ProgramEnrollments", "description", "", "other:href", "/crmRestApi/resources/latest/programEnrollments", "other:keycolumnname", "ProgramEnrollmentId", "other:isInternal", "true" });

			//Proposals
			tables.Add(new string[] { "TABLE", "title", "Proposals", "description", "", "other:href", "/crmRestApi/resources/latest/proposals", "other:keycolumnname", "TerrProposalId", "other:isInternal", "true" });

			//Resources
			tables.Add(new string[] { "VIEW", "title", "Resources", "description", "The resources resource is used to view, create, and update a resource. A resource is a person within the deploying company who can be assigned work to accomplish business objectives, such as sales persons or partner members.", "other:href", "/crmRestApi/resources/latest/resources", "other:keycolumnname", "PartyNumber", "other:apiname", "", "other:parenthref", "", "other:isInternal", "true" });

			//ResourceUsersResourceRoleAssignments
			tables.Add(new string[] { "VIEW", "title", "ResourceUsersResourceRoleAssignments", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The resource role assignments resource is used to view the role assigned to a resource, such as implementer, reseller, and so on.", "other:apiname", "ResourceRoleAssign", "other:href", "/crmRestApi/resources/latest/resourceUsers/{ResourceProfileId}/child/ResourceRoleAssign", "other:keycolumnname", "RoleRelateId", "other:parenthref", "/crmRestApi/resources/latest/resourceUsers", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//ResourceUsers
			tables.Add(new string[] { "TABLE", "title", "ResourceUsers", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The resource users REST resource is used to view, create, update, and delete a resource user. Note that this REST resource should be used only to work with Oracle CX Sales and B2B Service, and not for any other product family.", "other:href", "/crmRestApi/resources/latest/resourceUsers", "other:keycolumnname", "ResourceProfileId", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesLeadAttachments
			tables.Add(new string[] { "VIEW", "title", "SalesLeadAttachments", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The attachment resource is used to view, create, and update attachments of a sales lead.", "other:apiname", "AllLeadAttachments", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/AllLeadAttachments", "other:keycolumnname", "AttachedDocumentId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:decodecolumns", "notetxt", "other:isinternal", "true"});

			//SalesLeadContacts
			tables.Add(new string[] { "TABLE", "title", "SalesLeadContacts", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The sales lead contacts resource is used to capture a contact associated with the sales lead.", "other:apiname", "MklLeadTcMembers1", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/MklLeadTcMembers1", "other:keycolumnname", "LeadMemberId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//SalesLeadResources
			tables.Add(new string[] { "TABLE", "title", "SalesLeadResources", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The sales lead resources data object (resource) is used to capture a resource associated with the sales lead team.", "other:apiname", "MklLeadResources", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/MklLeadResources", "other:keycolumnname", "LeadResourceId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//SalesLeadsLeadCampaigns
			tables.Add(new string[] { "TABLE", "title", "SalesLeadsLeadCampaigns", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The lead campaign resource is used to view, create, update, and delete the association of a campaign with a lead.", "other:apiname", "LeadCampaigns", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/LeadCampaigns", "other:keycolumnname", "LeadCampaignId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesLeadsLeadCompetitors
			tables.Add(new string[] { "TABLE", "title", "SalesLeadsLeadCompetitors", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The lead competitors resource is used to view, create, update, and delete the association of a campaign with a lead.", "other:apiname", "LeadCompetitors", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/LeadCompetitors", "other:keycolumnname", "LeadCompetitorId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesLeadsLeadOpportunity
			tables.Add(new string[] { "VIEW", "title", "SalesLeadsLeadOpportunity", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The opportunity resource is used to view, create, or modify an opportunity generated from a lead. An opportunity list associated with the lead represents leads that have already been converted to the list of opportunities.", "other:apiname", "LeadOpportunity", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/LeadOpportunity", "other:keycolumnname", "LeadNumber", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesLeadsLeadQualifications
			tables.Add(new string[] { "TABLE", "title", "SalesLeadsLeadQualifications", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The assessments resource is used to view, create and update qualifications of a lead.", "other:apiname", "Assessments", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/Assessments", "other:keycolumnname", "AssessmentId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesLeadsLeadTeam
			tables.Add(new string[] { "VIEW", "title", "SalesLeadsLeadTeam", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The lead teams resource is used to view the team members and territory team members associated with a lead.", "other:apiname", "MklLeadTeam", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/MklLeadTeam", "other:keycolumnname", "LeadTeamId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesLeadsNotes
			tables.Add(new string[] { "TABLE", "title", "SalesLeadsNotes", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The note resource is used to capture comments, information, or instructions for a sales lead.", "other:apiname", "Note", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/Note", "other:keycolumnname", "NoteId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:decodecolumns", "notetxt", "other:isinternal", "true"});

			//SalesLeadsProductGroups
			tables.Add(new string[] { "VIEW", "title", "SalesLeadsProductGroups", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The product groups resource is used to capture the name of the product group associated with the sales lead.", "other:apiname", "productGroups", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/productGroups", "other:keycolumnname", "ProdGroupId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesLeadsProducts
			tables.Add(new string[] { "VIEW", "title", "SalesLeadsProducts", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The product resource is used to capture the name of the product associated with the sales lead.", "other:apiname", "products", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/products", "other:keycolumnname", "InventoryItemId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//SalesLeads
			tables.Add(new string[] { "TABLE", "title", "SalesLeads", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The sales lead resource is used to view, create, or modify a lead. A lead is a transaction record created when a party has expressed an interest in a product or service. It represents a selling opportunity.", "other:href", "/crmRestApi/resources/latest/leads", "other:keycolumnname", "LeadId", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true"});

			//SalesLeadTerritories
			tables.Add(new string[] { "VIEW", "title", "SalesLeadTerritories", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The sales lead territories resource is used to view the associated sales lead territories.", "other:apiname", "MklLeadTerritoryAssoc", "other:href", "/crmRestApi/resources/latest/leads/{LeadId}/child/MklLeadTerritoryAssoc", "other:keycolumnname", "LeadTerritoryId", "other:parenthref", "/crmRestApi/resources/latest/leads", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//SalesOrders
			tables.Add(new string[] { "TABLE", "title", "SalesOrders", "description", "", "other:href", "/crmRestApi/resources/latest/salesOrders", "other:keycolumnname", "OrderHeaderId", "other:isInternal", "true" });

			//ServiceDetails
			tables.Add(new string[] { "VIEW", "title", "ServiceDetails", "description", "", "other:href", "/crmRestApi/resources/latest/serviceDetails", "other:keycolumnname", "ServiceId", "other:isInternal", "true" });

			//ServiceProviders
			tables.Add(new string[] { "TABLE", "title", "ServiceProviders", "description", "", "other:href", "/crmRestApi/resources/latest/serviceProviders", "other:keycolumnname", "ProviderId", "other:isInternal", "true" });

			//Signatures
			tables.Add(new string[] { "TABLE", "title", "Signatures", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The signatures resource is used to view, create, update, and delete a signature for an agent", "other:href", "/crmRestApi/resources/latest/signatures", "other:keycolumnname", "SignatureId", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });

			//Territories
			tables.Add(new string[] { "TABLE", "title", "Territories", "description", "The sales territories resource represents the list of sales territories that the logged-in user can view. A sales territory is an organizational domain with boundaries defined by attributes of customers, products, services, resources, and so on. Sales territories can be created based on multiple criteria including postal code, area code, country, vertical market, size of company, product expertise, and geographical location. Sales territories form the fundamental infrastructure of sales management as they define the jurisdiction that salespeople have over sales accounts, or the jurisdiction that channel sales managers have over partners and partner transactions.", "other:href", "/crmRestApi/resources/latest/territories", "other:keycolumnname", "TerritoryVersionId", "other:resourceApiName", "territories", "other:isInternal", "true" });

			//TerritoryForecasts
			tables.Add(new string[] { "TABLE", "title", "TerritoryForecasts", "description", "The forecasts resource is used to view or modify a forecast territory.", "other:href", "/crmRestApi/resources/latest/territoryForecasts", "other:keycolumnname", "ForecastParticipantId", "other:isInternal", "true" });

			//TerritoryResources
			tables.Add(new string[] { "TABLE", "title", "TerritoryResources", "other:catalog", "EvdeFen", "other:schema", "OracleSalesCloud", "description", "The resources resource is used to view the resources, such as owner or sales people associated with a sales territory.", "other:apiname", "TerritoryResource", "other:href", "/crmRestApi/resources/latest/territories/{TerritoryVersionId}/child/TerritoryResource", "other:keycolumnname", "TerrResourceId", "other:parenthref", "/crmRestApi/resources/latest/territories", "other:requiresselectforupdateanddelete", "false", "other:isinternal", "true" });
		}
	}
}
