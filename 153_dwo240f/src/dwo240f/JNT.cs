/*
 * Reports one detail of the running .NET environment, chosen by the first parameter, and ignores
 * the attribute value. Detail names are matched after lowercasing. An absent or unrecognized
 * detail, or one that LA.Gh flags, yields the fixed text .net.
 */
namespace dwo240f {

internal class JNT :
  dwo240f.JEI, 
  MelmeTro.RSBFormatter {

  public string Info() {
    string info = 
      "<rsb:info title='platform([detail])' desc='Returns various aspects of the current runtime.'><input name='detail' desc='The optional information sought about the platform. If detail is not specified, Java or .NET is returned. The allowed values are osname, osversion, version, username.' values='osname, osversion, version, username'/><output desc='The platform information.'/></rsb:info>";
    return info;
  }

  public override string Format(string value, string[] parameters) {
    string result = "";
    if(parameters.Length < 1) {
      result = ".net";
    }
    else {
      string detail = parameters[0];
      if(
        dwo240f.LA.Gh(detail)) {
        result = ".net";
      }
      else {
        detail = 
          detail.ToLower();

        if(detail.Equals(
          "version")) {
          // Environment.Version is the common language runtime version, not the operating system's
          // version.
          result = 
            System.Environment.Version.ToString();
        }
        else if(
          detail.Equals(
            "osversion")) {
          result = 
            System.Environment.OSVersion.Version.ToString();
        }
        else if(detail.Equals(
          "osname")) {
          // Platform is an enum, so this returns a member name such as Win32NT or Unix.
          result = 
            System.Environment.OSVersion.Platform.ToString();
        }
        else if(
          detail.Equals(
            "username")) {
          result = 
            System.Environment.UserName;
        }
        else if(
          detail.Equals(
            "majorversion")) {
          // majorversion returns only the major part of the runtime version, for example 4 from
          // 4.0.30319.42000.
          result =
            System.Environment.Version.Major.ToString();
        }
        else {
          result = ".net";
        }
      }
    }

    return result;
  }

  public JNT() {
  }
}

}
