/*
 * Builds and issues a single HubSpot request for a query. Execute requires an OAuth access token
 * in the _connection attributes and attaches it as an access_token parameter. It then picks an
 * endpoint, an HTTP method and an optional JSON body from the _query table name. The matched
 * object type selects the repeat element. The url, requesttype and repeatelement attributes go
 * onto this.Connection before a RequestExecutor is invoked with that connection and this
 * operation.
 */
namespace Formatters {
  internal class HubSpotRequestOperation : OperationBase, ICommand, IOperationInfo {
    public void Execute(ConnectionHandle handle) {
      // Initialize is called before this.Connection is read or written below.
      base.Initialize(handle);
      IConnectionService service = (IConnectionService)handle.GetService("language.service");
      ConnectorAttributes query = service.GetAttributes("_query");
      ConnectorAttributes connection = service.GetAttributes("_connection");
      // isMatch is true here when the token is missing or empty, which sends control to the
      // throwing else branch.
      bool isMatch = HttpUtil.IsNullOrEmpty(connection.GetAttr("OAuthAccessToken"));
      if (!isMatch) {
        // The token is stored under paramnames#/paramvalues# as a parameter named access_token;
        // none of the URL strings built below contain it.
        this.Connection.SetAttr("paramnames#", "access_token");
        this.Connection.SetAttr("paramvalues#", connection.GetAttr("OAuthAccessToken"));
      } else {
        throw new ConnectorException("All queries against HubSpot must be authenticated. Please consult the help for information on how to authenticate to HubSpot.");
      }

      string table = query.GetAttr("table");
      string url = "";
      // DELETE is the default request type; only the ContactsInList and EmailSubscriptions
      // branches switch it to POST.
      string method = "DELETE";
      HubSpotObjectType objectType = default(HubSpotObjectType);
      // isMatch is inverted: it becomes false when the table equals the name, ignoring case, so
      // each if (!isMatch) runs on a match and each else tries the next name. For example
      // "contacts" fails the Companies test, matches Contacts, and yields the Contacts endpoint
      // plus "/" plus the encoded vid input.
      isMatch = !StringUtil.EqualsIgnoreCase(table, "Companies");
      if (!isMatch) {
        objectType = HubSpotObjectType.Companies;
        // The id input goes through HttpUtil.UrlEncode and is appended after a slash to the
        // endpoint from HubSpotEndpoints.GetUrl; most branches below repeat this pattern with
        // their own input name.
        url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("companyid"));
      } else {
        isMatch = !StringUtil.EqualsIgnoreCase(table, "Contacts");
        if (!isMatch) {
          objectType = HubSpotObjectType.Contacts;
          url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("vid"));
        } else {
          isMatch = !StringUtil.EqualsIgnoreCase(table, "Deals");
          if (!isMatch) {
            objectType = HubSpotObjectType.Deals;
            url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("dealid"));
          } else {
            isMatch = !StringUtil.EqualsIgnoreCase(table, "ContactsInList");
            if (!isMatch) {
              // RequireValue is called for VID and ListId before any URL or body is built for this
              // table.
              base.RequireValue("VID");
              base.RequireValue("ListId");
              objectType = HubSpotObjectType.ContactsInList;
              // Here the endpoint is used as a format string, and the listid input is substituted
              // into it instead of being appended as a path segment.
              url = string.Format(HubSpotEndpoints.GetUrl(objectType), handle.GetInput("listid"));
              // The body from BuildVidsBody is sent as postdata with a POST.
              string body = this.BuildVidsBody();
              this.Connection.SetAttr("postdata", body);
              method = "POST";
            } else {
              isMatch = !StringUtil.EqualsIgnoreCase(table, "ContactLists");
              if (!isMatch) {
                objectType = HubSpotObjectType.ContactLists;
                url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("listid"));
              } else {
                isMatch = !StringUtil.EqualsIgnoreCase(table, "CompanyProperties");
                if (!isMatch) {
                  objectType = HubSpotObjectType.CompanyProperties;
                  url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("name"));
                } else {
                  isMatch = !StringUtil.EqualsIgnoreCase(table, "CompanyPropertyGroups");
                  if (!isMatch) {
                    objectType = HubSpotObjectType.CompanyPropertyGroups;
                    url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("name"));
                  } else {
                    isMatch = !StringUtil.EqualsIgnoreCase(table, "ContactProperties");
                    if (!isMatch) {
                      objectType = HubSpotObjectType.ContactProperties;
                      url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("name"));
                    } else {
                      isMatch = !StringUtil.EqualsIgnoreCase(table, "ContactPropertyGroups");
                      if (!isMatch) {
                        objectType = HubSpotObjectType.ContactPropertyGroups;
                        url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("name"));
                      } else {
                        isMatch = !StringUtil.EqualsIgnoreCase(table, "DealProperties");
                        if (!isMatch) {
                          objectType = HubSpotObjectType.DealProperties;
                          url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("name"));
                        } else {
                          isMatch = !StringUtil.EqualsIgnoreCase(table, "DealPropertyGroups");
                          if (!isMatch) {
                            objectType = HubSpotObjectType.DealPropertyGroups;
                            url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("name"));
                          } else {
                            isMatch = !StringUtil.EqualsIgnoreCase(table, "Forms");
                            if (!isMatch) {
                              objectType = HubSpotObjectType.Forms;
                              url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("guid"));
                            } else {
                              isMatch = !StringUtil.EqualsIgnoreCase(table, "Settings");
                              if (!isMatch) {
                                objectType = HubSpotObjectType.Settings;
                                // Settings carries the encoded name in a query string ending in a
                                // trailing ampersand, giving endpoint?name=value&, rather than in
                                // a path segment.
                                url = HubSpotEndpoints.GetUrl(objectType) + "?name=" + HttpUtil.UrlEncode(handle.GetInput("name")) + "&";
                              } else {
                                isMatch = !StringUtil.EqualsIgnoreCase(table, "SocialMediaMessages");
                                if (!isMatch) {
                                  objectType = HubSpotObjectType.SocialMediaMessages;
                                  url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("messageguid"));
                                } else {
                                  isMatch = !StringUtil.EqualsIgnoreCase(table, "Workflows");
                                  if (!isMatch) {
                                    objectType = HubSpotObjectType.Workflows;
                                    url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("id"));
                                  } else {
                                    isMatch = !StringUtil.EqualsIgnoreCase(table, "EmailSubscriptions");
                                    if (!isMatch) {
                                      objectType = HubSpotObjectType.EmailSubscriptions;
                                      url = HubSpotEndpoints.GetUrl(objectType) + "/" + HttpUtil.UrlEncode(handle.GetInput("email"));
                                      // The JSON body marks one subscription as subscribed false.
                                      // The subscription is the subscriptionId input as returned
                                      // by HttpUtil.FormatValue, placed without surrounding
                                      // quotes. It is posted to the endpoint plus the encoded
                                      // email.
                                      string body = "{\r\n  \"subscriptionStatuses\":[\r\n    {\r\n      \"id\": " + HttpUtil.FormatValue(handle.GetInput("subscriptionId")) + ",\r\n      \"subscribed\": false\r\n    }\r\n  ]\r\n}";
                                      this.Connection.SetAttr("postdata", body);
                                      method = "POST";
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      // objectType holds whichever branch matched, or its default if none did, and it alone
      // selects the repeat element.
      string repeatElement = HubSpotEndpoints.GetRepeatElement(objectType);
      this.Connection.SetAttr("url", url);
      this.Connection.SetAttr("requesttype", method);
      this.Connection.SetAttr("repeatelement", repeatElement);
      // The url, request type and repeat element are all set before Invoke, so RequestExecutor
      // gets a fully prepared this.Connection.
      handle.Invoke(new RequestExecutor(), this.Connection, this);
    }

    /// <summary>
    /// Returns the same fixed rsb:info block, with wildcard input and output entries, on every
    /// call.
    /// </summary>
    public string GetDescription() {
      LogBuilder builder = new LogBuilder();
      builder.AppendLine("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.AppendLine("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.AppendLine("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.AppendLine("</rsb:info>");
      string description = builder.ToString();
      return description;
    }

    public void CopyAttributes(ConnectorAttributes attributes) {
      string[] names = attributes.ListAttrs();
      int index = 0;
      while (index < names.Length) {
        // Only the value at index 0 of each attribute is copied to Context.
        Context.WriteAttribute(names[index], attributes.GetAttr(names[index], 0));
        index++;
      }
      // Commit runs once after all writes, including when the attribute list is empty.
      Context.Commit();
    }
  }
}
