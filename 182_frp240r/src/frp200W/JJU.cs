using System;
using EvdeFen.Redshift;

namespace frp200W {
  internal sealed class JJU : JPZ<Jcl> {
    private int processId;
    private int secretKey;
    private Uxx<string[]> serverParameters;
    private bool isCancel;
    protected internal override JJy BR(Jcl request) {
      serverParameters = request.o();
      this.isCancel = request is Jco;
      JJy first;
      if (!this.isCancel) {
        first = new JxU();
      } else {
        first = new JxP(((Jco)request).F(), ((Jco)request).I());
      }
      return first;
    }
    protected internal override JJy yv(Jcl request, JJy message, JbI response) {
      if (response.UX().t(Jbx.D)) {
        // Only replies whose c() is false get an answer. The first true check among K, w, j and m
        // returns its message. If F is true, V() is stored through D and reading continues.
        // Otherwise, e returns Jxo, and if u() is also false the method is rejected.
        if (!((Jby)response).c()) {
          Jby authentication = (Jby)response;
          if (authentication.K()) {
            return new JxJ();
          }
          if (authentication.w()) {
            return new Jxx(authentication.V());
          }
          if (authentication.j()) {
            return new Jxb(authentication.V());
          }
          if (authentication.m()) {
            return new Jxl(authentication.V());
          }
          if (authentication.F()) {
            request.D(authentication.V());
          } else {
            if (authentication.e()) {
              return new Jxo(authentication.V());
            }
            if (!authentication.u()) {
              throw new System.Exception("Not supported authorization method");
            }
          }
        }
      } else if (response.UX().t(Jbx.f)) {
        processId = ((Jon)response).g();
        secretKey = ((Jon)response).r();
        request.K(processId);
        request.Y(secretKey);
      } else if (response.UX().t(Jbx.K)) {
        string name = ((JoU)response).RS();
        string value = ((JoU)response).RG();
        // The server's timezone setting is stored under the name servertimezone.
        if (bV.KL(name, "timezone")) {
          name = "servertimezone";
        }
        string[] pair = new string[2];
        pair[0] = name;
        pair[1] = value;
        serverParameters.Add(pair);
      } else if (response.UX().t(Jbx.j)) {
        return null;
      }
      // Returning JJy.U keeps the loop in JPZ.e reading, while null ends it.
      return this.isCancel ? null : JJy.U;
    }
    public override string ToString() {
      string b = "Handshake";
      return b;
    }
  }
}
