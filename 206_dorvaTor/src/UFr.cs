namespace dorvaTor {
  class UFr : UnP, Al {
    public string YB() {
      return @"<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required for S3.'><ns prefix=Miscellaneous    name=http://formatters.example/misc /><input name=sharedkey   desc='The shared key used to access Amazon.' required=true /><input name=accesskey   desc='The access key used to access Amazon.' required=true /><input name=bucket      desc='The bucket used to access Amazon.' required=true /><input name=path        desc='The path within the bucket for your Amazon account.' required=true /><output desc='The link required for S3.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
      // Fewer than four parameters throw UgQ before any value is read, so indexes 0 to 3 are
      // always present below.
      if (parameters.Length < 4)
         throw new UgQ("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
      string sharedKey = parameters[0];
      string accessKey = parameters[1];
      string bucket = parameters[2];
      string path = parameters[3];
      return "s3://" + bucket + ".s3.amazonaws.com/" + path + "?SharedKey=" + sharedKey + "&AccessKey=" + accessKey;
    }
  }
}
