/*
 * Builds column metadata rows for one table. QP stores the document, loads settings through the
 * base class and adds the connection object and the lower-cased table name to the inherited _cfg.
 * It then passes _cfg and this instance to doc.PL. Qo takes a response and, when its table
 * matches, maps each parsed field to one output row with a data type, sizes and flags.
 */
using System;


namespace cco150I
{
  internal class yIX : yIG, pe, Iq
  {
    private yfj _resultSet;

    private string _tablename = "".ToLower();

    public string oY()
    {
      string info = "";
      return info;
    }

    public void QP(yfj doc)
    {
      this._resultSet = doc;
      yyz langSvc = (yyz)doc.Ie("language.service");
      yjS _connection = langSvc.IQ("_connection");

      // This base call must come before the SetAttr calls below, because it replaces _cfg.
      this.y(_resultSet);

      _tablename = _resultSet.IJ("tableName").ToLower();

      base._cfg.SetAttr("connectionobject", _connection.GetAttr("connectionobject"));
      // The table name is added only when ynS.GG reports false for it; the connection object is
      // always copied.
      if (!ynS.GG(_tablename))
      {
        base._cfg.SetAttr("tablename", _tablename);
      }

      //Process the state based schema requests

      _resultSet.PL(new pB(), base._cfg, this);
    }

    /// <summary>
    /// Upper-cases each letter a-z that starts the string or follows an underscore, by subtracting
    /// 32, and keeps the underscores. Example: "account_name" becomes "Account_Name"; other
    /// characters are left as they are.
    /// </summary>
    private string tcase(string s)
    {
      char[] arr = s.ToCharArray();
      char lastChar = '_';
      for (int i = 0; i < arr.Length; i++)
      {
        char ltr = arr[i];
        if (ltr >= 'a' && ltr <= 'z' && lastChar == '_')
        {
          ltr = (char)(ltr - 32);
        }
        lastChar = arr[i] = ltr;
      }
      string tc = new String(arr);
      return tc;
    }

    public void Qo(yjS doc)
    {
      string resp = doc.GetAttr("tablename");
      // A response with no tablename is accepted. Otherwise it must match the stored name
      // regardless of case, or nothing is emitted.
      if (resp == null || resp.ToLower().Equals(this._tablename))
      {
        yRj dp = new yRj(_resultSet);
        yke<string> srcPthsList = new yke<string>();
        yku mmp = new yku();

        srcPthsList.Add("/json/*");
       dp.y(mmp, srcPthsList, true);

 
        dp.T(doc.GetAttr("fields"));
        yke<yjS> fields = dp.p();

        if (!(fields.B() >= 1))
        {
          throw new yfS("SugarCRMError", "Failed to get metadata for [" + _tablename + "]");
        }


        yka<yjS> e = fields.a();
        while (e.MoveNext())
        {
          yjS field = e.get_Current();
          string colName = ynS.Gu(field.GetAttr("name"));
          string type = ynS.Gu(field.GetAttr("datatype")).ToLower();
            string description = ynS.Gu(field.GetAttr("description"));

          // false, true and 255 are given as the fallback values for read-only, nullable and
          // column size.
          bool isReadOnly = ynS.ee(field.GetAttr("isReadonly"), false);
          bool isNullable = ynS.ee(field.GetAttr("isNullable"), true);
          int maxLen = ynS.X(field.GetAttr("columnsize"), 255);

          int precision = 0;
          int scale = 0;

          string idColumn = "";

          // A type not listed here stays string and keeps the field's size; each type changes only
          // sqlType, precision, scale or size. Example: currency becomes double with precision 18
          // and scale 2, and fullname stays string with size 510.
          String sqlType = "string";
          if (type.Equals("bool"))
          {
            sqlType = "boolean";
          }
          else if (type.Equals("currency"))
          {
            precision = 18;
            scale = 2;
            sqlType = "double";
          }
          else if (type.Equals("date") || type.Equals("datetime"))
          {
            sqlType = "datetime";
          }
          else if (type.Equals("decimal"))
          {
            precision = 20;
            scale = 4;
            sqlType = "decimal";
          }
          else if (type.Equals("float"))
          {
            precision = 18;
            scale = 18;
            sqlType = "double";
          }
          else if (type.Equals("fullname"))
          {
            maxLen = 255 * 2;
          }
          else if (type.Equals("int") || type.Equals("short"))
          {
            sqlType = "int";
          }
          else if (type.Equals("html") || type.Equals("longtext") || type.Equals("json") ||
          type.Equals("function")  || type.Equals("file"))
          {
            maxLen = 5000;
          }
          else if (type.Equals("long"))
          {
            sqlType = "long";
          }
          else if (type.Equals("text"))
          {
            maxLen = 1024 * 2;
          }
          else if (type.Equals("relate"))
          {
            // For relate fields id_name is kept and emitted as other:relatedId, with null written
            // as empty.
            idColumn = field.GetAttr("id_name");
          }

          _resultSet.of("columnname", tcase(colName)); //We capitalize each word.
          _resultSet.of("datatype", sqlType);
          _resultSet.of("systemdatatype", sqlType);
          // Only a column named id, in any case, is marked as a key.
          _resultSet.of("IsKey", colName.ToLower().Equals("id") ? "true" : "false");
          _resultSet.of("IsNullable", "" + isNullable);
          _resultSet.of("ColumnSize", "" + maxLen);
          _resultSet.of("NumericScale", "" + scale);
          _resultSet.of("NumericPrecision", "" + precision);
          _resultSet.of("IsReadOnly", "" + isReadOnly);
          _resultSet.of("Description", description);
          _resultSet.of("other:relatedId", (idColumn == null ? "" : idColumn));
          _resultSet.Io();
        }
      }
    }
  }
}
