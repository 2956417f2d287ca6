/*
 * Loads the metadata for the configured nsversion and finds the first node whose Prefix equals the
 * requested type, ignoring case. It stores each of that node's map values under 'value' and calls
 * config.Pc() after each one.
 */
using System;
using System.Data.Common;

namespace NetSuiteConnector {
  internal class RecordTypeMapper : RequestBase, IRecordHandler {
    public string GetName() {
      string name = "";
      return name;
    }


    public void Execute(ConfigSource config) {
      aek = config;
      RequireField("type");

      ValidateConfig(config);

      LookupTable<string ,QueryNode> metadata = MetadataGenerator.LoadMetadata(config.nn("nsversion"));
      ConnectionStringCursor keys = metadata.J();
      string type = config.nn("type").ToLower();
      while (keys.Ea()) 
      {
        string key = (string) keys.EL();
        QueryNode node = metadata.w(key);
        if (node.Prefix.ToLower().Equals(type)) 
        {
          MapNode map = (MapNode) ((object) node);
          for (int index = 0;index < map.Values.N();index++) 
          {

            config.qY("value", map.Values.C(index));
            config.Pc();
          }

          // Only the first matching node is used; when none matches, nothing is written.
          break;
        }

      }

    }
  }
}
