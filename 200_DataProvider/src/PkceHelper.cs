/*
 * Creates PKCE code verifiers and challenges. When settings.sI equals 1, the method is S256 and
 * the challenge is StringUtil.Ik of the verifier's SHA-256 digest; otherwise the method is plain
 * and the challenge is the verifier itself.
 */
using System;

namespace DataProvider {
internal class PkceHelper {
   public static String CreateCodeVerifier(bool random) {
      // A false flag gives the same fixed verifier on every call.
      if(!random) {
         return "xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx";
      }
      SqlBuilder verifier = new SqlBuilder();
      // Five StringUtil.E results are appended; one that throws DetailedException is skipped, so
      // the verifier can come out shorter.
      for (int i = 0; i < 5; i++) {
        try {
           verifier.NM(StringUtil.E());
        }
        catch (DetailedException) {
        }
      }
      return verifier.ToString();
   }

  public static string GetChallengeMethod(RequestSigner connProps) {
      if(connProps.sI() == 1) {
         return "S256";
      }
      return "plain";
   }
  
   public static String ComputeCodeChallenge(RequestSigner connProps) {
      string codeVerifier = connProps.Oz();
      if(connProps.sI() == 1) {
            byte[] verifierBytes = StringUtil.xI(codeVerifier);
            byte[] digest = Cipher.s("SHA-256", verifierBytes);
            return StringUtil.Ik(digest);
      }
      return codeVerifier;
   }
}

}
