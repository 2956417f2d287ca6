/*
 * Fills, once in the static constructor, the registry cgs that maps six uppercase operation keys
 * to PjY, PjU, Pja, PjM, Pjg and Pjd. The constructor also adds three entries to T and passes a
 * new PjQ to Xa.i.
 */
using System;
using EvdeFen.Dataflow;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


namespace brarenex {
  internal class PjE {
    public static bool w = false;
    public static bool M = false;

    public static string[] S = new string[0];
    public static string[] k = null;
    public static PMj<string, System.Type> cgs = new PMj<string, System.Type>();

    public static PMj<string, System.Type> cgt = null;

    public static jL T;
    static PjE() {
      T = new jL();
      T.kf("UseOAuth=*");
      T.kf("XAuthProperties=User,Password");
      T.kf("HasEmbeddedOAuthToken=True");

      Xa.i(new PjQ());

      /* ADO style methods. */
      cgs.w("MELMETRO.EXCHANGEADOOPS.SELECT", typeof(PjY));
      cgs.w("MELMETRO.EXCHANGEADOOPS.ADD", typeof(PjU));
      cgs.w("MELMETRO.EXCHANGEADOOPS.UPDATE", typeof(Pja));
      cgs.w("MELMETRO.EXCHANGEADOOPS.DELETE", typeof(PjM));
      cgs.w("MELMETRO.EXCHANGEADOOPS.EXECUTEOPERATION", typeof(Pjg));
      cgs.w("MELMETRO.EXCHANGEADOOPS.TESTCONNECTION", typeof(Pjd));
    }
  }
}
