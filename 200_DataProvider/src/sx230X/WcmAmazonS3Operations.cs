/*
 * Registers operation types and provider settings, and supplies S3 request helpers for region
 * lookup, URL building, percent-encoding and signing. Wcs's static constructor maps operation
 * names to types. WYE.W and WYE.s resolve the region, running the WYc location request when a
 * lookup is needed, and leave Region and an authtoken in the settings. WYE.u and WYE.s(RF, ...)
 * prepare a request with either a security-token URL or a signature from CreateSignature, and WcZ
 * builds lU exceptions through UI.m.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlTypes;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using sx230X;

namespace sx230X {
  internal class Wcs {
    /// <summary>
    /// Operation types executed by this provider, by operation name.
    /// </summary>
    public static dop<string, Type> J = new dop<string, Type>();
    public static dop<string, Type> Q = null;

    public static EZR eaq = new EZR();

    /// <summary>
    /// Runs once before Wcs is first used, so J holds all five mappings before any lookup; the keys
    /// are upper-case operation names.
    /// </summary>
    static Wcs() {
      eaq.o(EZp.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" });
      eaq.o(EZp.Features, EIT.bzf);
      eaq.o(EZp.ExceptionType, typeof(WcI));

      J.yJ("MELMETRO.AMAZONS3ADOOPS.EXECUTEOPERATION", typeof(WcR));
      J.yJ("MELMETRO.AMAZONS3ADOOPS.SELECT", typeof(WcQ));
      J.yJ("MELMETRO.AMAZONS3ADOOPS.INSERT", typeof(Wcp));
      J.yJ("MELMETRO.AMAZONS3ADOOPS.DELETE", typeof(Wcg));
      J.yJ("MELMETRO.AMAZONS3ADOOPS.TESTCONNECTION", typeof(Wcm));
    }

    internal static ac m(Ja db, EZI state) {
      ac item = TJd.Q(db, state, null);
      return new ZR(db, item, new TvB());
    }
  }

  internal class WcK {
  }

  internal class WcZ : x {
    private dop<string, string> messages;

    /// <summary>
    /// Private; the only instance is the static field below.
    /// </summary>
    private WcZ() {
      messages = new dop<string, string>();
      messages.yJ("Column {0} is required", "");
      messages.yJ("Operator {0} not supported", "");
    }

    private static WcZ instance = new WcZ();

    /// <summary>
    /// Returns the exception instead of throwing it; callers write throw WcZ.Q(...).
    /// </summary>
    public static lU Q(string code, string message, params object[] args)
    {
      return UI.m(WcZ.instance, code, message, args);
    }

    /// <summary>
    /// The messages table is consulted only when context equals UI.A; any other context returns the
    /// input unchanged.
    /// </summary>
    public string A(string context, string input)
    {
      string result = input;
      bool flag = context.Equals(UI.A);
      if (flag)
      {
        string localized = this.messages.v(input);
        bool flag2 = !Ba.ik(localized);
        if (flag2)
        {
          result = localized;
        }
      }
      return result;
    }
  }

  /// <summary>
  /// AmazonS3 global configuration settings.
  /// </summary>
  internal class WYx : TIa {
    public override bool KH()
    {
      return true;
    }
    /// <summary>
    /// Copies settings stored under their internal names to their public names.
    /// </summary>
    public override void FJ(Txg root)
    {
      // When h is false, the base FJ runs and no names are copied.
      if (!this.h)
      {
        base.FJ(root);
        return;
      };
      EZo[] settings = E.h();
      for (int i = 0; i < settings.Length; i++)
      {
        EZo setting = settings[i];
        string internalName = setting.SM("other:internalname");
        // Settings with no internal name, or one that Ba.nB matches to their own name, are
        // skipped; for the rest, root.BO gets the lower-cased public name and root.MA of the
        // internal name.
        bool flag = Ba.ik(internalName) || Ba.nB(internalName, setting.X());
        if (!flag)
        {
          root.BO(setting.X().ToLower(), root.MA(internalName));
        }
      }
    }
  }

  internal class WYE {
    /// <summary>
    /// Generates the authentication signature to pass to the server using the connection settings,
    /// the request time, the query arguments and the request headers.
    /// </summary>
    private static string CreateSignature(Txg global, la time, string activeTable, EoZ<BU> args, dop<string, string> headers)
    {
      int service = Ba.nu(global.MA("ServiceProvider"), 0);
      string region = global.MA("Region");
      // With no Region the signature uses us-east-1; a given region is replaced by TvN.Q(region)
      // when Ba.ik holds for TvN.j(region), the same step WYE.s and the signing method below
      // apply.
      bool flag = Ba.ik(global.MA("Region"));
      if (flag)
      {
        region = "us-east-1";
      }
      else
      {
        flag = Ba.ik(TvN.j(region));
        if (flag)
        {
          region = TvN.Q(region);
        }
      }
      string bucket = global.MA("bucket");
      string key = global.MA("object");
      string customURL = global.MA("CustomURL");
      string accessKey = global.MA("AccessKey");
      string secretKey = global.MA("SecretKey");
      string payload = global.MA("Payload");
      string securityToken = global.MA("SecurityToken");
      flag = Ba.ik(payload);
      if (flag)
      {
        payload = "";
      }
      // For the bucketslocation table the resource argument is location and the key is dropped, so
      // the signed URL has no object part; other tables use Ba.nt of apiTableName and the table.
      flag = Ba.nB(activeTable, "bucketslocation");
      string resource;
      if (flag)
      {
        resource = "location";
        key = null;
      }
      else
      {
        resource = Ba.nt(global.MA("apiTableName"), activeTable);
      }
      // x-amz-date and x-amz-content-sha256 from TvN.v(payload) are always signed, plus the
      // security token when set and every caller header.
      TTd signedHeaders = new TTd();
      signedHeaders.P("x-amz-date", time.qT(""));
      signedHeaders.P("x-amz-content-sha256", TvN.v(payload));
      flag = !Ba.ik(securityToken);
      if (flag)
      {
        signedHeaders.P("x-amz-security-token", securityToken);
      }
      flag = (headers != null && headers.g() > 0);
      if (flag)
      {
        TdK names = headers.C();
        while (names.Fw())
        {
          string name = (string)names.FN();
          string value = headers.v(name);
          signedHeaders.P(name, value);
        }
      }
      bool useVirtualHosting = Ba.nv(global.MA("usevirtualhosting"), true);
      flag = (args == null);
      if (flag)
      {
        args = new EoZ<BU>();
      }
      // When the caller passed a list, that list itself gains the resource entry.
      args.Add(new BU(resource, ""));
      string url = WYE.h(region, bucket, key, customURL, args, service, useVirtualHosting);
      global.BO("url", url);
      return TvN.W("s3", accessKey, secretKey, time, region, Ba.nt(global.MA("AwsMethod"), "get"), url, payload, signedHeaders);
    }

    internal static string h(string region, string bucket, string key, string customURL, EoZ<BU> arguments, int service, bool useVirtualHosting)
    {
      // An empty key becomes empty; otherwise the key and the bucket are percent-encoded.
      bool flag = Ba.ik(key);
      if (flag)
      {
        key = "";
      }
      else
      {
        key = WYE.UrlEncode(key);
      }
      bucket = WYE.UrlEncode(bucket);
      string host = WYE.E(region, customURL, service);
      flag = (service != 255);
      if (flag)
      {
        flag = useVirtualHosting;
        if (flag)
        {
          host = bucket + "." + host;
        }
        host = "https://" + host;
      }
      string url;
      flag = useVirtualHosting;
      if (flag)
      {
        url = host + key;
      }
      else
      {
        url = host + bucket + "/" + key;
      }
      flag = (arguments != null);
      if (flag)
      {
        url += pp.AK(arguments);
      }
      return url;
    }

    /// <summary>
    /// Each UTF-8 byte outside letters, digits and !-_.*'/~ becomes % plus its upper-case hex, e.g.
    /// 'a b/c' gives 'a%20b/c' and é gives %C3%A9; '/' is left as is.
    /// </summary>
    private static string UrlEncode(string value)
    {
      byte[] array = null;
      array = System.Text.Encoding.UTF8.GetBytes(value);
      TTJ builder = new TTJ();
      bool flag = array != null;
      if (flag)
      {
        for (int i = 0; i < array.Length; i++)
        {
          byte b = array[i];
          char ch = (char)b;
          flag = ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!-_.*'/~".IndexOf(ch) < 0);
          if (flag)
          {
            builder.MG("%" + System.Convert.ToString(b > 0 ? b : b + 256, 16).ToUpper());
          }
          else
          {
            builder.MG(ch);
          }
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// Builds the service host for the given region and service provider, or returns the custom URL.
    /// </summary>
    public static string E(string region, string customURL, int service)
    {
      // Service 255 returns customURL untouched, service 0 gives s3.<TvN.b(region)>/, service 3
      // gives s3.<region> followed by the domain in the code, and any other value returns just s3.
      TTJ builder = new TTJ("s3.");
      bool flag = service == 255;
      string result;
      if (flag)
      {
        result = customURL;
      }
      else
      {
        flag = (service == 0);
        if (flag)
        {
          builder.MG(TvN.b(region)).MG("/");
        }
        else
        {
          flag = (service == 3);
          if (flag)
          {
            builder.MG(region).MG(".wasabisys.com/");
          }
        }
        result = builder.ToString();
      }
      return result;
    }

    internal static string b(Txg global, string activeTable, la time)
    {
      // Signs with no extra query arguments or headers.
      string result = WYE.b(global, time, activeTable, null, null);
      return result;
    }

    internal static string b(Txg global, la time, string activeTable, EoZ<BU> args, dop<string, string> headers)
    {
      string result;
      try
      {
        result = WYE.CreateSignature(global, time, activeTable, args, headers);
      }
      catch (System.Exception)
      {
        // Any failure while signing becomes a 500 lU with a fixed message, and the original
        // exception is not attached.
        throw WcZ.Q("500", "Unable to generate signature for authentication.", new object[0]);
      }
      return result;
    }

    public static string W(dKl ds, Txg global)
    {
      // Looks up the region only when b(ds) finds the connection in its default case.
      return WYE.s(ds, global, false);
    }

    public static string s(dKl operation, Txg settings, bool lookupRegion)
    {
      la time = WYE.GetRequestTime(operation);
      string region = WYE.s(operation);
      bool isDefaultRegion = WYE.b(operation);
      string token;
      // A lookup signs a bucketslocation request, runs WYc with that date and token, and takes
      // column _ of the first row; no rows or an empty value give us-east-1.
      bool flag = lookupRegion || isDefaultRegion;
      if (flag)
      {
        settings.BO("requesttype", "get");
        settings.BO("repeatelementxpath", "/LocationConstraint");
        token = WYE.b(settings, "bucketslocation", time);
        settings.BO("authtoken", token);
        string url = settings.MA("url");
        settings.BO("x-amz-date", time.qT(""));
        settings.BO("url", url);
        Txg[] rows = operation.OJ(new WYc(), settings);
        region = ((rows.Length > 0) ? rows[0].MA("_") : "us-east-1");
        bool flag3 = Ba.ik(region);
        if (flag3)
        {
          region = "us-east-1";
        }
      }
      bool flag4 = Ba.ik(TvN.j(region));
      if (flag4)
      {
        region = TvN.Q(region);
      }
      settings.BO("Region", region);
      // The settings are signed again with the final Region, which CreateSignature reads, so the
      // authtoken matches the returned region.
      token = WYE.b(settings, "bucketslocation", time);
      settings.BO("authtoken", token);
      return region;
    }

    public static bool b(dKl operation)
    {
      RF connection = (RF)operation.UF("connection");
      string region = connection.Nx("Region");
      string awsRegion = connection.Nx("AWSRegion");
      // True only when Region is empty and Ba.nB matches AWSRegion to NORTHERNVIRGINIA.
      bool result = (Ba.ik(region) && Ba.nB(awsRegion, "NORTHERNVIRGINIA"));
      return result;
    }

    public static string s(dKl operation)
    {
      RF connection = (RF)operation.UF("connection");
      string region = connection.Nx("Region");
      string awsRegion = connection.Nx("AWSRegion");
      string result = TvN.Q(Ba.nt(region, awsRegion));
      return result;
    }
    /// <summary>
    /// Signs the operation with authentication information using the connection properties.
    /// </summary>
    public static void u(RF connection, Txg operation, string activeTable)
    {
      WYE.s(connection, operation, activeTable, null, null);
    }

    private static la GetRequestTime(dKl operation)
    {
      RF connection = (RF)operation.UF("connection");
      la result = WYE.GetRequestTime(connection);
      return result;
    }

    private static la GetRequestTime(RF connection)
    {
      // A non-empty InjectTimeAuth property supplies the request time through la.a; otherwise
      // la.k() is used.
      string value = connection.Nx("InjectTimeAuth");
      la result;
      bool flag = !Ba.ik(value);
      if (flag)
      {
        result = la.a(value);
      }
      else
      {
        result = la.k();
      }
      return result;
    }

    public static void s(RF connection, Txg operation, string activeTable, EoZ<BU> inputArguments, dop<string, string> headers)
    {
      la time = WYE.GetRequestTime(connection);
      string customUrl = operation.MA("CustomURL");
      int service = Ba.nu(operation.MA("ServiceProvider"), 0);
      bool useVirtualHosting = Ba.nv(operation.MA("usevirtualhosting"), true);
      string key = operation.MA("object");
      string bucket = operation.MA("bucket");
      string apiTableName = operation.MA("apiTableName");
      string region = operation.MA("Region");
      bool flag = Ba.ik(TvN.j(region));
      if (flag)
      {
        region = TvN.Q(region);
      }
      operation.BO("Region", region);
      // With a SecurityToken and WEh.s false, no authtoken is made: the apiTableName argument is
      // added, the token goes to x-amz-security-token and a fresh URL is built. Otherwise a
      // signature is stored as authtoken. Both paths set x-amz-date from the same time value.
      flag = (Ba.ik(operation.MA("SecurityToken")) || WEh.s(connection));
      if (!flag)
      {
        flag = (inputArguments == null);
        if (flag)
        {
          inputArguments = new EoZ<BU>();
        }
        // When the caller passed a list, that list itself gains this entry.
        inputArguments.Add(new BU(apiTableName, ""));
        operation.BO("x-amz-security-token", operation.MA("SecurityToken"));
        operation.BO("url", WYE.h(region, bucket, key, customUrl, inputArguments, service, useVirtualHosting));
      }
      else
      {
        string token = WYE.b(operation, time, activeTable, inputArguments, headers);
        operation.BO("authtoken", token);
      }
      operation.BO("x-amz-date", time.qT(""));
    }
  }
}
