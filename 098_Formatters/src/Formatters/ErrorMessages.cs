/*
 * Keeps a fixed table of error message texts and turns a message and a language into a
 * ConfigException. The constructor passes pairs of strings to the store's h method. In each pair,
 * the first string is the text that callers pass as message. GetMessage uses the store's answer
 * for that text only when the language equals ResourceHelper.Y. CreateError passes the static
 * Instance, with the caller's language, message and arguments, to ResourceHelper.s. Instance is
 * assigned a new ErrorMessages when the type initializes.
 */
using System;
namespace Formatters {
internal class ErrorMessages : ResourceBase {
	/// <summary>
	/// Keyed by the message text that callers pass in. It stays null until the constructor replaces
	/// it, so GetMessage depends on construction having finished.
	/// </summary>
	private KeyValueStore<string, string> messages = null;
protected internal ErrorMessages() {
	messages = new KeyValueStore<string, string>();
	// In most pairs the two strings are identical. The WHERE/ORDER BY, missing table name and Test
	// Connection Service pairs are the only ones whose second string is worded differently.
	messages.h("The number of input parameter names must match the number of parameter values.", "The number of input parameter names must match the number of parameter values.");
	// Texts holding {0} expect one argument. Callers supply it through the args of CreateError,
	// which passes them unchanged to ResourceHelper.s.
	messages.h("A value is required for {0}.", "A value is required for {0}.");
	messages.h("All queries against HubSpot must be authenticated.", "All queries against HubSpot must be authenticated.");
	messages.h("The HubId must be specified to retrieve an access token.", "The HubId must be specified to retrieve an access token.");
	messages.h("Joins are not currently supported.", "Joins are not currently supported.");
	messages.h("GROUP BY is not currently supported.", "GROUP BY is not currently supported.");
	// The key and the second string differ here. Callers must pass the first, shorter wording as
	// message, and the reworded second string is the one paired with it.
	messages.h("The WHERE and ORDER BY clauses cannot both be used in the same statement when querying data from HubSpot.", "Only a WHERE clause or the ORDER BY clause, can be used when querying data from HubSpot. Both clauses cannot be used at the same time.");
	messages.h("Only one ORDER BY statement can be specified when selecting data from HubSpot.", "Only one ORDER BY statement can be specified when selecting data from HubSpot.");
	messages.h("When querying Contacts, only LastModifiedDate DESC and CreatedDate DESC can be used in the ORDER BY.", "When querying Contacts, only LastModifiedDate DESC and CreatedDate DESC can be used in the ORDER BY.");
	messages.h("ORDER BY is not supported for the {0} table.", "ORDER BY is not supported for the {0} table.");
	messages.h("When querying EmailCampaigns, data can only be filtered by Id.", "When querying EmailCampaigns, data can only be filtered by Id.");
	messages.h("Invalid query. See the help for more information on the supported queries.", "Invalid query. See the help for more information on the supported queries.");
	messages.h("When querying Contacts, data can be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId.", "When querying Contacts, data can be filtered by VID, Email, UserToken, ListId, or AssociatedCompanyId.");
	messages.h("When querying CompanyProperties, data can only be filtered by Name.", "When querying CompanyProperties, data can only be filtered by Name.");
	messages.h("When querying ContactProperties, data can only be filtered by GroupName or Name.", "When querying ContactProperties, data can only be filtered by GroupName or Name.");
	messages.h("When querying CompanyPropertyGroups, data can only be filtered by Name.", "When querying CompanyPropertyGroups, data can only be filtered by Name.");
	messages.h("When querying ContactPropertyGroups, data can only be filtered by Name.", "When querying ContactPropertyGroups, data can only be filtered by Name.");
	messages.h("When querying ContactsInList, data can only be filtered by ListId.", "When querying ContactsInList, data can only be filtered by ListId.");
	messages.h("When querying ContactLists, data can be filtered by ListId or IsDynamic.", "When querying ContactLists, data can be filtered by ListId or IsDynamic.");
	messages.h("When querying EmailSubscriptions, data can only be filtered by Email.", "When querying EmailSubscriptions, data can only be filtered by Email.");
	messages.h("When querying Forms, data can be filtered by Id.", "When querying Forms, data can be filtered by Id.");
	messages.h("When querying Forms, data can only be filtered by City, Country, or Region.", "When querying Forms, data can only be filtered by City, Country, or Region.");
	messages.h("When querying Companies, data can only be filtered by Id.", "When querying Companies, data can only be filtered by Id.");
	messages.h("When querying ProspectActivity, data can only be filtered by Slug.", "When querying ProspectActivity, data can only be filtered by Slug.");
	messages.h("When querying SocialMediaChannels, data can only be filtered by ChannelGuid.", "When querying SocialMediaChannels, data can only be filtered by ChannelGuid.");
	messages.h("When querying SocialMediaMessages, data can only be filtered by MessageGuid, Status, CreatedAt, or ChannelGuid.", "When querying SocialMediaMessages, data can only be filtered by MessageGuid, Status, CreatedAt, or ChannelGuid.");
	messages.h("When querying Workflows, data can only be filtered by Id.", "When querying Workflows, data can only be filtered by Id.");
	messages.h("No filters can be used with {0} in the HubSpot API.", "No filters can be used with {0} in the HubSpot API.");
	messages.h("The property Name must begin with a lowercase character and can only contain lowercase characters and digits in the name.", "The property Name must begin with a lowercase character and can only contain lowercase characters and digits in the name.");
	// The second string adds a leading sentence, but the key stays the short form, so callers keep
	// passing that exact text with the procedure name as the argument.
	messages.h("A table name was not specified for the stored procedure {0}.", "There is a problem with the stored procedure. A table name was not specified for the stored procedure {0}.");
	messages.h("The stored procedure {0} could not be executed with the defined table name.", "The stored procedure {0} could not be executed with the defined table name.");
	messages.h("The service specified in the Test Connection Service property is not supported. You can select Contacts, Events, Prospects, or Settings.", "The service specified in the Test Connection Service property is not supported. Select Contacts, Events, Prospects, or Settings.");
	messages.h("A Name must be specified in order to insert a new Setting.", "A Name must be specified in order to insert a new Setting.");
	messages.h("Contacts cannot be updated from the ContactsInList table. Use the Contacts table to update Contacts.", "Contacts cannot be updated from the ContactsInList table. Use the Contacts table to update Contacts.");
}
/// <summary>
/// Starts from the caller's text. For any language other than ResourceHelper.Y, or when K returns
/// null for the text, the message comes back exactly as given. language must not be null, because
/// Equals is called on it.
/// </summary>
public string GetMessage(string language, string message) {
string result = message;
if(language.Equals(ResourceHelper.Y)) {
string found = messages.K(message);
// Only a non-null answer from K replaces the default, so a null never wipes out the caller's text.
if(found != null) {
result = found;
}
}
return result;
}
/// <summary>
/// Builds nothing itself. It passes the shared Instance, the language, the message and args to
/// ResourceHelper.s and returns the resulting ConfigException. CreateError does not throw it, so
/// the caller decides whether to throw.
/// </summary>
public static ConfigException CreateError(string language, string message, params object[] args) {
ConfigException error = ResourceHelper.s(Instance, language, message, args);
return error;
}
/// <summary>
/// Set by the static field initializer, so the constructor's pairs are in place before CreateError
/// first reads Instance.
/// </summary>
public static ErrorMessages Instance = new ErrorMessages();
}
}
