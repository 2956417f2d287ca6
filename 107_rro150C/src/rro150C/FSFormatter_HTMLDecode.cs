/*
 * Decodes HTML entities in the attribute value through Utils.decodeHtml and returns an empty
 * string when the value is null or empty, so the decoder never receives null.
 */
namespace rro150C {
  class FSFormatter_HTMLDecode : FSFormatter, iRIFormatterInformation {
    public string Get() {
      return  "<rsb:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'>"
                  + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
                  + "<output desc='The result of HTML decoding.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
      if (Utils.isNullOrEmpty(val)) {
        return "";
      }
      return Utils.decodeHtml(val);
    }
  }
}
