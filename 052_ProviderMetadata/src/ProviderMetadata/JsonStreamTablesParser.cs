/*
 * Finds the tables in a JSON source by streaming it and collecting the distinct repeat-element
 * paths it reports, then writes one output row per path. ConfigureParser reads the options,
 * creates a JsonStreamParser with this object as its listener and runs ProcessSource on the first
 * "uri" value. During that call OnRowStart counts rows and records new paths in TableRepeatPaths.
 * After the parse, any stored error is thrown, "/json" is used when no path was found, and the
 * rows are written.
 */
using System;
using System.Data.Common;

namespace ProviderMetadata 
{
	internal class JsonStreamTablesParser : ReadOperationBase, ActionBase, IParseListener 
	{
		#region implement
		
		public String GetDescription () 
		{
			String description = "";
			return description;
		}

    public void ConfigureParser(ActionContext context)
    {
      // A RowScanDepth of zero or less turns the row limit off, because OnRowStart only checks it
      // when it is above zero.
      this.RowScanDepth = StringUtil.fc(context.uO("RowScanDepth"), 100);
      // The name is upper-cased, so the match ignores case. DOCUMENT becomes 0, FLATTENEDDOCUMENTS
      // 1 and RELATIONAL 2, and any other value throws before any parsing starts.
      String dataModel = StringUtil.fd(context.uO("DataModel"), "DOCUMENT").ToUpper();
      if (dataModel.Equals("DOCUMENT"))
      {
        this.DataModel = 0;
      }
      else if (dataModel.Equals("FLATTENEDDOCUMENTS"))
      {
        this.DataModel = 1;
      }
      else if (dataModel.Equals("RELATIONAL"))
      {
        this.DataModel = 2;
      }
      else
      {
        throw new ConnectorException("JSONStreamTablesParser", "Invalid DataModel specified: " + dataModel);
      }

      this.Receiver = new JsonStreamParser(context);
      this.Receiver.n(this);
      ((JsonStreamParser)this.Receiver).Q(StringUtil.fd(context.uO("tableidentificationoptions"), ""));
      this.Receiver.AA(StringUtil.fd(context.uO("jsonformat"), "JSON"));

      NameValueMap resultOptions = new NameValueMap();
      if (!StringUtil.Jf(context.uO("resultcodexpath")))
      {
        resultOptions.G(context.uO("resultcodexpath"), "resultcodexpath");
      }
      if (!StringUtil.Jf(context.uO("resultsuccesscode")))
      {
        resultOptions.G(context.uO("resultsuccesscode"), "resultsuccesscode");
      }
      if (!StringUtil.Jf(context.uO("errormsgxpath")))
      {
        resultOptions.G(context.uO("errormsgxpath"), "errormsgxpath");
      }

      this.Receiver.V("");

      // OnRowStart is called back while this parse is running. If the parse leaves an exception in
      // Error, it is thrown below before any table row is written.
      this.ProcessSource(context, context.HE("uri", 0));

      if (this.Error != null)
      {
        throw this.Error;
      }

      // A source with no detected repeat path is still reported as a single table at "/json".
      if (this.TableRepeatPaths.Ym() == 0)
      {
        this.TableRepeatPaths.Add("/json");
      }

      // The tables are written in the order their paths were first found, and each row's
      // "repeatelement" field holds one path.
      for (int j = 0; j < this.TableRepeatPaths.Ym(); j++)
      {
        HttpRequest row = context.gN();
          row.gp("*");
        row.OL("repeatelement", this.TableRepeatPaths.ds(j));
        context.gH();
      }
    }

		public void OnRowStart (ActionContext context) 
		{
      this.RowCount++;
      // With the default depth of 100, the 101st row ends the parse early, and the paths found so
      // far are kept.
      if (this.RowScanDepth > 0 && this.RowCount > this.RowScanDepth)
      {
        this.Finish();
      }
      else if (!this.TableRepeatPaths.Contains(context.gN().uu("repeatelement")))
      {
        // In DOCUMENT mode, a path nested under a path already recorded belongs to that table. For
        // example, with "/json/items" known, "/json/items/tags" is skipped, but "/json/itemsX" is
        // added because the prefix test needs a trailing "/".
        if (this.DataModel == 0)
        {
          if (this.TableRepeatPaths.Ym() == 0)
          {
            this.TableRepeatPaths.Add(context.gN().uu("repeatelement"));
          }
          else
          {
            String[] knownPaths = this.TableRepeatPaths.D(typeof(System.String));
            bool isNewPath = true;
            foreach (String knownPath in knownPaths)
            {
              if (context.gN().uu("repeatelement").StartsWith(knownPath + "/"))
              {
                isNewPath = false;
                break;
              }
            }
            if (isNewPath)
            {
              this.TableRepeatPaths.Add(context.gN().uu("repeatelement"));
            }
          }
        }
        else
        {
          // flattened documents and relational
          this.TableRepeatPaths.Add(context.gN().uu("repeatelement"));
        }
        // The parse is finished before the exception is thrown, so reading stops at more than
        // 100000 tables.
        if (this.TableRepeatPaths.Ym() > 100000)
        {
          this.Finish();
          throw new ConnectorException("JsonTables", "Too many tables have been identified.  Please ensure your path and DataModel are set correctly based on the file structure.");
        }
      }
		}
	
		#endregion

    /// <summary>
    /// Set from the options in ConfigureParser. RowCount counts every OnRowStart call across the
    /// whole parse.
    /// </summary>
    internal int RowScanDepth = 0;
    internal int DataModel = 0;
    internal ParamList<string> TableRepeatPaths = new ParamList<string>();
    internal int RowCount = 0;
	}
}
