/*
 * Formatter that reports facts about the running .NET environment, chosen by a keyword in the
 * first parameter. Lh returns ".net" when there is no parameter, when Xor.Xk reports true for it,
 * or when the keyword is unrecognized. Known keywords are answered from System.Environment.
 */
using System;

namespace rjo150g {

 internal class Xuj : XoW, jr {
  
  /**
   * melmetro function metadata.
   */
  public string xM() {
   string info = "<rsb:info title='platform' desc='Returns various aspects of the current runtime.'>"
   + "<input name='detail' desc='The information sought about the platform. If detail is not specified, Java or .NET is returned.' values='osname, osversion, version, username'/>"
   + "<output desc='The platform information.'/>"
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
   string detail = "";
   string outs;
   // With no parameter, the answer is simply ".net".
   if(paramValue.Length < 1) {
    detail = ".net";
    outs = detail;
    return outs;
   }

   detail = paramValue[0];
   if(Xor.Xk(detail)) {
    detail = ".net";
    outs = detail;
    return outs;
   }

   // Lowercasing makes keyword matching case-insensitive.
   detail = detail.ToLower();
   if(detail.Equals("version")) {
    // Environment.Version is the runtime's version, formatted as dotted numbers.
    detail = Environment.Version.ToString();
   } else if(detail.Equals("osversion")) {
    detail = Environment.OSVersion.Version.ToString();
   } else if(detail.Equals("osname")) {
    // This is the PlatformID enum name, such as Win32NT or Unix, rather than a marketing name.
    detail = Environment.OSVersion.Platform.ToString();
   } else if(detail.Equals("username")) {
    detail = Environment.UserName;
   } else if(detail.Equals("majorversion")) {
    // "majorversion" is accepted even though the metadata's values list omits it.
    detail = Environment.Version.Major.ToString();
   } else {
    // An unknown keyword falls back to ".net" instead of raising an error.
    detail = ".net";
   }
   outs = detail;
   return outs;
  }
 }
}
