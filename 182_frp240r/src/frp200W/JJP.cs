/*
 * Opens a secure-connection handshake. BR calls I() on the channel and sends Jxn, and yv inspects
 * the reply. If the reply is a JbZ whose F() is false, an exception is thrown; otherwise two setup
 * calls run on the request's be() object. Every reply ends the exchange.
 */
using System;
using EvdeFen.Redshift;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using EVDEFEN;

namespace frp200W {
  internal sealed class JJP : JPZ<Jcl> {
    protected internal override JJy yv(Jcl request, JJy message, JbI response) {
      if (response is JbZ) {
        if (!((JbZ)response).F()) {
          throw new System.Exception("Server declined secure connection");
        }
        request.b().be().c();
        request.b().be().H();
      }
      return null;
    }
    protected internal override JJy BR(Jcl request) {
      s().I();
      JJy first = new Jxn();
      return first;
    }
    public override string ToString() {
      string b = "Handshake with SSL";
      return b;
    }
  }
}
