using System;
using EvdeFen.Core;

#if  UNIX 
#else
using EvdeFen.Core.Security;
#endif

namespace owo240q {
  internal class RLT {
    private string blockId;
    private string baseUrl;
    private string sasQuery;
    private RGc connectionProps;
    private int keySize;
    private string contentHash;
    private fs logger;
    private bool initialized = false;
    private NBs encryptor = null;

    public RLT(RGc connection) {
      connectionProps = connection;
    }

    public bool b(string path) {
      // Generate the needed data to perform this request.
      Initialize();

      Ruv sas = new Ruv();
      string blobContainerName = connectionProps.xQ("_azureresourcepath");

      sas.xe(baseUrl).xe("/").xe(blobContainerName).xe("?")
          .xe("restype=container&comp=list")
          .xe("&").xe("prefix=").xe(JQ.IH(path, true))
          .xe("&").xe(sasQuery);

      RY req = new RY(connectionProps, logger);
      req.Pf("");
      req.PP("none");
      req.MY(sas.ToString());
      req.a("application/xml");
      req.J("x-ms-version", ApiVersion);
      req.J("x-ms-client-request-id", Guid.NewGuid().ToString());
      req.J("Connection", "keepalive");

      RO doOut = new RO(req, true);
      int count = 0;
      try {
        Rh urlConnection = new Rh();
        string response = urlConnection.E(doOut);

        OTO e = new OTO();
        e.m(true);

        e.oj(response);
        if (e.oF("/EnumerationResults/Blobs")) {
          e.om("/EnumerationResults/Blobs");
          count = e.u();
        }
      } finally {
        doOut.R();
      }
      return count != 0;
    }


    public void f(String path, byte[] data) {
      Initialize();

      try {
        if (keySize > 0 && keySize <= 256 && encryptor != null) {
          data = encryptor.u(data);
        }

        // Hash the file AFTER encryption
        contentHash = JQ.Wz(hk.tg("SHA256", data));

        PutBlock(path, data);
        PutBlockList(path);
        SetMetadata(path);
      } catch (pc) {
        throw;
      } catch (Exception e) {
        throw new fL("CoreException",
            "Upload to azure failed. Error: " + JQ.Pl(e), e);
      }
    }

    public void b(String path, Rmi data, string hashValue, Rzz cb) {
      Initialize();

      try {
        if (JQ.Wx(hashValue)) {
          // Hash the stream also do the encryption.
          byte[] contents;
          if (keySize > 0 && keySize <= 256 && encryptor != null) {
            contents = encryptor.J(data);
          } else {
            contents = JQ.E(data);
          }
          // Hash here after encryption.
          contentHash = JQ.Wz(hk.tg("SHA256", contents));
          data = new Ruc(contents);
        } else {
          contentHash = hashValue;
        }
        PutBlock(path, data, cb);
        PutBlockList(path, cb);
        SetMetadata(path, cb);
      } catch (pc) {
        throw;
      } catch (Exception e) {
        throw new fL("CoreException",
            "Upload to azure failed. Error: " + JQ.Pl(e), e);
      }
    }

    public int h(String path, Rzz cb) {
      Initialize();
      path = JQ.v(path);

      string keyEncTagFileName = connectionProps.xQ("_uploadobjectidentifier");
      string keyEncTagMasterKey = connectionProps.xQ("_querytagemasterkey");

      string azureBlobPath = JQ.u(path, keyEncTagFileName, true);

      pa pListXml = GetObject(keyEncTagFileName, cb);
      encryptor = null;
      this.LoadEncryptionMetadata(keyEncTagFileName, keyEncTagMasterKey, cb);
      if (null != encryptor) {
        pListXml = encryptor.m(pListXml);
      }
      string ffsPath = JQ.FE(azureBlobPath);
      if (!JQ.K(ffsPath)) { // folder does not exist. create it
        JQ.N(ffsPath);
      }
      eBQ.w(eBX.B, pListXml.E(), azureBlobPath, 2, false, 0, pListXml.D());

      return pListXml.D();
    }

    public bool v() {
      return encryptor != null;
    }

    public void X(fs lgr) {
      logger = lgr;
    }

    private void Initialize() {
      if (!initialized) {
        blockId = Guid.NewGuid().ToString();

        string sasToken = connectionProps.xQ("_azuresastoken");
        if (JQ.Wx(sasToken)) {
          throw new fL("CoreException", "The Anonymous credentials from Azure were not supported.");
        }

        if (sasToken.StartsWith("?")) { // Remove preceding '?'
          sasToken = Rui.J(sasToken, 1, sasToken.Length);
        }
        sasQuery = sasToken;
        string blobStorageAccount = connectionProps.xQ("_azurestorageaccount");
        string endpointUrlSuffix = connectionProps.xQ("_azureendpoint");

        baseUrl = JQ.Wg("https://{0}.{1}", blobStorageAccount, endpointUrlSuffix);
        initialized = true;
      } // End of if (!initialized)

      string newMasterKey = connectionProps.xQ("_querytagemasterkey");
      if (JQ.Wx(newMasterKey)) {
        keySize = 0;
        encryptor = null;
      } else {
        byte[] kData = JQ.PQ(newMasterKey);
        int kSize = kData.Length * 8;
        if (kSize > 0 && kSize <= 256) {
          encryptor = new NBs(newMasterKey);
          keySize = encryptor.E();
        } // End of if (kSize > 0 && kSize <= 256)
      } // End of if (JQ.Wx(newMasterKey))
    }


    private void PutBlock(String path, byte[] data) {
      Ruv blobEndpoint = new Ruv();
      string blobContainerName = connectionProps.xQ("_azureresourcepath");
      blobEndpoint.xe(baseUrl).xe("/").xe(blobContainerName).xe(JQ.WF(path))
          .xe("?")
          .xe("blockid=").xe(JQ.WW(JQ.Wl(blockId)))
          .xe("&").xe(sasQuery)
          .xe("&").xe("comp=block&api-version=").xe(ApiVersion);

      RY req = new RY(connectionProps, logger);
      req.Pf("");
      req.PP("none");
      req.MY(blobEndpoint.ToString());
      req.a("application/xml");
      req.J("x-ms-version", ApiVersion);
      req.J("x-ms-client-request-id", Guid.NewGuid().ToString());
      req.J("Connection", "keepalive");

      RO doOut = new RO(req, true);
      try {
        doOut.J(data);
        doOut.U();
      } finally {
        doOut.R();
      }
    }

    private void PutBlock(String path, Rmi stoVal, Rzz cb) {
      Ruv blobEndpoint = new Ruv();
      string blobContainerName = connectionProps.xQ("_azureresourcepath");
      blobEndpoint.xe(baseUrl).xe("/").xe(blobContainerName).xe(JQ.WF(path))
          .xe("?")
          .xe("blockid=").xe(JQ.WW(JQ.Wl(blockId)))
          .xe("&").xe(sasQuery)
          .xe("&").xe("comp=block&api-version=").xe(ApiVersion);

      RY req = new RY(connectionProps, logger);
      req.Pf("");
      req.PP("none");
      req.MY(blobEndpoint.ToString());
      req.a("application/xml");
      req.J("x-ms-version", ApiVersion);
      req.J("x-ms-client-request-id", Guid.NewGuid().ToString());
      req.J("Connection", "keepalive");
      req.Pk(stoVal);
      req.MW(false);

      RO doOut = new RO(req, true);
      if (null != cb) {
        cb.Ol(doOut);
      }
      try {
        doOut.U();
      } finally {
        if (null != cb) {
          cb.yn();
        }
        stoVal.ed();
        doOut.R();
      }
    }

    private pa GetObject(string path, Rzz cb) {
      Ruv blobEndpoint = new Ruv();
      string blobContainerName = connectionProps.xQ("_azureresourcepath");
      blobEndpoint.xe(baseUrl).xe("/").xe(blobContainerName).xe(JQ.WF(path))
          .xe("?")
          .xe(sasQuery);

      RY req = new RY(connectionProps, logger);
      req.Pf("");
      req.PP("none");
      req.MY(blobEndpoint.ToString());
      req.a("application/xml");
      req.J("x-ms-version", ApiVersion);
      req.J("x-ms-client-request-id", Guid.NewGuid().ToString());
      req.J("Connection", "keepalive");

      Rh h = new Rh();
      RO doOut = new RO(req, true);
      if (null != cb) {
        cb.Ol(doOut);
      }
      try {
        return new pa(h.m(doOut, "GET"));
      } finally {
        if (null != cb) {
          cb.yn();
        }
        doOut.R();
      }
    }

    private void LoadEncryptionMetadata(String path, string encryptionTag, Rzz cb) {
      Ruv blobEndpoint = new Ruv();
      string blobContainerName = connectionProps.xQ("_azureresourcepath");
      blobEndpoint.xe(baseUrl).xe("/").xe(blobContainerName).xe(JQ.WF(path))
          .xe("?")
          .xe(sasQuery);

      RY req = new RY(connectionProps, logger);
      req.Pf("");
      req.PP("none");
      req.MY(blobEndpoint.ToString());
      req.a("application/xml");
      req.J("x-ms-version", ApiVersion);
      req.J("x-ms-client-request-id", Guid.NewGuid().ToString());
      req.J("Connection", "keepalive");

      AddManagedHeaders(req);

      RO doOut = new RO(req, true);
      if (null != cb) {
        cb.Ol(doOut);
      }
      try {
        doOut.J();
        Ruf resHead = doOut.s();
        RuR keys = resHead.w();
        while (keys.Od()) {
          string key = (string) keys.OW();
          if (JQ.IM(key, "x-ms-meta-encryptiondata")) {
            string encryptionString = (string) resHead.h(key);
            encryptor = CreateEncryptor(encryptionTag, encryptionString);
          }
        } // End of while (keys.Od())
      } finally {
        if (null != cb) {
          cb.yn();
        }
        doOut.R();
      }
    }

    private NBs CreateEncryptor(string tag, string encMeta) {
      mp cs = new mJ();
      cs.D(encMeta);
      cs.S("StringProcessingOptions=3");
      cs.R(true);
      cs.x();
      NBs kmsEnc = new NBs(tag, cs);
      return kmsEnc;
    }

    private void PutBlockList(string path) {
      PutBlockList(path, (Rzz)null);
    }

    private void PutBlockList(string path, Rzz cb) {
      Ruv blobEndpoint = new Ruv();
      string blobContainerName = connectionProps.xQ("_azureresourcepath");
      blobEndpoint.xe(baseUrl).xe("/").xe(blobContainerName).xe(JQ.WF(path))
          .xe("?")
          .xe(sasQuery)
          .xe("&comp=blocklist&api-version=").xe(ApiVersion);

      RY req = new RY(connectionProps, logger);
      req.MY(blobEndpoint.ToString());
      req.a("application/xml");
      req.J("x-ms-version", ApiVersion);
      req.J("x-ms-client-request-id", Guid.NewGuid().ToString());
      req.J("x-ms-meta-sfcdigest", contentHash);

      string encryptionData = GetEncryptionData();
      if (!JQ.Wx(encryptionData)) {
        req.J("x-ms-meta-encryptiondata", GetEncryptionData());
      }

      string matdesc = GetMaterialDescription();
      if (!JQ.Wx(matdesc)) {
        req.J("x-ms-meta-matdesc", GetMaterialDescription());
      }

      AddManagedHeaders(req);

      RO output = new RO(req, true);
      if (null != cb) {
        cb.Ol(output);
      }
      try {
        string blockList = JQ.WC(
            "<?xml version=\"1.0\" ?><BlockList><Latest>{0}</Latest></BlockList>",
            JQ.Wl(blockId));
        output.o(blockList);
        output.U();
      } finally {
        if (null != cb) {
          cb.yn();
        }
        output.R();
      }
    }

    private void SetMetadata(string path) {
      SetMetadata(path, (Rzz)null);
    }

    private void SetMetadata(string path, Rzz cb) {
      Ruv blobEndpoint = new Ruv();
      string blobContainerName = connectionProps.xQ("_azureresourcepath");
      blobEndpoint.xe(baseUrl).xe("/").xe(blobContainerName).xe(JQ.WF(path))
          .xe("?")
          .xe(sasQuery)
          .xe("&comp=metadata&api-version=").xe(ApiVersion);

      RY req = new RY(connectionProps, logger);
      req.MY(blobEndpoint.ToString());
      req.a("application/xml");
      req.J("x-ms-version", ApiVersion);
      req.J("x-ms-client-request-id", Guid.NewGuid().ToString());
      req.J("x-ms-meta-sfcdigest", contentHash);

      string encryptionData = GetEncryptionData();
      if (!JQ.Wx(encryptionData)) {
        req.J("x-ms-meta-encryptiondata", GetEncryptionData());
      }

      string matdesc = GetMaterialDescription();
      if (!JQ.Wx(matdesc)) {
        req.J("x-ms-meta-matdesc", GetMaterialDescription());
      }

      AddManagedHeaders(req);

      RO output = new RO(req, true);
      if (null != cb) {
        cb.Ol(output);
      }
      try {
        output.U();
      } finally {
        if (null != cb) {
          cb.yn();
        }
        output.R();
      }
    }

    private string GetEncryptionData() {
      // Insert the request data in an ordered hashmap
      Ruu wrappedContentKey;
      if (null != encryptor) {
        Ruu encData = new Ruu();
        encData.Add("EncryptionMode");
        encData.Add("FullBlob");

        wrappedContentKey = new Ruu();
        wrappedContentKey.Add("KeyId");
        wrappedContentKey.Add("symmKey1");
        wrappedContentKey.Add("EncryptedKey");
        wrappedContentKey.Add(encryptor.b());
        wrappedContentKey.Add("Algorithm");
        wrappedContentKey.Add("AES_CBC_256");

        encData.Add("WrappedContentKey");
        encData.Add(wrappedContentKey);

        Ruu ea = new Ruu();
        ea.Add("Protocol");
        ea.Add("1.0");
        ea.Add("EncryptionAlgorithm");
        ea.Add("AES_CBC_256");

        encData.Add("EncryptionAgent");
        encData.Add(ea);

        encData.Add("ContentEncryptionIV");
        encData.Add(encryptor.P());

        Ruu ki = new Ruu();
        ki.Add("EncryptionLibrary");
        ki.Add("Java 5.3.0");

        encData.Add("KeyWrappingMetadata");
        encData.Add(ki);

        return RLh.h(encData);
      }

      return "";
    }

    private string GetMaterialDescription() {
      if (!(JQ.Wx(connectionProps.xQ("_querystagequeryid")) || JQ.Wx(
              connectionProps.xQ("_querystagesmkid")))) {
        Ruu encData = new Ruu();
        encData.Add("queryId");
        encData.Add(connectionProps.xQ("_querystagequeryid"));
        encData.Add("smkId");
        encData.Add(connectionProps.xQ("_querystagesmkid"));
        encData.Add("keySize");
        encData.Add(Convert.ToString(keySize));

        return RLh.h(encData);
      }

      return null;
    }


    private static void AddManagedHeaders(RY httpHeaderProperty) {
      epX<string> managed = httpHeaderProperty.cm();
      string newManageHeader = JQ.IZ(",", managed);
      httpHeaderProperty.Mv(newManageHeader + ",x-ms-meta-encryptiondata");
      httpHeaderProperty.PO(true);
      httpHeaderProperty.Mf("x-ms-meta-encryptiondata");
    }

    private static readonly string ApiVersion = "2019-12-12";
  }
}
