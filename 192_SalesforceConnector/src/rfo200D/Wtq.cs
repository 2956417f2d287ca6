/*
 * Calls a describe URL with the session id as a bearer token and JSON content types. Wz walks the
 * /json and /json/fields paths and calls Na for each parsed row. Na reads the raw field values,
 * clears the row and writes back a column row with name, key, type, size and read-only attributes,
 * using the same rules as WAi.MN. Binary fields always get 7000000.
 */
namespace rfo200D {
  using System;

  internal class Wtq : WAg, jM, WS {
    
    /// <summary>
    /// Unique per instance; WAz builds a new Wtq for each describe, so Order and OrderItem names
    /// are deduplicated separately.
    /// </summary>
    private readonly Xki<string> usedColumnNames = new Xki<string>();
    
    public Wtq() {
    }
    
    public void HM(fRY context) {
      L(context);
      WX request = new WX(this.crh);
      request.iB(crh.eu("DescribeUrl"));
      request.aa(("Bearer " + crh.eu("SessionId")));
      request.aK("application/json");
      request.m("application/json");
      Wz parser = new Wz(context);
      Xki<string> paths = new Xki<string>();
      paths.Add("/json");
      paths.Add("/json/fields");
      parser.E(paths);
      // Registers this object so the parser calls Na for each row it builds.
      parser.R(this);
      WSS client = new WSS(request, parser);
      client.U();
    }
    
    public void Na(fRY context) {
      // All source values are read before er(null), since the same row is then refilled with the
      // column attributes.
      fYC row = context.dM();
      bool isString = false;
      string name = row.eu("name");
      string soapType = row.eu("soaptype");
      string type = row.eu("type");
      string precision = row.eu("precision");
      string scale = row.eu("scale");
      string digits = row.eu("digits");
      string updateable = row.eu("updateable");
      string createable = row.eu("createable");
      string maskType = row.eu("maskType");
      string length = row.eu("length");
      row.er(null);
      // WAg.Y makes the name unique against names used earlier in this describe.
      context.Mr("ColumnName", WAg.Y(this.usedColumnNames, name));
      if ((fjR.K(name, "ID") == true)) {
        context.Mr("IsKey", "true");
        context.Mr("isindexed", "true");
        context.Mr("IsUnique", "true");
      }
      else  {
        context.Mr("IsKey", "false");
      }
      // xsd:double, boolean, int, date, datetime and time map to their own names; anything else is
      // string, and only strings get the 2000 default for length "0".
      if ((fjR.K(soapType, "xsd:double") == true)) {
        context.Mr("DataTypeName", "double");
        context.Mr("NumericPrecision", precision);
        context.Mr("NumericScale", scale);
        if (("currency".Equals(type) == true)) {
          context.Mr("iscurrency", "true");
          context.Mr("DataTypeName", "decimal");
        }
      }
      else  {
        if ((fjR.K(soapType, "xsd:boolean") == true)) {
          context.Mr("DataTypeName", "boolean");
        }
        else  {
          if ((fjR.K(soapType, "xsd:int") == true)) {
            context.Mr("DataTypeName", "int");
            context.Mr("NumericPrecision", digits);
            context.Mr("NumericScale", scale);
          }
          else  {
            if ((fjR.K(soapType, "xsd:date") == true)) {
              context.Mr("DataTypeName", "date");
            }
            else  {
              if ((fjR.K(soapType, "xsd:datetime") == true)) {
                context.Mr("DataTypeName", "datetime");
              }
              else  {
                if ((fjR.K(soapType, "xsd:time") == true)) {
                  context.Mr("DataTypeName", "time");
                  context.Mr("DataTypeName", "time");
                }
                else  {
                  context.Mr("DataTypeName", "string");
                  isString = true;
                }
              }
            }
          }
        }
      }
      // With a length and a mask type, the size is raised to the mask minimum; length 15 with
      // creditCard gives 19.
      if ((!(Dz.CT(length)) == true) 
          && !(Dz.CT(maskType))) {
        int size = Dz.z(length, 2000);
        if ((((maskType.Equals("ssn") == true) 
              || maskType.Equals("sin")) 
              && size < 11)) {
          size = 11;
        }
        else  {
          if ((maskType.Equals("creditCard") 
                && size < 19)) {
            size = 19;
          }
          else  {
            if ((maskType.Equals("nino") 
                  && size < 13)) {
              size = 13;
            }
          }
        }
        context.Mr("ColumnSize", System.Convert.ToString(size));
      }
      else  {
        // Length "0" gives a fixed 7000000 for binary and 2000 for strings; other types get no
        // ColumnSize.
        if ("0".Equals(length)) {
          if (("xsd:base64Binary".Equals(soapType) == true)) {
            context.Mr("ColumnSize", "7000000");
          }
          else  {
            if ((isString == true)) {
              context.Mr("ColumnSize", "2000");
            }
          }
        }
        else  {
          if ((fjR.K(type, "picklist") == true)) {
            context.Mr("ColumnSize", System.Convert.ToString(255));
          }
          else  {
            context.Mr("ColumnSize", length);
          }
        }
      }
      // Updateable or createable makes the column writable; missing flags count as false.
      if ((Dz.lh(updateable, false) == true)) {
        context.Mr("IsReadOnly", "false");
      }
      else  {
        bool isCreateable = Dz.lh(createable, false);
        if ((isCreateable == true)) {
          context.Mr("IsReadOnly", "false");
        }
        else  {
          context.Mr("IsReadOnly", "true");
        }
      }
      context.Mr("IsCreateable", createable);
      // Each field yields exactly one output row; fields are not filtered here.
      context.dk();
    }
    
    public string HP() {
      string result = null;
      return result;
    }
  }
}
