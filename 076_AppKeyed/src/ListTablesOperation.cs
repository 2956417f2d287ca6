/*
 * Reports a fixed catalog of tables as rows without sending any request. GetTables builds the list
 * of name, href and key-column triples, and WriteTables emits each one with its table name, href
 * annotation and key-column annotation. DescribeTableOperation and OperationBase.FindTableByName
 * read the same annotation keys when they resolve a table.
 */
namespace App.Keyed
{
    internal class ListTablesOperation : OperationBase, IOperation
    {
        public void ExecuteOperation(RequestContext connection)
        {
            // Initialize context and properties
            this.Initialize(connection);

  
            // add our tables based our defined mapping
            ParameterList<OperationBase.TableEntry> tables = GetTables();

            // Rows are written in the order GetTables adds them.
            WriteTables(tables);
        }

        /// <summary>
        /// Three values are set for each entry before Context.KG is called. The column names match
        /// the annotation keys that DescribeTableOperation reads through map.LJ.
        /// </summary>
        private void WriteTables(ParameterList<OperationBase.TableEntry> results)
        {
            using (ItemEnumerator<OperationBase.TableEntry> e = results.g())
            {
                while (e.MoveNext())
                {
                    OperationBase.TableEntry f = e.Current;
                    Context.cd("TableName", f.Name);
                    Context.cd(HrefAnnotation, f.Href);
                    Context.cd(KeyColumnAnnotation, f.KeyColumn);
                    Context.KG();
                }
            }
        }

        /// <summary>
        /// Define our list of static tables for the SalesCloud driver
        /// </summary>
        /// <returns></returns>
        private ParameterList<OperationBase.TableEntry> GetTables()
        {
            // A new list is built on each call, so the catalog cannot change between calls.
            ParameterList<OperationBase.TableEntry> rv = new ParameterList<OperationBase.TableEntry>();
            // Top-level tables have no placeholder, so a query needs no parent value; the key
            // column is what a trailing path value refers to.
            rv.Add(new OperationBase.TableEntry("Accounts", "/crmCommonApi/resources/latest/accounts", "PartyNumber"));
            // A child table puts the parent's key in braces, such as {PartyNumber}.
            // QueryBuilder.BuildResourcePath replaces that placeholder with the value given for
            // the column of the same name, and DescribeTableOperation turns it into a
            // path-parameter column.
            rv.Add(new OperationBase.TableEntry("AccountResources", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/SalesTeamMember", "TeamMemberId"));
            rv.Add(new OperationBase.TableEntry("AccountAddresses", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Address", "AddressNumber"));
            // Two placeholders: a query on this table must give both PartyNumber and
            // AddressNumber, or BuildResourcePath throws and lists each missing name.
            rv.Add(new OperationBase.TableEntry("AccountAddressPurposes", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Address/{AddressNumber}/child/AddressPurpose", "AddressPurposeId"));
            rv.Add(new OperationBase.TableEntry("AccountsNotes", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Note", "NoteId"));
            // Shares its key column name with AccountAddresses but reads a different child path.
            rv.Add(new OperationBase.TableEntry("AccountPrimaryAddresses", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/PrimaryAddress", "AddressNumber"));
            rv.Add(new OperationBase.TableEntry("AccountRelationships", "/crmCommonApi/resources/latest/accounts/{PartyNumber}/child/Relationship", "RelationshipRecId"));
 
            // Contact tables mirror the account tables and use the same PartyNumber placeholder
            // under the contacts path.
            rv.Add(new OperationBase.TableEntry("Contacts", "/crmCommonApi/resources/latest/contacts", "PartyNumber"));
            rv.Add(new OperationBase.TableEntry("ContactAddresses", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Address", "AddressNumber"));
            rv.Add(new OperationBase.TableEntry("ContactAddressesPurposes", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Address/{AddressNumber}/child/AddressPurpose", "AddressPurposeId"));
            rv.Add(new OperationBase.TableEntry("ContactPrimaryAddresses", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/PrimaryAddress", "AddressNumber"));
            rv.Add(new OperationBase.TableEntry("ContactNotes", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Note", "NoteId"));
            rv.Add(new OperationBase.TableEntry("ContactRelationships", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/Relationship", "RelationshipRecId"));
            rv.Add(new OperationBase.TableEntry("ContactSalesAccountResources", "/crmCommonApi/resources/latest/contacts/{PartyNumber}/child/SalesTeamMember", "TeamMemberId"));
            
            // Opportunity tables use a different base path from accounts and contacts.
            // TestConnectionOperation requests this same collection with limit=1.
            rv.Add(new OperationBase.TableEntry("Opportunities", "/salesApi/resources/latest/opportunities", "OptyNumber"));
            rv.Add(new OperationBase.TableEntry("OpportunityNotes", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/Note", "NoteId"));
            // The table name ends with a space, as do OpportunityTeamMembers and
            // OpportunityRevenue; names are written out exactly as stored.
            rv.Add(new OperationBase.TableEntry("OpportunityCompetitors ", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityCompetitor2", "OptyCompetitorId"));
            rv.Add(new OperationBase.TableEntry("OpportunityContacts", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityContact", "OptyConId"));
            rv.Add(new OperationBase.TableEntry("OpportunityDeals", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityDeal", "OptyDealId"));
            rv.Add(new OperationBase.TableEntry("OpportunityLeads", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityLead", "OptyLeadId"));
            rv.Add(new OperationBase.TableEntry("OpportunityPartners", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/RevenuePartnerPrimary", "RevnPartOrgPartyId"));
            rv.Add(new OperationBase.TableEntry("OpportunitySources", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunitySource1", "OptySrcId"));
            rv.Add(new OperationBase.TableEntry("OpportunityTeamMembers ", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/OpportunityResource", "OptyResourceId"));
            rv.Add(new OperationBase.TableEntry("OpportunityRevenueItems", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue", "RevnId"));
            // {RevnId} is the key column of OpportunityRevenueItems above, so a RevnId from those
            // rows fills this placeholder.
            rv.Add(new OperationBase.TableEntry("OpportunityRevenue ", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/RevenueTerritory", "RevenueTerritoryUniqID"));
            rv.Add(new OperationBase.TableEntry("OpportunityProductGroups", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/productGroups", "ProdGroupId"));
            rv.Add(new OperationBase.TableEntry("OpportunityProducts", "/salesApi/resources/latest/opportunities/{OptyNumber}/child/ChildRevenue/{RevnId}/child/products", "productsUniqID"));


            return rv;
        }
        #region Execution


        /// <summary>
        /// Returns an empty string rather than an info element.
        /// </summary>
        public string BuildInfoXml()
        {
            string returnXML = "";

            return returnXML;
        }
        #endregion

    }


}
