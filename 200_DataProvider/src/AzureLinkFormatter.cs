using System;
namespace DataProvider {
  /// <summary>
  /// azurelink(sharedkey, account, container, blob [, contenttype])
  /// </summary>
  internal class AzureLinkFormatter: BooleanFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[ rss:attr | azurelink(sharedkey, account, container, blob [, contenttype]) ]' desc='Retrieves the link required for Azure.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Azure.' required=true /><input name=account     desc='The account used to access Azure.' required=true /><input name=container   desc='The name of the container.' required=true /><input name=blob        desc='The name of the blob.' required=true /><input name=contenttype desc='The optional content type of the file.' /><output desc='The link required for Azure.'/></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      // Fewer than four parameters raises a DetailedException with the fixed key
      // "missingparameters". Parameters beyond the fifth are ignored.
      if(strParams.Length < 4){
        throw new DetailedException("missingparameters", "You must provide at least a shared key, account, container, and blob name in order to retrieve a link.");
      }
      // The parameter order is fixed: [0] key, [1] account, [2] container, [3] blob. Account,
      // container and blob are concatenated exactly as given, while the key and the content type
      // first pass through StringUtil.vH.
      string ret = "mscs://" + strParams[1] + ".blob.core.windows.net/" + strParams[2] + "/" + strParams[3] + "?SharedKey=" + StringUtil.vH(strParams[0]);
      if(strParams.Length > 4) {
        ret = (ret + ("&contentType=" + StringUtil.vH(strParams[4])));
      }
      return ret;
    }
  }
}
