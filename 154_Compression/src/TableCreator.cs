/*
 * Writes column metadata for the directory tables and views and attaches per-column filter
 * operator lists. A static map keyed by "Table.column" is filled once by the static constructor,
 * and both AddColumnRow and WriteColumnRow look up that key and write its operator string.
 * ApplyMetadata first writes extra column rows read from .rsd scripts for a fixed set of tables.
 * It then gathers the rows returned by Connection.Kb and Connection.KW into a tables list with
 * their lowercased entity names, sets seven flags to false, and calls LoadMetadata. The
 * WriteColumnTree override drops each table from the list once its columns are written and keeps
 * the first record; WriteRemainingTables then walks that record for any tables still left.
 */
using System;

namespace Compression
{

	internal class DirectoryTableDriver : UserFieldFilter, IRequestPart
	{

		/// <summary>
		/// Keys take the form "Table.column", for example "Users.mail". Values hold an operator
		/// string that is written unchanged to other:supportedoperators.
		/// </summary>
		private static KeyValueMap<string, OperatorSet> operators;

		/// <summary>
		/// The map is created before InitializeOperators fills it. A static constructor runs once,
		/// before the type is first used, so every instance sees the filled map.
		/// </summary>
		static DirectoryTableDriver()
		{
			operators = new KeyValueMap<string, OperatorSet>();
			InitializeOperators();
		}

		/// <summary>
		/// Steps run in a fixed order: internal column rows, table collection, flags, LoadMetadata,
		/// and then WriteRemainingTables over whatever is still in the tables list.
		/// </summary>
		public void ApplyMetadata(IRequestContext context)
		{
			base.ConfigureRequest(context);
			AzureAdConnection.ApplyDefaults(Parameters, Connection);
			// AddInternalColumns writes through the Context property rather than this method's
			// context argument.
			AddInternalColumns("DeviceRegisteredOwners", "DeviceRegisteredOwnersInternal.rsd");
			AddInternalColumns("DeviceRegisteredUsers", "DeviceRegisteredUsersInternal.rsd");
			AddInternalColumns("DirectoryRoleMembers", "DirectoryRoleMembersInternal.rsd");
			AddInternalColumns("GroupMembers", "GroupMembersInternal.rsd");
			AddInternalColumns("AdministrativeUnitMembers", "AdministrativeUnitMembersInternal.rsd");
			AddInternalColumns("UserApplicationRoleAssignments", "UserApplicationRoleAssignmentsInternal.rsd");
			AddInternalColumns("GroupApplicationRoleAssignments", "GroupApplicationRoleAssignmentsInternal.rsd");
			AddInternalColumns("UserManagers", "UserManagersInternal.rsd");
			AddInternalColumns("PhoneAuthenticationMethods", "PhoneAuthenticationMethodsInternal.rsd");
			AddInternalColumns("Users", "UsersInternal.rsd");
			AddInternalColumns("UserMemberships", "UserMembershipsInternal.rsd");
			// Any exception while collecting tables is wrapped in a BatchException, which stops
			// ApplyMetadata before the flags and LoadMetadata.
			try
			{
				ODataRequest[] found = Connection.Kb(null, null, null);
				for (int index = 0; index < found.Length; index++)
				{
					ODataRequest table = found[index];
					tables.Add(table);
					// Entity names are stored lowercased so that the Contains checks, which
					// lowercase element.Alias, match regardless of case.
					this.entityNames.Add(table.WY("entity").ToLower());
				}
				found = Connection.KW(null, null, null);
				for (int index = 0; index < found.Length; index++)
				{
					ODataRequest table = found[index];
					tables.Add(table);
					this.entityNames.Add(table.WY("entity").ToLower());
				}
			}
			catch (Exception ex)
			{
				throw new BatchException(ex);
			}
			UseETags = false;
			UseIdUrl = false;
			UseNavigationViews = false;
			SupportsExpand = false;
			IncludeLinkedColumns = false;
			IncludeReferenceColumn = false;
			IncludeNavigationKeys = false;
			// The flags are set just before LoadMetadata runs.
			this.LoadMetadata(context);
			WriteRemainingTables(context);
		}

		/// <summary>
		/// Date-time columns mostly allow "=, &gt;=, &lt;=, IN"; DirectoryAudits.activityDateTime
		/// has no IN. Multi-valued columns such as proxyAddresses, otherMails and tags allow only
		/// LIKE. Groups.hasMembersWithLicenseErrors is the only entry with NOT IN.
		/// </summary>
		private static void InitializeOperators()
		{
			operators.T("AdministrativeUnits.displayName", new OperatorSet("=, IN, LIKE"));
			operators.T("AdministrativeUnits.id", new OperatorSet("=, IN"));
			operators.T("Applications.appId", new OperatorSet("=, IN"));
			operators.T("Applications.disabledByMicrosoftStatus", new OperatorSet("=, IN"));
			operators.T("Applications.displayName", new OperatorSet("=, IN, LIKE"));
			operators.T("Applications.identifierUris", new OperatorSet("=, IN, LIKE"));
			operators.T("Applications.publisherDomain", new OperatorSet("=, IN, LIKE"));
			operators.T("Applications.signInAudience", new OperatorSet("=, IN"));
			operators.T("Applications.createdDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Applications.id", new OperatorSet("=, IN"));
			operators.T("Applications.tags", new OperatorSet("LIKE"));
			operators.T("Applications.uniqueName", new OperatorSet("=, IN, LIKE"));
			operators.T("DirectoryAudits.id", new OperatorSet("=, IN"));
			operators.T("DirectoryAudits.activityDateTime", new OperatorSet("=, >=, <="));
			operators.T("ProfileCardProperties.directoryPropertyName", new OperatorSet("="));
			operators.T("DirectoryRoles.displayName", new OperatorSet("="));
			operators.T("DirectoryRoles.roleTemplateId", new OperatorSet("="));
			operators.T("DirectoryRoles.id", new OperatorSet("="));
			operators.T("RoleDefinitions.id", new OperatorSet("="));
			operators.T("SignIns.id", new OperatorSet("="));
			operators.T("DeviceLocalCredentials.id", new OperatorSet("="));
			operators.T("SubscribedSKUs.id", new OperatorSet("="));
			operators.T("Contracts.id", new OperatorSet("="));
			operators.T("Contracts.customerId", new OperatorSet("=, IN"));
			operators.T("Contracts.defaultDomainName", new OperatorSet("=, IN, LIKE"));
			operators.T("Contracts.displayName", new OperatorSet("=, IN"));
			operators.T("Contacts.id", new OperatorSet("=, IN"));
			operators.T("Contacts.department", new OperatorSet("=, IN, LIKE"));
			operators.T("Contacts.displayName", new OperatorSet("=, IN, LIKE"));
			operators.T("Contacts.givenName", new OperatorSet("=, IN, LIKE"));
			operators.T("Contacts.jobTitle", new OperatorSet("=, IN, LIKE"));
			operators.T("Contacts.mail", new OperatorSet("=, IN, LIKE"));
			operators.T("Contacts.mailNickname", new OperatorSet("=, IN, LIKE"));
			operators.T("Contacts.onPremisesLastSyncDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Contacts.onPremisesSyncEnabled", new OperatorSet("=, IN"));
			operators.T("Contacts.proxyAddresses", new OperatorSet("LIKE"));
			operators.T("Contacts.surname", new OperatorSet("=, IN, LIKE"));
			// Parent key columns of the placeholder views, such as DeviceId and GroupId, allow
			// only =.
			operators.T("DeviceRegisteredUsers.DeviceId", new OperatorSet("="));
			operators.T("DeviceRegisteredOwners.DeviceId", new OperatorSet("="));
			operators.T("AdministrativeUnitMembers.UnitId", new OperatorSet("="));
			operators.T("DirectoryRoleMembers.RoleId", new OperatorSet("="));
			operators.T("GroupApplicationRoleAssignments.GroupId", new OperatorSet("="));
			operators.T("GroupMembers.GroupId", new OperatorSet("="));
			operators.T("UserApplicationRoleAssignments.UserId", new OperatorSet("="));
			operators.T("UserManagers.UserId", new OperatorSet("="));
			operators.T("UserManagers.ManagerId", new OperatorSet("="));
			operators.T("UserMemberships.UserId", new OperatorSet("="));
			operators.T("UserMemberships.MembershipId", new OperatorSet("="));
			operators.T("PhoneAuthenticationMethods.UserId", new OperatorSet("="));
			operators.T("Devices.accountEnabled", new OperatorSet("=, IN"));
			operators.T("Devices.approximateLastSignInDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Devices.deviceId", new OperatorSet("=, IN"));
			operators.T("Devices.displayName", new OperatorSet("=, IN, LIKE"));
			operators.T("Devices.isCompliant", new OperatorSet("=, IN"));
			operators.T("Devices.isManaged", new OperatorSet("=, IN"));
			operators.T("Devices.mdmAppId", new OperatorSet("=, IN"));
			operators.T("Devices.onPremisesLastSyncDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Devices.onPremisesSecurityIdentifier", new OperatorSet("=, IN"));
			operators.T("Devices.onPremisesSyncEnabled", new OperatorSet("=, IN"));
			operators.T("Devices.operatingSystem", new OperatorSet("=, IN, LIKE"));
			operators.T("Devices.operatingSystemVersion", new OperatorSet("=, IN, LIKE"));
			operators.T("Devices.physicalIds", new OperatorSet("=, IN"));
			operators.T("Devices.profileType", new OperatorSet("=, IN"));
			operators.T("Devices.trustType", new OperatorSet("=, IN"));
			operators.T("Groups.classification", new OperatorSet("=, IN, LIKE"));
			operators.T("Groups.id", new OperatorSet("=, IN"));
			operators.T("Groups.displayName", new OperatorSet("=, IN, LIKE"));
			operators.T("Groups.hasMembersWithLicenseErrors", new OperatorSet("=, IN, NOT IN"));
			operators.T("Groups.isAssignableToRole", new OperatorSet("=, IN"));
			operators.T("Groups.mail", new OperatorSet("=, IN, LIKE"));
			operators.T("Groups.mailEnabled", new OperatorSet("=, IN"));
			operators.T("Groups.membershipRuleProcessingState", new OperatorSet("=, IN"));
			operators.T("Groups.mailNickname", new OperatorSet("=, IN, LIKE"));
			operators.T("Groups.onPremisesLastSyncDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Groups.membershipRule", new OperatorSet("=, IN, LIKE"));
			operators.T("Groups.onPremisesSecurityIdentifier", new OperatorSet("=, IN"));
			operators.T("Groups.onPremisesSyncEnabled", new OperatorSet("=, IN"));
			operators.T("Groups.proxyAddresses", new OperatorSet("LIKE"));
			operators.T("Groups.renewedDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Groups.securityEnabled", new OperatorSet("=, IN"));
			operators.T("Groups.uniqueName", new OperatorSet("=, IN"));
			operators.T("Users.accountEnabled", new OperatorSet("=, IN"));
			operators.T("Users.city", new OperatorSet("=, IN"));
			operators.T("Users.country", new OperatorSet("=, IN"));
			operators.T("Users.createdDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Users.department", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.displayName", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.employeeId", new OperatorSet("=, IN"));
			operators.T("Users.givenName", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.imAddresses", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.isResourceAccount", new OperatorSet("=, IN"));
			operators.T("Users.jobTitle", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.mail", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.mailNickname", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.onPremisesImmutableId", new OperatorSet("=, IN"));
			operators.T("Users.onPremisesLastSyncDateTime", new OperatorSet("=, >=, <=, IN"));
			operators.T("Users.onPremisesSecurityIdentifier", new OperatorSet("=, IN"));
			operators.T("Users.onPremisesSyncEnabled", new OperatorSet("=, IN"));
			operators.T("Users.otherMails", new OperatorSet("LIKE"));
			operators.T("Users.state", new OperatorSet("=, IN"));
			operators.T("Users.surname", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.userPrincipalName", new OperatorSet("=, IN, LIKE"));
			operators.T("Users.userType", new OperatorSet("=, IN"));
			operators.T("Users.id", new OperatorSet("=, IN"));
		}

		/// <summary>
		/// Returns at once when the tables list is empty or no record has been stored yet.
		/// Otherwise it walks every entity type of every catalog in firstRecord.
		/// </summary>
		private void WriteRemainingTables(IRequestContext context)
		{
			if (tables.bC() == 0 || firstRecord == null)
			{
				return;
			}
			foreach (SchemaCatalog2 catalog in firstRecord.Entries)
			{
				KeyEnumerator keys = catalog.EntityTypes.B();
				while (keys.SO())
				{
					SchemaElement element = catalog.EntityTypes.X((string) keys.MZ());
					if (this.entityNames.Contains(element.Alias.ToLower()))
					{
						for (int index = 0; index < tables.bC(); index++)
						{
							if (StringUtil.HV(element.Alias, tables.pM(index).WY("entity")))
							{
								// The override removes every table whose entity matches, so later
								// passes of this loop find no further match for the same element.
								WriteColumnTree(firstRecord, context, tables.pM(index).i(), element, catalog, null, element.Alias);
							}
						}
					}
					// Ends the key walk of the current catalog once every table is written; later
					// catalogs are still entered but stop after their first key.
					if (tables.bC() == 0)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Has three cases. An alias in entityNames writes columns once per matching table, using
		/// that table's i() in place of entitySet. An entitySet that Hc finds in
		/// AzureAdConnection.ResourceNames is written once. Anything else returns without storing
		/// the record. For example, if two table rows carry entity "appRoleAssignment", that alias
		/// writes its columns twice and both rows leave the list.
		/// </summary>
		protected internal override void WriteColumnTree(RecordEntry record, IRequestContext context, string entitySet, SchemaElement element, SchemaCatalog2 catalog, CaseInsensitiveNameComparer comparer, string alias)
		{
			if (this.entityNames.Contains(element.Alias.ToLower()))
			{
				// RemoveAt inside this ascending loop shifts the next entry into the current
				// index, so the index is stepped back to check that entry as well.
				for (int index = 0; index < tables.bC(); index++)
				{
					if (StringUtil.HV(element.Alias, tables.pM(index).WY("entity")))
					{
						base.WriteColumnTree(record, context, tables.pM(index).i(), element, catalog, comparer, alias);
						// ReservedNames is emptied after each table write, so every table starts
						// with it empty.
						ReservedNames.Clear();
						tables.RemoveAt(index);
						index--;
					}
				}
			}
			else if (StringUtil.Hc(AzureAdConnection.ResourceNames, entitySet) > -1)
			{
				base.WriteColumnTree(record, context, entitySet, element, catalog, comparer, alias);
				ReservedNames.Clear();
			}
			else
			{
				return;
			}
			// Only a record that led to a write is kept, and only the first one;
			// WriteRemainingTables walks it later.
			if (firstRecord == null)
			{
				firstRecord = record;
			}
		}

		/// <summary>
		/// The operator lookup joins the table and column names. For example, "UserManagers" and
		/// "ManagerId" give "UserManagers.ManagerId", which maps to "=". DataTypeName is derived
		/// from dataType through EdmTypeMapper.GetTypeCode and then
		/// ODataRequestWriter.GetEdmTypeLabel.
		/// </summary>
		private void AddColumnRow(IRequestContext context, string tableName, string columnName, string dataType, string isKey, string internalColumnName, bool reflectValue, string includeInPostData, bool isValidInWhere, string navProperty, string references, string supportsFilter, string internalDataType)
		{
			context.pO("columnname", columnName);
			context.pO("other:datasourcedatatype", dataType);
			context.pO("other:internaldatatype", internalDataType);
			context.pO("iskey", isKey);
			context.pO("other:internalcolumnname", internalColumnName);
			context.pO("References", references);
			OperatorSet operatorSet;
			if (operators.ContainsKey(tableName + "." + columnName))
			{
				operatorSet = operators.X(tableName + "." + columnName);
				context.pO("other:supportedoperators", operatorSet.Operators);
			}
			if (reflectValue)
			{
				context.pO("other:reflectvalue", "true");
			}
			context.pO("TableName", tableName);
			context.pO("other:navproperty", navProperty);
			context.pO("DataTypeName", ODataRequestWriter.GetEdmTypeLabel(EdmTypeMapper.GetTypeCode(dataType)));
			context.MC();
		}

		/// <summary>
		/// Adjusts one column's flags and writes them to Context before handing the column to the
		/// base writer. Columns under an unknown resource are dropped, and users columns are
		/// written only when IsFieldAvailable allows them.
		/// </summary>
		protected internal override void WriteColumnRow(EdmPropertyInfo property)
		{
			bool unknownResource;
			OperatorSet operatorSet;
			// IsDBGenerated is written and isTopLevel is set when hasSubItems is true and HV does
			// not hold for keyText and "domains".
			bool skip = property.hasSubItems == false || StringUtil.HV(property.keyText, "domains");
			if (!skip)
			{
				property.isTopLevel = true;
				Context.pO("IsDBGenerated", "true");
			}
			if (!StringUtil.Ts(property.schemaNamespace))
			{
				unknownResource = false;
				try
				{
					// If parsing the namespace throws, unknownResource stays false and the column
					// is still written.
					unknownResource = IsUnknownResource(property.schemaNamespace);
				}
				catch (Exception)
				{
				}
				if (unknownResource)
				{
					return;
				}
			}
			// Only a scale of exactly 16 on internal names ending in "dateTime" becomes 6.
			// EndsWith here is case-sensitive, so "DateTime" endings keep their scale.
			if (property.internalColumnName.EndsWith("dateTime") && property.scale == 16)
			{
				property.scale = 6;
			}
			// Three cases become nullable: non-id columns of applications that were not nullable,
			// organization's mobileDeviceManagementAuthority, and devicelocalcredentials'
			// credentials.
			bool makeNullable = (StringUtil.HV(property.keyText, "applications") && !StringUtil.HV(property.name, "id") && !property.isNullable)
				|| (StringUtil.HV(property.keyText, "organization") && StringUtil.HV(property.name, "mobileDeviceManagementAuthority"))
				|| (StringUtil.HV(property.keyText, "devicelocalcredentials") && StringUtil.HV(property.name, "credentials"));
			if (makeNullable)
			{
				property.isNullable = true;
			}
			// supportsfilter is written as false for every column of directoryRoleTemplates and
			// organization. It is also false for the columns of domains and
			// onPremisesDirectorySynchronization, except id, which keeps its filter.
			skip = !StringUtil.HV(property.keyText, "directoryRoleTemplates") && !StringUtil.HV(property.keyText, "organization") && (!StringUtil.HV(property.keyText, "domains") && !StringUtil.HV(property.keyText, "onPremisesDirectorySynchronization") || StringUtil.HV(property.name, "id"));
			if (!skip)
			{
				Context.pO("other:supportsfilter", "false");
			}
			// Resources that Hc finds in AzureAdConnection.SyncResourceNames get supportsorderby
			// set to false.
			if (StringUtil.Hc(AzureAdConnection.SyncResourceNames, property.keyText) > -1)
			{
				Context.pO("other:supportsorderby", "false");
			}
			if (operators.ContainsKey(property.keyText + "." + property.name))
			{
				operatorSet = operators.X(property.keyText + "." + property.name);
				Context.pO("other:supportedoperators", operatorSet.Operators);
			}
			// Columns outside users always reach the base writer; users columns reach it only when
			// IsFieldAvailable returns true.
			if (StringUtil.HV(property.keyText, "users") == false || IsFieldAvailable(property))
			{
				base.WriteColumnRow(property);
			}
		}

		/// <summary>
		/// Writes the rows produced from scriptName by SchemaQuery2. A row is written only when
		/// info:type is not null and StringHelper2.y holds for "data" or for "input". Any exception
		/// is caught and dropped, so the table keeps whatever rows were written before the failure.
		/// </summary>
		private void AddInternalColumns(string tableName, string scriptName)
		{
			try
			{
				SchemaQuery2 query = new SchemaQuery2(Connection, null);
				ItemList<BatchResponse> columns = query.e(query.f(scriptName));
				BatchResponse row;
				string type;
				ItemEnumerator<BatchResponse> rows = columns.i();
				bool skip;
				try
				{
					while (rows.MoveNext())
					{
						row = rows.Current;
						type = row.dI("info:type");
						skip = type == null || StringHelper2.y(type, "data") == false && StringHelper2.y(type, "input") == false;
						if (!skip)
						{
							AddColumnRow(Context, tableName, row.dI("info:name"), row.dI("info:datatype"), row.dI("info:iskey"), row.dI("other:internalcolumnname"), StringUtil.HL(row.dI("other:reflectvalue"), false), row.dI("other:includeinpostdata"), StringUtil.HL(row.dI("other:isvalidinwhere"), false), row.dI("other:navproperty"), row.dI("info:references"), row.dI("other:supportsfilter"), row.dI("other:internaldatatype"));
						}
					}
				}
				finally
				{
					// The enumerator is disposed in finally, even when writing a row throws.
					if (rows != null)
					{
						((IDisposable) rows).Dispose();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns true when Hc does not find the marker's i() value in
		/// AzureAdConnection.ResourceNames. An exception from FilterParser.N propagates to the
		/// caller, and WriteColumnRow catches it.
		/// </summary>
		private bool IsUnknownResource(string filter)
		{
			bool unknown = false;
			EntityTypeMarker marker = FilterParser.N(new FilterInput(filter));
			bool known = StringUtil.Hc(AzureAdConnection.ResourceNames, marker.i()) >= 0;
			if (!known)
			{
				unknown = true;
			}
			return unknown;
		}

		public string GetEmptyValue()
		{
			string value = "";
			return value;
		}

		/// <summary>
		/// Stays null until WriteColumnTree writes a tree.
		/// </summary>
		private RecordEntry firstRecord = null;
		/// <summary>
		/// Holds lowercased entity values; entries are never removed.
		/// </summary>
		private ItemList<string> entityNames = new ItemList<string>();
		/// <summary>
		/// Shrinks as WriteColumnTree writes tables, so whatever is left after LoadMetadata is
		/// handled by WriteRemainingTables.
		/// </summary>
		private ItemList<ODataRequest> tables = new ItemList<ODataRequest>();
	}

	/// <summary>
	/// Holds one operator string exactly as given, spaces and commas included.
	/// </summary>
	internal sealed class OperatorSet
	{

		public string Operators = "";

		public OperatorSet(string operators)
		{
			Operators = operators;
		}
	}
}
