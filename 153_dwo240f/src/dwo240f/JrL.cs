/*
 * Builds an S3-style link from four required parameters, in the order shared key, access key,
 * bucket, path. The attribute value is ignored.
 */
using MelmeTro;

namespace dwo240f {

internal class JrL :
  dwo240f.JEI, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info =
      "<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Amazon.' required=true /><input name=accesskey   desc='The access key used to access Amazon.' required=true /><input name=bucket      desc='The bucket used to access Amazon.' required=true /><input name=path        desc='The path within the bucket for your Amazon account.' required=true /><output desc='The link required for S3.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    if(parameters.Length < 4) {
      throw new MelmeTro.RSBException(
        "missingparameters", 
        "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
    }

    // The bucket becomes the host prefix before the S3 domain and the path follows the slash. Both
    // keys are appended as the SharedKey and AccessKey query values, exactly as given.
    string result = "s3://"+parameters[2]+".s3.amazonaws.com/"+parameters[3]+"?SharedKey="+parameters[0]+"&AccessKey="+parameters[1];
    return result;
  }

  public JrL() {
  }
}

}
