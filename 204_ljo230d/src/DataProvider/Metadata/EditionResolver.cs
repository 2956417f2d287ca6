/*
 * Reads the Edition connection property, checks it against EditionLists and classifies it as CRM
 * or ERP for EditionFactory.
 */
using System;

namespace DataProvider.Metadata {
  class EditionResolver {
    private EditionResolver() {}
    /// <summary>
    /// Returns "CRM" when the lowercased edition is in CrmEditions and "ERP" otherwise.
    /// ResolveEdition has already rejected names that are in neither list, so for example
    /// "FinOpsOnline" yields "ERP".
    /// </summary>
    public static string ResolveEditionType(ExecutionContext context) {
      ConnectionInfo connection = (ConnectionInfo)context.RG("connection");
      string edition = ResolveEdition(connection);
      string editionType;
      bool flag = !StringUtil.Xp(edition);
      if(!flag) {
        throw new HttpStatusException("", "Edition Property cannot be empty");
      }
      flag = !StringUtil.Mc(EditionLists.CrmEditions, edition.ToLower());
      if(!flag) {
        editionType = "CRM";
      }
      else {
        editionType = "ERP";
      }
      return editionType;
    }
    /// <summary>
    /// Returns the Edition value in its original case when its lowercase form appears in either
    /// list. An empty value or an unlisted name throws a 500 error that lists all nine allowed
    /// values.
    /// </summary>
    public static string ResolveEdition(ConnectionInfo connection) {
      string edition = connection.Ye("Edition");
      string result;
      bool flag = StringUtil.Xp(edition) || !StringUtil.Mc(EditionLists.CrmEditions, edition.ToLower()) && !StringUtil.Mc(EditionLists.ErpEditions, edition.ToLower());
      if(!flag) {
        result = edition;
      }
      else {
        string code = "500";
        string message = "The value '{0}' is not allowed for the connection property '{1}'. The allowed values are '{2}'";
        string[] args = new string[3];
        args[0] = edition;
        args[1] = "Edition";
        args[2] = "customerservice,fieldservice,marketing,projectoperations,sales,finopsonline,finopsonpremise,humanresources,commerce";
        throw ErrorFactory2.CreateError(code, message, args);
      }
      return result;
    }
    public static string GetEdition(ExecutionContext context) {
      string edition = ResolveEdition((ConnectionInfo)context.RG("connection"));
      return edition;
    }
  }
}
