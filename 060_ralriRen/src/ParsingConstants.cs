namespace ralriRen {
    using System;

    /// <summary> 
    /// Names of the inputs, values and CRM versions used by the procedures of this driver.
    /// </summary>
    internal sealed class InputNames {
        /// <summary>
        /// Holds only static strings. Input names are matched by these keys, so changing a value
        /// changes the name that callers must supply.
        /// </summary>
        public InputNames() {

        }

        /// <summary> The URI for a compatible provider.  </summary>
        public static String v = "urnaddress";

        /// <summary>
        /// A key that is used as-is, unlike the lower-case input names around it.
        /// </summary>
        public static String x = "UsePickListValue";

        /// <summary>
        /// Separator character.
        /// </summary>
        public static String W = ";";

        /// <summary> The URL used to connect to Dynamics.     </summary>
        public static String m = "url";

        /// <summary> The user.  For CRM Online/Live or Federated environements this is the login ID.     </summary>
        public static String A = "user";

        /// <summary> The password for the user.     </summary>
        public static String N = "password";

        /// <summary> The authscheme to use for the connection.  Should be Passport, Federation, or AD.     </summary>
        public static String B = "authscheme";
        /// <summary> The security service URL.     </summary>
        public static String r = "stsurl";

        /// <summary> The CRM user's GUID. Optional.     </summary>
        public static String Q = "callerid";

        /// <summary> The name of the organization you are connecting to.     </summary>
        public static String h = "organizationname";

        /// <summary> The GUID of the CRM organization you are connecting to.  Optional.     </summary>
        public static String E = "organizationid";

        /// <summary> The number of digits after the decimal point for Money values in CRM to return.     </summary>
        public static String O = "pricingdecimalprecision";

        /// <summary> A device name.   </summary>
        public static String u = "devicename";

        /// <summary> The device password. Optional.     </summary>
        public static String f = "devicepassword";

        /// <summary> The CRM EntitySet to describe.     </summary>
        public static String c = "entityset";

        /// <summary> The CRM method to execute.     </summary>
        public static String i = "multiplerequestname";

        /// <summary> The name of the attribute that should be used for the DisplayName.     </summary>
        public static String L = "displayname";

        /// <summary> The PrimaryKey to use for the concrete class.    </summary>
        public static String Y = "key";

        /// <summary> The CRM version.  Optional.     </summary>
        public static String G = "crmversion";

        /// <summary> Use the CRM 2011 SOAP endpoints.  Optional.     </summary>
        public static String j = "usev4services";

        /// <summary> The FetchXML string to execute. Optional.     </summary>
        public static String T = "fetchXML";

        /// <summary> The Boolean statuscode field to determine whether a read operation can return enabled and disabled rows. Optional.     </summary>
        public static String S = "statuscode";

        /// <summary> The Boolean statecode field to determine whether a read operation can return enabled, disabled or deleted rows. Optional.     </summary>
        public static String d = "statecode";

        /// <summary> The Boolean subject field to determine whether a read operation can return Quote activities, and related records. Optional.     </summary>
        public static String P = "subject";

        /// <summary>    The character set to use with the connection.      </summary>
        public static String K = "charset";

        /// <summary>   The logical name of the CRM table.     </summary>
        public static String Z = "logicalname";

        /// <summary>   The schema name of the CRM column. </summary>
        public static String xv = "schemaname";

        /// <summary>   The primary key property for a CRM table.  (The LogicalName of the CRM column.)  </summary>
        public static String xx = "primarykey";

        /// <summary>    The type of CRM column. </summary>
        public static String xW = "type";

        /// <summary>    If the metadata is read only.    </summary>
        public static String xm = "readonly";

        /// <summary>   The display name of the CRM column.     </summary>
        public static String xA = "displayname";

        /// <summary>   The description of the CRM column.     </summary>
        public static String xN = "description";

        /// <summary>   The precision of the CRM column.     </summary>
        public static String xB = "precision";

        /// <summary>   The scale of the CRM column.     </summary>
        public static String xr = "scale";

        /// <summary>   The length of the CRM column.     </summary>
        public static String xQ = "size";

        /// <summary>   The rangeable values for a CRM column. </summary>
        public static String xh = "values";

        /// <summary>   The SchemaName of the CustomerType CRM property.     </summary>
        public static String xE = "propertyname";

        /// <summary>    The LogicalName of the OwnerType, CustomerType, or TargetType CRM property.     </summary>
        public static String xO = "propertytype";

        /// <summary>   The Value of the CustomerType CRM property.  </summary>
        public static String xu = "propertyvalue";

        /// <summary>   The assigned Id CRM property. </summary>
        public static String xf = "assigneeid";

        /// <summary>   The assigned type CRM property (User or Team).     </summary>
        public static String xc = "assigneetype";

        /// <summary>   The Id CRM property.     </summary>
        public static String xi = "Id";

        /// <summary>   The list of columns to sort the CRM table by.  Optional. Nullable.</summary>
        public static String xL = "orderby";

        /// <summary>   Specify the maximum number of rows to return per page.</summary>
        public static String xY = "pagesize";

        /// <summary>   Specify the number of pages to return.  </summary>
        public static String xG = "pagecount";

        /// <summary>   A cookie string to use when paging during a query.    </summary>
        public static String xj = "cookiestring";

        /// <summary>   The number of rows returned by the query.   </summary>
        public static String xT = "resultsreturned";

        /// <summary>    The comma seperated list of columns to return.  Nullable.    </summary>
        public static String xS = "select";

        /// <summary>   Specify the maximum rows to return.  Optional. Nullable.  </summary>
        public static String xd = "top";

        /// <summary>    The FetchXML query.  </summary>
        public static String xP = "query";

        /// <summary>       The log file! </summary>
        public static String xK = "logfile";

        /// <summary>       0 for warn, greater than 0 for higher levels of detail. </summary>
        public static String xZ = "verbosity";

        /// <summary>   The ID for the connection for which to execute this procedure call.     </summary>
        public static String Wv = "connectionid";

        /// <summary>   The data source property.   </summary>
        public static String Wx = "devicecredentiallocation";

        /// <summary>   The data source property.   </summary>
        public static String WW = "devicecredentialpassword";

        /// <summary>   SAML.   </summary>
        public static String Wm = "securitydata";

        /// <summary>   SAML.   </summary>
        public static String WA = "assertionid";

        /// <summary>   SAML.   </summary>
        public static String WN = "prooftoken";

        /// <summary>   SAML.   </summary>
        public static String WB = "crmticket";

        /// <summary>   SAML.   </summary>
        public static String Wr = "expiredtime";

        /// <summary>   The root of a SOAP Envelope. </summary>
        public static String WQ = "/envelope";

        // Suffixes of the extra columns added for Owner, Lookup, Customer
        // and PartyList attributes.

        /// <summary>   The CRM value.  </summary>
        public static String Wh = "_id";

        /// <summary>   The CRM value.  </summary>
        public static String WE = "_Id";

        /// <summary>   The CRM value.  </summary>
        public static String WO = "_logicalname";

        /// <summary>   The CRM value.  </summary>
        public static String Wu = "_LogicalName";

        /// <summary>   The CRM value.  </summary>
        public static String Wf = "_name";

        /// <summary>   The CRM value.  </summary>
        public static String Wc = "_Name";

        /// <summary>   The CRM value.  </summary>
        public static String Wi = "_ids";

        /// <summary>   The CRM value.  </summary>
        public static String WL = "_Ids";

        /// <summary>   The CRM value.  </summary>
        public static String WY = "_logicalnames";

        /// <summary>   The CRM value.  </summary>
        public static String WG = "_LogicalNames";

        /// <summary>   The CRM value.  </summary>
        public static String Wj = "_names";

        /// <summary>   The CRM value.  </summary>
        public static String WT = "_Names";

        /// <summary>   The CRM value.  </summary>
        public static String WS = "partyid";



        /// <summary>    Which CRM version is being connected to.       </summary>
        public static String Wd = "CRM4.0";

        /// <summary>    Which CRM version is being connected to.        </summary>
        public static String WP = "CRM4.0IFD";

        /// <summary>    Which CRM version is being connected to.       </summary>
        public static String WK = "CRM2011";

        /// <summary>   Which CRM version is being connected to.        </summary>
        public static String WZ = "CRM2011IFD";

        /// <summary>   Which CRM version is being connected to.        </summary>
        public static String mv = "CRMOnline";

        /// <summary>    Which CRM version is being connected to.       </summary>
        public static String mx = "CRMOnlineWLID";

        /// <summary>   Which CRM version is being connected to.         </summary>
        public static String mW = "CRMOnlineOffice365";

        /// <summary>    Which CRM version is being connected to.        </summary>
        public static String mm = "CRM2013";

        /// <summary>    Which CRM version is being connected to.      </summary>
        public static String mA = "CRM2013IFD";

        /// <summary>    Which CRM version is being connected to.       </summary>
        public static String mN = "CRM2015";

        /// <summary>    Which CRM version is being connected to.      </summary>
        public static String mB = "CRM2015IFD";
    }

    /// <summary>   Column Metadata information, not including the Name.  </summary>
    internal sealed class ColumnInfo {
        public String v = "";
        public String x = "";
        public String W = "";
        public String m = "";
        public String A = "";
        public String N = "";
        public String B = "";
        public String r = "";
        /// <summary>
        /// -1 means not applicable for precision, scale and size.
        /// </summary>
        public int c = -1;
        public int j = -1;
        public int cjl = -1;
        public String Q = "";
        public String h = "";

        public ColumnInfo(String tableName, String tableSchemaName, String isPrimaryKey,
          String columnName, String columnSchemaName, String columnType, String displayName, String description,
          int precision, int scale, int size, String values) {
            v = tableName;
            x = tableSchemaName;
            W = isPrimaryKey;
            m = columnName;
            A = columnSchemaName;
            N = columnType;
            B = displayName;
            r = description;
            c = precision;
            j = scale;
            cjl = size;
            Q = values;
        }
    }

}
