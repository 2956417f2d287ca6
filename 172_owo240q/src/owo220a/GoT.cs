/*
 * Moves files to and from an Azure blob container through REST URLs built from baseUrl, the
 * resource path setting and the SAS token. Every public method first runs EnsureInitialized, which
 * sets the base URL and block id once and re-derives the cipher from the master key on every call.
 * An upload runs UploadBlock, CommitBlockList and SetMetadata in that order, and the three share
 * blockId and digest. A download fetches the blob, rebuilds the cipher from the blob's encryption
 * header, decrypts when one was found and writes the bytes under the local path.
 */
using System;
namespace owo220a
{

internal class GoT
{
  /// <summary>
  /// Created once per instance, so every upload through one instance stages and commits under the
  /// same block id.
  /// </summary>
  private string blockId;
  private string baseUrl;
  private string sasToken;
  private VWX settings;
  private int keySize;
  /// <summary>
  /// UploadBlock computes this before the commit and metadata requests send it, so those two calls
  /// must come after it.
  /// </summary>
  private string digest;
  private bool initialized = false;
  /// <summary>
  /// While non-null, content is encrypted on upload or decrypted on download. EnsureInitialized and
  /// LoadEncryptionMetadata both replace it.
  /// </summary>
  private GFX cipher = null;

  public GoT(VWX connectionSettings)
  {
    settings = connectionSettings;
  }

  /// <summary>
  /// Lists the container under the given prefix and returns true when xml.D() on the reply's Blobs
  /// element is nonzero. A reply without that element returns false.
  /// </summary>
  public bool j(string prefix)
  {
    EnsureInitialized();
    VCR url = new VCR();
    string resourcePath = settings.HH("_azureresourcepath");
    url.AT(baseUrl).AT("/").AT(resourcePath).AT("?").AT("restype=container&comp=list").AT("&prefix=").AT(IF.Uf(prefix, true)).AT("&").AT(sasToken);
    GV request = new GV(settings);
    request.SB("");
    request.Sj("none");
    request.GC(url.ToString());
    request.Z("application/xml");
    request.w("x-ms-version", "2016-05-31");
    request.w("x-ms-client-request-id", System.Guid.NewGuid().ToString());
    request.w("Connection", "keepalive");
    Vp connection = new Vp(request, true);
    int blobCount = 0;
    try
    {
      Gk reader = new Gk();
      string response = reader.I(connection);
      hmR xml = new hmR();
      xml.t(true);
      xml.uj(response);
      if (xml.ue("/EnumerationResults/Blobs"))
      {
        xml.x("/EnumerationResults/Blobs");
        blobCount = xml.D();
      }
    }
    finally
    {
      connection.D();
    }
    return blobCount != 0;
  }

  /// <summary>
  /// The order matters: the commit needs the staged block and the digest, and the metadata call
  /// follows the commit. IG errors pass through unchanged, and any other exception is wrapped in an
  /// Ad together with its text.
  /// </summary>
  public void j(string fileName, Um data)
  {
    EnsureInitialized();
    try
    {
      UploadBlock(fileName, data);
      CommitBlockList(fileName);
      SetMetadata(fileName);
    }
    catch (IG)
    {
      throw;
    }
    catch (System.Exception ex)
    {
      throw new Ad("CoreException", "Upload to azure failed. Error: " + IF.nW(ex), ex);
    }
  }

  /// <summary>
  /// The blob fetched is named by the _uploadobjectidentifier setting, not by localPath. Its
  /// directory is created when IF.q is false for it, and the method returns content.s() of the
  /// possibly decrypted content.
  /// </summary>
  public int w(string localPath)
  {
    EnsureInitialized();
    localPath = IF.s(localPath);
    string objectName = settings.HH("_uploadobjectidentifier");
    string masterKey = settings.HH("_querytagemasterkey");
    string targetPath = IF.s(localPath, objectName, true);
    Um content = this.DownloadBlob(objectName);
    // Drops any cipher built from the master key by EnsureInitialized, so content is decrypted
    // only when the blob itself carries x-ms-meta-encryptiondata.
    cipher = null;
    this.LoadEncryptionMetadata(objectName, masterKey);
    if (cipher != null)
    {
      content = cipher.I(content);
    }
    string directory = IF.Uc(targetPath);
    if (!IF.q(directory))
    {
      IF.h(directory);
    }
    RN.J(RB.O, content.I(), targetPath, 2, false, 0, content.s());
    int length = content.s();
    return length;
  }

  public bool D()
  {
    return cipher != null;
  }

  /// <summary>
  /// The URL parts are set only on the first call, but the key handling below runs on every call.
  /// </summary>
  private void EnsureInitialized()
  {
    if (!initialized)
    {
      this.blockId = System.Guid.NewGuid().ToString();
      string token = settings.HH("_azuresastoken");
      if (IF.Uq(token))
      {
        throw new Ad("CoreException", "The Anonymous credentials from Azure were not supported.");
      }
      // The token is later appended after "?" or "&", so a leading "?" is removed to avoid a
      // doubled separator.
      if (token.StartsWith("?"))
      {
        token = token.Substring(1);
      }
      sasToken = token;
      string account = settings.HH("_azurestorageaccount");
      string endpoint = settings.HH("_azureendpoint");
      this.baseUrl = IF.sf("https://{0}.{1}", account, endpoint);
      initialized = true;
    }
    // Key bits are the byte count times 8. A 32-byte key gives 256 and builds a cipher, while a
    // 40-byte key gives 320 and leaves keySize and cipher at their previous values.
    string masterKey = settings.HH("_querytagemasterkey");
    if (IF.Uq(masterKey))
    {
      keySize = 0;
      cipher = null;
    }
    else
    {
      byte[] keyBytes = IF.sz(masterKey);
      int keyBits = keyBytes.Length * 8;
      if ((keyBits > 0 && keyBits <= 256))
      {
        cipher = new GFX(masterKey);
        keySize = cipher.C();
      }
    }
  }

  private void UploadBlock(string fileName, Um data)
  {
    // The digest is taken from the data before encryption, so it describes the plaintext even when
    // an encrypted payload is sent.
    digest = IF.sr(FY.Um("SHA256", data.I()));
    VCR url = new VCR();
    string resourcePath = settings.HH("_azureresourcepath");
    url.AT(baseUrl).AT("/").AT(resourcePath).AT(IF.Ug(fileName)).AT("?").AT("blockid=").AT(IF.Uz(IF.sK(blockId))).AT("&").AT(sasToken).AT("&").AT("comp=block&api-version=2016-05-31");
    Um payload = data;
    // Encryption applies only when keySize is greater than 0 and at most 256, so a 256-bit key
    // uploads encrypted.
    if (keySize > 0 && keySize <= 256 && cipher != null)
    {
      payload = cipher.p(data);
    }
    GV request = new GV(settings);
    request.SB("");
    request.Sj("none");
    request.GC(url.ToString());
    request.Z("application/xml");
    request.w("x-ms-version", "2016-05-31");
    request.w("x-ms-client-request-id", System.Guid.NewGuid().ToString());
    request.w("Connection", "keepalive");
    Vp connection = new Vp(request, true);
    try
    {
      connection.L(payload.U());
      connection.o();
    }
    finally
    {
      connection.D();
    }
  }

  private Um DownloadBlob(string fileName)
  {
    VCR url = new VCR();
    string resourcePath = settings.HH("_azureresourcepath");
    url.AT(baseUrl).AT("/").AT(resourcePath).AT(IF.Ug(fileName)).AT("?").AT(sasToken);
    GV request = new GV(settings);
    request.SB("");
    request.Sj("none");
    request.GC(url.ToString());
    request.Z("application/xml");
    request.w("x-ms-version", "2016-05-31");
    request.w("x-ms-client-request-id", System.Guid.NewGuid().ToString());
    request.w("Connection", "keepalive");
    Gk reader = new Gk();
    Vp connection = new Vp(request, true);
    Um content;
    try
    {
      content = new Um(reader.y(connection, "GET"));
    }
    finally
    {
      connection.D();
    }
    return content;
  }

  /// <summary>
  /// Scans the reply headers for x-ms-meta-encryptiondata, matched through IF.Uj, and builds the
  /// cipher from the master key and that header's value. Without that header, cipher keeps whatever
  /// the caller left, which is null when called from w.
  /// </summary>
  private void LoadEncryptionMetadata(string fileName, string masterKey)
  {
    VCR url = new VCR();
    string resourcePath = settings.HH("_azureresourcepath");
    url.AT(baseUrl).AT("/").AT(resourcePath).AT(IF.Ug(fileName)).AT("?").AT(sasToken);
    GV request = new GV(settings);
    request.SB("");
    request.Sj("none");
    request.GC(url.ToString());
    request.Z("application/xml");
    request.w("x-ms-version", "2016-05-31");
    request.w("x-ms-client-request-id", System.Guid.NewGuid().ToString());
    request.w("Connection", "keepalive");
    ExposeEncryptionHeader(request);
    Vp connection = new Vp(request, true);
    try
    {
      connection.q();
      VCN headers = connection.w();
      VCI headerNames = headers.I();
      while (headerNames.EK())
      {
        string headerName = (string)headerNames.EB();
        if (IF.Uj(headerName, "x-ms-meta-encryptiondata"))
        {
          string encryptionData = (string)headers.o(headerName);
          cipher = CreateCipher(masterKey, encryptionData);
        }
      }
    }
    finally
    {
      connection.D();
    }
  }

  /// <summary>
  /// Loads the header text and fixed options into a Vh and builds a GFX from them with the master
  /// key.
  /// </summary>
  private GFX CreateCipher(string masterKey, string encryptionData)
  {
    VG options = new Vh();
    options.s(encryptionData);
    options.l("StringProcessingOptions=3");
    options.U(true);
    options.l();
    GFX result = new GFX(masterKey, options);
    return result;
  }

  /// <summary>
  /// Commits the single block staged under blockId in an XML BlockList whose Latest entry is
  /// IF.sK(blockId). It sends the digest too, and the encryption data and material description only
  /// when IF.Uq is false for them.
  /// </summary>
  private void CommitBlockList(string fileName)
  {
    VCR url = new VCR();
    string resourcePath = settings.HH("_azureresourcepath");
    url.AT(baseUrl).AT("/").AT(resourcePath).AT(IF.Ug(fileName)).AT("?").AT(sasToken).AT("&comp=blocklist&api-version=2016-05-31");
    GV request = new GV(settings);
    request.GC(url.ToString());
    request.Z("application/xml");
    request.w("x-ms-version", "2016-05-31");
    request.w("x-ms-client-request-id", System.Guid.NewGuid().ToString());
    request.w("x-ms-meta-sfcdigest", digest);
    string encryptionData = BuildEncryptionData();
    if (!IF.Uq(encryptionData))
    {
      request.w("x-ms-meta-encryptiondata", BuildEncryptionData());
    }
    string materialDescription = this.BuildMaterialDescription();
    if (!IF.Uq(materialDescription))
    {
      request.w("x-ms-meta-matdesc", this.BuildMaterialDescription());
    }
    ExposeEncryptionHeader(request);
    Vp connection = new Vp(request, true);
    try
    {
      string body = IF.sK("<?xml version=\"1.0\" ?><BlockList><Latest>{0}</Latest></BlockList>", IF.sK(blockId));
      connection.e(body);
      connection.o();
    }
    finally
    {
      connection.D();
    }
  }

  private void SetMetadata(string fileName)
  {
    VCR url = new VCR();
    string resourcePath = settings.HH("_azureresourcepath");
    url.AT(baseUrl).AT("/").AT(resourcePath).AT(IF.Ug(fileName)).AT("?").AT(sasToken).AT("&comp=metadata&api-version=2016-05-31");
    GV request = new GV(settings);
    request.GC(url.ToString());
    request.Z("application/xml");
    request.w("x-ms-version", "2016-05-31");
    request.w("x-ms-client-request-id", System.Guid.NewGuid().ToString());
    request.w("x-ms-meta-sfcdigest", digest);
    string encryptionData = BuildEncryptionData();
    if (!IF.Uq(encryptionData))
    {
      request.w("x-ms-meta-encryptiondata", BuildEncryptionData());
    }
    string materialDescription = this.BuildMaterialDescription();
    if (!IF.Uq(materialDescription))
    {
      request.w("x-ms-meta-matdesc", this.BuildMaterialDescription());
    }
    ExposeEncryptionHeader(request);
    Vp connection = new Vp(request, true);
    try
    {
      connection.o();
    }
    finally
    {
      connection.D();
    }
  }

  /// <summary>
  /// Builds the descriptor as alternating name and value entries, with nested lists for
  /// WrappedContentKey, EncryptionAgent and KeyWrappingMetadata, and serializes it with Gom.q. With
  /// no cipher it returns an empty string, which keeps the entry off the request.
  /// </summary>
  private string BuildEncryptionData()
  {
    if (cipher != null)
    {
      VCL data = new VCL();
      data.Add("EncryptionMode");
      data.Add("FullBlob");
      VCL wrappedKey = new VCL();
      wrappedKey.Add("KeyId");
      wrappedKey.Add("symmKey1");
      wrappedKey.Add("EncryptedKey");
      wrappedKey.Add(cipher.v());
      wrappedKey.Add("Algorithm");
      wrappedKey.Add("AES_CBC_256");
      data.Add("WrappedContentKey");
      data.Add(wrappedKey);
      VCL agent = new VCL();
      agent.Add("Protocol");
      agent.Add("1.0");
      agent.Add("EncryptionAlgorithm");
      agent.Add("AES_CBC_256");
      data.Add("EncryptionAgent");
      data.Add(agent);
      data.Add("ContentEncryptionIV");
      data.Add(cipher.b());
      VCL wrappingMetadata = new VCL();
      wrappingMetadata.Add("EncryptionLibrary");
      wrappingMetadata.Add("Java 5.3.0");
      data.Add("KeyWrappingMetadata");
      data.Add(wrappingMetadata);
      string json = Gom.q(data);
      return json;
    }
    return "";
  }

  /// <summary>
  /// Returns null unless both the query id and smk id settings are non-empty. keySize is 0 when
  /// there is no master key, otherwise the cipher's C() value.
  /// </summary>
  private string BuildMaterialDescription()
  {
    if ((IF.Uq(settings.HH("_querystagequeryid")) || IF.Uq(settings.HH("_querystagesmkid"))) == false)
    {
      VCL data = new VCL();
      data.Add("queryId");
      data.Add(settings.HH("_querystagequeryid"));
      data.Add("smkId");
      data.Add(settings.HH("_querystagesmkid"));
      data.Add("keySize");
      data.Add("" + keySize);
      string json = Gom.q(data);
      return json;
    }
    return null;
  }

  /// <summary>
  /// Joins the request's Ci() names with commas, appends x-ms-meta-encryptiondata and passes the
  /// result to GA, then calls SR and GL. Callers run it before building their Vp from the request.
  /// </summary>
  private static void ExposeEncryptionHeader(GV request)
  {
    XEA<string> headers = request.Ci();
    string exposed = IF.sc(",", headers);
    request.GA(exposed + ",x-ms-meta-encryptiondata");
    request.SR(true);
    request.GL("x-ms-meta-encryptiondata");
  }
}

}
