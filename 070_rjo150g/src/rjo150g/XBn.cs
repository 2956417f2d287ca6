namespace rjo150g {
 internal class XBn : XoW, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]'"
   + " desc='Retrieves the link required for S3.'>"

   + "<ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc />"

   + "<input name=sharedkey   desc='The shared key used to access Amazon.' required=true />"
   + "<input name=accesskey   desc='The access key used to access Amazon.' required=true />"
   + "<input name=bucket      desc='The bucket used to access Amazon.' required=true />"
   + "<input name=path        desc='The path within the bucket for your Amazon account.' required=true />"

   + "<output desc='The link required for S3.'/>"
   + "</rsb:info>";
   return info;
  }

  /**
   * Formatter method.
   *
   * @param attrValue original value which needs to be formatted
   * @param paramValue an array of all the passed in parameters
   * @return formatted value
   */
  public override string Lh(string attrValue, string[] paramValue) {
   string outs;
   // All four parameters are required, and this error uses a fixed name instead of the function's
   // own name.
   if(paramValue.Length < 4) {
    throw new XHa("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
   }

   // The parts are joined without any encoding, so the path and keys appear in the link exactly as
   // given.
   outs = "s3://"+paramValue[2]+".s3.amazonaws.com/"+paramValue[3]+"?SharedKey="+paramValue[0]+"&AccessKey="+paramValue[1];

   return outs;
  }
 }
}
