/*
 * Passes the last result to the callback as a JWL item marked with PM(true), and does nothing when
 * no callback was given.
 */
using MelmeTro;

namespace dwo240f {
  internal sealed class JDE : gOu {
      private RSBCallback callback = null;
      public JDE(RSBCallback callback) {
        this.callback = callback;
      }
      public void Vh(JWW sw, JJY vLastResult) {
          if(callback != null) {
            JWL rbi = new JWL(vLastResult);
            rbi.PM(true);
            callback.FireItem((RSBItem)rbi);
          }

        return;
      }
    }
}
