/*
 * Hashes the attribute value with a SHA-2 algorithm named by the first parameter, SHA-256 by
 * default, through the inherited Juk.i. Only when a second parameter exists and LA.Gh does not
 * flag the first is the array that LA.NO builds from the parameters and 1 passed on. Otherwise
 * Juk.i gets an empty array. Any exception becomes an RSBException naming the requested algorithm.
 */
namespace dwo240f {

internal class Jru :
  dwo240f.Juk, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | sha2hash([algorithm][,encodetobase64])]' desc='Computes the SHA-2 hash of the attribute value.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='algorithm' desc='The algorithm name of the sha2 function. Default is SHA-256.' values='SHA-256, SHA-384, SHA-512' def='SHA-256' /><input name='encodetobase64' desc='The optional boolean value that specifies whether to convert the result into a base 64 encoded string. Default is true.' values='true, false' def='true' /><output desc='The base 64 encoded SHA2 hash.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    string algorithm = null;
    string result;
    try {
      if((parameters.Length > 1) && 
        !dwo240f.LA.Gh(parameters[0])) {
        algorithm = parameters[0];
        string hash =
          this.i(value, 
            dwo240f.LA.NO(parameters, 1), 
            algorithm);
        result = hash;
      }
      else if(parameters.Length > 0) {
        // This branch also handles two or more parameters whose first LA.Gh flags, and that first
        // value is still passed as the algorithm name.
        algorithm = parameters[0];
        string hash =
          this.i(value, 
            new string[0], 
            parameters[0]);
        result = hash;
      }
      else {
        string hash =
          this.i(value, 
            new string[0], 
            "SHA-256");
        result = hash;
      }
    }
    catch(System.Exception) {
      // In the default branch algorithm is still null, so the message shows empty brackets.
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this),
        "The algorithm [" + algorithm +
        "] is not supported.");
    }

    return result;
  }

  public Jru() {
  }
}

}
