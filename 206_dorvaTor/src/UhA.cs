/*
 * Reports a detail of the running platform, chosen by the first parameter. It returns ".net" when
 * the parameter is missing, fails the Uni.MB check, or names no known detail.
 */
using System;

namespace dorvaTor {
  class UhA : UnP, Al {
    public string YB() {
      return @"<rsb:info title='platform([detail])' desc='Returns various aspects of the current runtime.'><input name='detail' desc='The optional information sought about the platform. If detail is not specified, Java or .NET is returned. The allowed values are osname, osversion, version, username.' values='osname, osversion, version, username'/><output desc='The platform information.'/></rsb:info>";
    }
    
    public override string Ge(string input, string[] parameters) {
      string ret = "";
      
      if (parameters.Length < 1) {
        ret = ".net";
      } else {
      		string detail = parameters[0];
      		
      		if (Uni.MB(detail)) {
      			ret = ".net";
      		}
      		else {
	      	// The detail name is lowercased, so "OSName" and "osname" match alike; "majorversion"
	      	// is also accepted although the descriptor does not list it.
	      	string versionStr = detail.ToLower();
	      	if (versionStr.Equals("version")) {
	        	ret = Environment.Version.ToString();
	        } else if (versionStr.Equals("osversion")) {
	        	ret = Environment.OSVersion.Version.ToString();
	        } else if (versionStr.Equals("osname")) {
	          // Platform gives the PlatformID enum name, for example "Win32NT", while Version
	          // gives the common language runtime version.
	          ret = Environment.OSVersion.Platform.ToString();
	        } else if (versionStr.Equals("username")) {
	        	ret = Environment.UserName;
	        } else if (versionStr.Equals("majorversion")) {
	        	ret = Environment.Version.Major.ToString();
	        } else {
	        	ret = ".net";
	        }
	       }
      }

      return ret;
    }
  }
}
