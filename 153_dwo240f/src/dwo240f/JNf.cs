/*
 * Joins every value of a multi-valued attribute with a delimiter, which is a comma unless the
 * first parameter gives one. There is no base class here, and Format takes an array of values
 * instead of a single string. A null or empty array throws.
 */
namespace dwo240f {

internal class JNf :
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/><output desc='The concatenated values.'/></rsb:info>";
    return info;
  }

  public string Format(string[] values, string[] parameters) {
    if(values == null || 
      values.Length < 1) {
      throw new MelmeTro.RSBException(
        dwo240f.LA.hn((object)this), 
        "Attribute value is required.");
    }

    string delimiter = ",";
    if(
      parameters != null && 
      parameters.Length > 0) {
      delimiter = parameters[0];
    }

    string joined = "";
    for(int index=0; 
      index<values.Length; 
      index++) {
      // The delimiter goes between items only, so [a, b, c] with ; gives a;b;c, and a single value
      // comes back alone.
      joined = joined + 
        values[index] + (index == 
        (values.Length - 1) ? "" : 
          delimiter);
    }

    string result = joined;
    return result;
  }

  public JNf() {
  }
}

}
