/*
 * Runs the client side of a SCRAM exchange in three calls that must come in order. Y builds the
 * first message, c answers the server's first message with a proof, and N checks the server's
 * final signature. authMessage collects three parts joined by commas: the client-first text
 * without its gs2 header, the server-first text, and the client-final text without the proof. Both
 * the proof and the server check sign it. clientNonce and saltedPassword carry state from Y to c
 * and from c to N, and TeJ supplies the Lv and Ry steps.
 */
using System;
using System.Data.CData.Client;
using System.Security.Cryptography;

using static System.Data.CData.Client.NW;

namespace frp230P
{
  internal abstract class Tee{

    private readonly string gs2Header = "n,,";
    private readonly string clientFirstFormat = "n={0},r={1}";
    private readonly String clientFinalFormat = "c={0},r={1}";
    private readonly string proofFormat = "p={0}";

    private readonly TTK authMessage = new TTK();
    private readonly string charset;

    private string clientNonce = null;
    private byte[] saltedPassword = null;


    protected internal Tee(string charset)
    {
      this.charset = charset;
    }

    private byte[] PasswordBytes(string pwd)
    {
      byte[] bytes = this.o(pwd);
      return bytes;
    }

    private string EscapeName(string v)
    {
      if (v == null) v = "";
      // String.Replace returns a new string; "=" is escaped first so the "=2C" sequences stay
      // intact.
      v = v.Replace("=", "=3D");
      v = v.Replace(",", "=2C");
      
      // Example: a,b=c becomes a=2Cb=3Dc.
      string escaped = v;
      return escaped;
    }

    private byte[] Xor(byte[] target, byte[] mask)
    {
      // Works in place on target, which is also returned; mask must be at least as long.
      int ps = 0;
      while (ps < target.Length)
      {
        target[ps] ^= mask[ps];
        ps++;
      }
        

      byte[] result = target;
      return result;
    }

    private byte[] Hi(byte[] password, byte[] salt, int iterations)
    {

      // The first input is RKH.Xo of the salt and the bytes 0,0,0,1. Each iteration feeds the
      // previous Ry output back in and XORs it into a 32-byte accumulator.
      byte[] block = salt;
      block = RKH.Xo(block, new byte[] { 0, 0, 0, 1 });
      byte[] result = new byte[32];
      
      for (int l = 1; l <= iterations; l++)
      {
        block = this.Ry(password, block);
        result = this.Xor(result, block);
      }
      

      byte[] salted = result;
      return salted;
    }


    private string ClientProof(int iterations, string pwd, string salt)
    {
      // saltedPassword is kept for ServerSignature when N runs.
      saltedPassword = this.Hi(PasswordBytes(pwd), LY(salt), iterations);
      byte[] clientKey = this.Ry(saltedPassword, this.o("Client Key"));

      byte[] storedKey = this.Lv(clientKey);

      // authMessage must already hold all three parts, so c appends the client-final text before
      // calling this.
      byte[] message = this.o(authMessage.ToString());
      byte[] signature = this.Ry(storedKey, message);
      byte[] proof = this.Xor(clientKey, signature);

      string encoded = LV(proof);
      return encoded;
    }

    private string ServerSignature()
    {
      byte[] serverKey = this.Ry(saltedPassword, this.o("Server Key"));
      byte[] signature = this.Ry(serverKey, this.o(authMessage.ToString()));

      string encoded = LV(signature);
      return encoded;
    }

    private string Nonce()
    {

      if (clientNonce == null)
      {
        // Length is TIN.p() modulo 32, made positive and raised to at least 3, giving 3 to 31
        // random bytes. The result is cached, so c checks the server nonce against the same value.
        int nonceSize = (int)TIN.p() % 32;
        if (nonceSize < 0)
          nonceSize = -nonceSize;

        if (nonceSize < 3)
          nonceSize = 3;

        byte[] bytes = new byte[nonceSize];
        using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        {
          random.GetBytes(bytes);
        }
        clientNonce = LV(bytes);
      }
      string nonce = clientNonce;
      return nonce;
    }

    protected internal byte[] o(string v)
    {
      try
      {
        return System.Text.Encoding.GetEncoding(charset).GetBytes(v);
      }
      catch (Exception)
      {
        throw;
      }
    }

    protected internal string h(byte[] v)
    {
      string text = System.Text.Encoding.GetEncoding(charset).GetString(v);

      string result = text;
      return result;
    }

    private Idc<string, string> ParseAttributes(string str)
    {
      Idc<string, string> attributes = new Idc<string, string>();

      string[] parts = VH(str, ",");
      
      foreach(string el in parts)
      {
          string key = TTa.N(el, 0, 1);
          string value = TTa.F(el, 2);
          attributes.Kq(key, value);
      }

      Idc<string, string> result = attributes;
      return result;
    }
    #region Public interface

    public byte[] Y(string user)
    {

      user = EscapeName(user);

      string nonce = Nonce();

      TTK message = new TTK(gs2Header);
      string clientFirst = xu(clientFirstFormat, new string[] { user, nonce });

      message.tA(clientFirst);

      // Only the bare part is signed, without the "n,," header.
      authMessage.tA(clientFirst).tA(",");

      byte[] bytes = this.o(message.ToString());

      return bytes;
    }


    public byte[] c(byte[] msg, string passwd)
    {
      string str = h(msg);
      Idc<string, string> attributes = ParseAttributes(str);

      authMessage.tA(str).tA(",");

      string nonce = Nonce();
      string serverNonce = attributes.l("r");

      // The server nonce must extend the client nonce; otherwise the exchange stops.
      if (!serverNonce.StartsWith(nonce))
      {
        throw new Exception("Broken SASL messaging");
      }

      int iterations = int.Parse(attributes.l("i"));

      string clientFinal = xu(clientFinalFormat, new string[] { CZ(gs2Header), serverNonce });

      // Appended before the proof is computed, because the proof signs the full authMessage.
      authMessage.tA(clientFinal);
      string proof = ClientProof(iterations, passwd, attributes.l("s"));

      TTK message = new TTK();
      message.tA(clientFinal);
      message.tA(",").tA(xu(proofFormat, new string[] { proof }));

      string text = message.ToString();

      byte[] bytes = this.o(text);

      return bytes;
    }

    public void N(byte[] arr)
    {
      string text = h(arr);
      Idc<string, string> attributes = ParseAttributes(text);

      // An "e" attribute is thrown with its text as the message.
      if (attributes.ContainsKey("e"))
      {
        throw new Exception(attributes.l("e"));
      }

      string verifier = attributes.l("v");


      string expected = ServerSignature();
      // The exchange fails when NW.CL(verifier) holds or when ub does not match it against the
      // expected signature.
      if (NW.CL(verifier) || !ub(verifier, expected))
      {
        throw new Exception("Cannot authenticate server");
      }
    }

    #endregion

    #region Abstract method
    public abstract string vD();

    protected internal abstract byte[] Lv(byte[] bytes);

    protected internal abstract byte[] Ry(byte[] value, byte[] key);
    #endregion

    #region Factory
    public static Tee T(string mechanism, string charset)
    {
      // Only SCRAM-SHA-256 is accepted; any other mechanism throws.
      if (TTa.T(mechanism, "SCRAM-SHA-256"))
      {
        Tee context = new TeJ(charset);
        return context;
      }
      else throw new Exception("Not supported SCRAM");
    }
    #endregion

  }

  internal sealed class TeJ : Tee{

    protected internal TeJ(string charset)
        : base(charset)
    {
    }
        
    protected internal override byte[] Lv(byte[] bytes)
    {
      // Lv passes the algorithm name "SHA256", and Ry below passes "HMACSHA256".
      byte[] hash = ed.r("SHA256", bytes);

      return hash;
    }

    protected internal override byte[] Ry(byte[] value, byte[] key)
    {
      byte[] mac = ed.k("HMACSHA256", value, key);

      return mac;
    }

    public override string vD()
    {
      string name = "SCRAM-SHA-256";
      
      return name;
    }
  }
}
