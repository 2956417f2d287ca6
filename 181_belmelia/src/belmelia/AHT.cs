/*
 * Filters user columns with D: a listed field name takes part only during the
 * fetchadditionaluserfields operation.
 */
using EvdeFen.Extensions;

namespace belmelia {
internal class AHT : QYJ, Yl {
/// <summary>
/// Field names that D excludes unless operationname matches fetchadditionaluserfields through
/// rH.Dm.
/// </summary>
protected internal static string[] w = new string[]{"interests", "pastProjects", "responsibilities", "schools", "skills", "aboutMe", "birthday", "deviceEnrollmentLimit", "mailboxSettings", "mySite", "preferredName", "hireDate", "ageGroup", "assignedPlans", "consentProvidedForMinor", "creationType", "customSecurityAttributes", "externalUserState", "externalUserStateChangeDateTime", "faxNumber", "legalAgeGroupClassification", "licenseAssignmentStates", "passwordPolicies", "passwordProfile", "preferredDataLocation", "provisionedPlans", "proxyAddresses", "showInAddressList", "signInSessionsValidFromDateTime", "usageLocation"};

protected internal bool C = false;
/// <summary>
/// The first test lets every column through for that operation. Otherwise a column passes only if
/// rH.Ct finds it outside w and rH.CC matches neither mailboxSettings nor signInActivity.
/// </summary>
protected internal virtual bool D(QzU column) {
return rH.Dm(this.N.BI("operationname"), "fetchadditionaluserfields") || !rH.Ct(w, column.J, true) && !rH.CC(column.J, "mailboxSettings", true) && !rH.CC(column.J, "signInActivity", true);
}

public string WI() {
return "";
}
}
}
