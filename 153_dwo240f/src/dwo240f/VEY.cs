/*
 * Routes REST provider operations by data format. VEY.Init builds a working item from the
 * statement input plus connection defaults and fixes the format to JSON, XML or CSV. GetOperation
 * then maps a provider operation name to a new operation instance. VEX picks a CreateSchema
 * operation, VEZ a Get operation, and VEh a disconnect operation. Each of them calls Init first
 * and hands the prepared item to con.Call.
 */
using System;

using MelmeTro;

namespace dwo240f
{

  class VEY
  {
    /// <summary>
    /// op, con and format stay null until Init runs, so subclasses must call Init before reading
    /// them.
    /// </summary>
    protected internal MelmeTro.RSBItem op = null;
    protected internal MelmeTro.RSBContext con = null;
    protected internal string format = null;

    protected internal void Init(MelmeTro.RSBContext stmt)
    {
      con = stmt;
      op = stmt.CreateItem();
      // Order matters here. ApplyConnectionDefaults tests op's own attributes, so LA.bP must place
      // the input item's values on op first.
      LA.bP(stmt.GetInputItem(), op, false);
      VEI.ApplyConnectionDefaults(stmt, op);

      // The value is upper-cased before the check, so "json" or "Xml" is accepted. Any other
      // result, such as "YAML", throws.
      format = LA.LU(op.GetAttr("format"), "JSON").ToUpper();
      if (!(format.Equals("JSON") || format.Equals("XML") || format.Equals("CSV")))
      {
        throw new MelmeTro.RSBException("REST", "The Format parameter must be set to either XML, JSON or CSV.");
      }
    }

    /// <summary>
    /// Names are matched with string.Equals, which is ordinal and case-sensitive. An unmatched name
    /// throws RSBException rather than returning null.
    /// </summary>
    public MelmeTro.RSBOperation GetOperation(String name)
    {
      MelmeTro.RSBOperation oper = null;
      if (name.Equals("xmlproviderCreateSchema"))
      {
        oper = new VLf();
      }
      else if (name.Equals("jsonproviderCreateSchema"))
      {
        oper = new VLE();
      }
      else if (name.Equals("csvproviderCreateSchema"))
      {
        oper = new VMA();
      }
      else if (name.Equals("jsonproviderTestConnection"))
      {
        oper = new VLP();
      }
      else if (name.Equals("xmlproviderTestConnection"))
      {
        oper = new VMs();
      }
      else if (name.Equals("csvproviderTestConnection"))
      {
        oper = new VMk();
      }
      else if (name.Equals("jsonproviderDisconnect"))
      {
        oper = new VLL();
      }
      else if (name.Equals("xmlproviderDisconnect"))
      {
        oper = new VLI();
      }
      else if (name.Equals("jsonproviderSysTables"))
      {
        oper = new VLr();
      }
      else if (name.Equals("xmlproviderSysTables"))
      {
        oper = new VLh();
      }
      else if (name.Equals("csvproviderSysSchema"))
      {
        oper = new VMN();
      }
      else if (name.Equals("jsonproviderSysTableColumns"))
      {
        oper = new VLN();
      }
      else if (name.Equals("xmlproviderSysTableColumns"))
      {
        oper = new VLX();
      }
      else if (name.Equals("jsonproviderGet"))
      {
        oper = new VLM();
      }
      else if (name.Equals("xmlproviderGet"))
      {
        oper = new VLY();
      }
      else if (name.Equals("csvproviderCSVOptionsWrapper"))
      {
        oper = new VMq();
      }
      else
      {
        throw new MelmeTro.RSBException("ProviderREST", "Unable to resolve an operation for " + name);
      }
      return oper;
    }
  }

  class VEX : VEY, MelmeTro.RSBOperation
  {
    public void Exec(MelmeTro.RSBContext con)
    {
      Init(con);
      string operString = "";
      string xpath = op.GetAttr("xpath");
      // Init has already limited format to three upper-case values, so the final else handles CSV.
      // JSON reuses the xpath attribute as jsonpath.
      if (format.Equals("JSON"))
      {
        op.SetAttr("jsonpath", xpath);
        operString = "jsonproviderCreateSchema";
      }
      else if (format.Equals("XML"))
      {
        operString = "xmlproviderCreateSchema";
      }
      else
      {
        operString = "csvproviderCreateSchema";
      }
      con.Call(GetOperation(operString), op);
    }

    public string Info()
    {
      String info = "";
      return info;
    }


  }

  class VEh : VEY, MelmeTro.RSBOperation
  {
    public void Exec(MelmeTro.RSBContext con)
    {
      Init(con);
      con.Call(GetOperation("jsonproviderDisconnect"), op);
      con.Call(GetOperation(""), op);
    }

    public string Info()
    {
      String info = "";
      return info;
    }

  }

  class VEZ : VEY, MelmeTro.RSBOperation
  {
    public string Info()
    {
      String info = "";
      return info;
    }


    public void Exec(MelmeTro.RSBContext stmt)
    {
      Init(stmt);
      // The slicer attributes are added before the call so that the chosen Get operation sees them
      // on op.
      ApplySlicerColumns();
      string operString = "";
      string xpath = op.GetAttr("xpath");
      if (format.Equals("JSON"))
      {
        // xpath replaces jsonpath only when LA.Gh holds for the current jsonpath.
        if (LA.Gh(op.GetAttr("jsonpath")))
        {
          op.SetAttr("jsonpath", xpath);
        }
        operString = "jsonproviderGet";
      }
      else if (format.Equals("XML"))
      {
        operString = "xmlproviderGet";
      }
      else
      {
        op.SetAttr("operation", "Get");
        operString = "csvproviderCSVOptionsWrapper";
      }
      con.Call(GetOperation(operString), op);
    }

    /// <summary>
    /// Copies values from the query's uB() group into op for each column named in the
    /// queryslicercolumn setting. That setting comes from the first configuration connection.DL
    /// returns for the uY() UID. It changes nothing when x() or uB() is null, when LA.Gh holds for
    /// the UID or the setting, or when DL returns no configurations.
    /// </summary>
    private void ApplySlicerColumns()
    {
      gZr query = (gZr)con.GetObject("query");
      if (query.x() != null && query.x().uB() != null)
      {
        string configurationUID = query.x().uY();
        if (LA.Gh(configurationUID))
        {
          return;
        }

        gXT queryUnitGroup = query.x().uB();

        // Any exception is swallowed. Attributes set up to that point stay on op, and Exec goes on
        // with the Get call.
        try
        {
          kE connection;
          connection = (kE)con.GetObject("connection");
          
          DJf[] configurations = connection.DL(null, null, configurationUID);
          if (configurations.Length == 0)
          {
            return;
          }

          string queryslicercolumn = configurations[0].ML("queryslicercolumn");
          if (LA.Gh(queryslicercolumn))
          {
            return;
          }

          String[] columnNames = LA.NS(queryslicercolumn, ",");
          // New reflectedelementname/value pairs start at the current count so earlier entries are
          // kept. With two existing entries and columns a and b, a goes to index 2 and b to index
          // 3.
          int index = op.GetAttrCount("reflectedelementname");
          foreach (string name in columnNames)
          {
            string value = IO.ae(queryUnitGroup, name);
            op.SetAttr(name, value);
            op.SetAttr("reflectedelementname", name, index);
            op.SetAttr("reflectedelementvalue", value, index);
            index++;
          }
        }
        catch (Exception)
        {
        }

      }
    }

  }
}
