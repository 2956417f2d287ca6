using QueryRewriting;
using System;

namespace QueryRewriting {
  /// <summary>
  /// An implementation of LogWriter that sends log messages to an underlying LogWriter.
  /// </summary>
  internal sealed class MaskingLogger : SoapClientBase {
    private StorageServiceBase xlog = null;
	private string maskValue = "";

    /// <summary>
    /// Constructs a new MaskingLogger that writes to lw.
    /// </summary>
    /// <param name="lw"> The LogWriter to write formatted log messages to. </param>
    public MaskingLogger(StorageServiceBase lw) : base(null, new object()) {
      // Copies its settings from the wrapped logger when one is given; with null, messages are
      // masked but then dropped.
      this.xlog = lw;
      if (xlog != null) {
        this.VVn(this.xlog.XX());
        this.fY(this.xlog.Hy());
      }
    }

    public void SetMaskValue(string sx) {
      this.maskValue = sx;
    }
	
	/// <summary>
	/// Masking applies only when a mask value is set and Hy() is true. Every occurrence becomes
	/// "******".
	/// </summary>
	protected internal override string MaskText(string str) {
      if(this.maskValue.Length > 0 && Hy()) {
      String res = str.Replace(maskValue, "******");
      return res;
    } else {
      return (str);
    }
  }

    public override void Log(int ll, string msg, string var) {

if(Hy()){
  // Both casings are listed because the search is case-sensitive.
  String[] secrets =  {"clientSecret","accessToken",
      "refreshToken","secretAccessKey","sessionToken","SecretAccessKey","SessionToken"};
  for (int j=0;j<secrets.Length;j++){
// For JSON, the quoted value after the key is replaced. Only the first occurrence of each key is
// masked.
if(msg.Contains("\"" + secrets[j] + "\":")){
  //this one looks like JSON
    String s="\"" + secrets[j] + "\":";
    int i=msg.IndexOf(s,  System.StringComparison.Ordinal);
    if(i<0)continue;
    // The value is assumed to be a quoted string; an unquoted value leads to the next quote later
    // in the message being masked.
    int j1=msg.IndexOf("\"",i+s.Length,  System.StringComparison.Ordinal);
    if(j1<0)continue;
    int j2=msg.IndexOf("\"",j1+1,  System.StringComparison.Ordinal);
    if(j2<0)continue;
    msg=msg.Substring(0,j1)+"******"+msg.Substring(j2);       
  } else if(msg.Contains("<" + secrets[j] + ">")){
    //this one looks like XML
    String s="<" + secrets[j] + ">";
    int i=msg.IndexOf(s,  System.StringComparison.Ordinal);
    if(i<0)continue;
    int j1=i+s.Length;
    // The search for the close tag starts one character past the content, so an empty or
    // one-character value is missed unless a later close tag exists.
    int j2=msg.IndexOf("</" + secrets[j] + ">",j1+1,  System.StringComparison.Ordinal);
    if(j2<0)continue;
    msg=msg.Substring(0,j1)+"******"+msg.Substring(j2);       
    }
  }
}
      if (xlog != null) {
        // Messages are sent with their source prefixed by "SSO".
        xlog.Ue(ll, msg, "SSO" + var);
      }
    }  
  }
}
