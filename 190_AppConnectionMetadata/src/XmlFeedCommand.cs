/*
 * Runs an OData procedure call and maps its output parameters to paths in the response. Initialize
 * sets the request flags and, while connectPending is true, loads procedure metadata and applies
 * connection settings using the first procedure's name as the service. FinishRequest applies them
 * again with the custom URL parameters and clears the flag. ShouldSkipProcedure sets the repeat
 * path and element map for the output values.
 */
using System;

namespace App.ConnectionMetadata
{
  internal class XmlFeedCommand : ProcedureRequestHandler {
    private bool connectPending = true;

    protected internal override void Initialize(IRequestContext sender) {
      SupportsConversions = true;
      base.Initialize(sender);
      IncludeKeys = true;
      UseParentheses = false;
      if (connectPending) {
        LoadProcedureMetadata(sender);
        SapConnectionHelper.ApplyConnectionSettings(sender, cmd, procedureMetadata[0].GetName(), props);
      }
      baseUri = props.Get("url");
      props.Set("CustomUrlParams", ODataHelpers.StripReservedParams(props.Get("CustomUrlParams")));
    }

    protected internal override void FinishRequest() {
      if (TextUtil.IsEmpty(cmd.GetProperty("")) || TextUtil.IsEmpty(cmd.GetProperty("_sapcookie"))) {
        LoadProcedureMetadata(context);
        SapConnectionHelper.ApplyConnectionSettings(context, cmd, procedureMetadata[0].GetName(), props);
        SapConnectionHelper.ApplyCustomUrlParams(cmd, props);
        connectPending = false;
      }
      base.FinishRequest();
    }

    protected internal override bool ShouldSkipProcedure() {
      // When this attribute is true, nothing is mapped and false is returned.
      if (TextUtil.ToBool(procedureMetadata[0].GetAttribute(""), false)) {
        return false;
      }

      bool returnsComplexType = TextUtil.ToBool(procedureMetadata[0].GetAttribute("other:returnscomplextype"), false);
      bool returnsCollection = TextUtil.ToBool(procedureMetadata[0].GetAttribute("other:returnscollection"), false);
      string repeatPath;
      // Complex results repeat at the procedure path, with /element added for collections; other
      // results use the feed entry properties path.
      if (returnsComplexType) {
        repeatPath = procedureMetadata[0].GetPath();
        if (returnsCollection) {
          repeatPath += "/element";
        }
      } else {
        repeatPath = "/feed/entry/content/properties";
      }

      int index = 0;
      // Each parameter with direction 6 takes the next elementmap slot, so path /r as a collection
      // with parameter Total maps to /r/element/Total.
      for (int i = 0; i < parameterList.Count(); i++) {
        if (parameterList.GetDirection(i) == 6) {
          props.SetAt("elementmap:name", parameterList.GetName(i), index);
          props.SetAt("elementmap:path", repeatPath + "/" + parameterList.GetName(i), index);
          index++;
        }
      }
      props.Set("repeatpath", repeatPath);
      props.Set("other:getallrepeatelementtags", "false");
      return true;
    }
  }
}
