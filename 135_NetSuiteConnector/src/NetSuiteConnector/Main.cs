/*
 * Reads a NetSuite version, a metadata-folder setting and a write flag from a ConfigSource, then
 * loads metadata for that version from a static registry and starts a WsdlDownloader when nothing
 * is loaded. GenerateMetadata must run first, because CreateServiceProxy and LogError use the
 * config source it stores in aek. The other methods return values derived from that state.
 */
using System;

namespace NetSuiteConnector {

  internal class MetadataGenerator: RequestBase, IMetadataGenerator {

    public void GenerateMetadata(ConfigSource c) {
      aek=c;
      NetSuiteVersion=c.nn("nsversion");
      // Dots and commas become underscores, so "2021.2" becomes "2021_2", which BuildWsdlUrl turns
      // into "v2021_2_0".
      NetSuiteVersion=NetSuiteVersion.Replace('.','_').Replace(',','_');
      WriteMetadataFiles=StringUtil.yV(c.nn("WriteMetadataFiles"),WriteMetadataFiles);
      MetadataFolder=c.nn("netsuitemetadatafolder");
      // If the folder setting fails this check, file writing is off whatever the flag says.
      // Otherwise the folder is made to end with PathHelper.G(), so GetProductionFolder can append
      // to it directly.
      if (StringUtil.Ot(MetadataFolder))
        WriteMetadataFiles=false;
      else {
        if (!MetadataFolder.EndsWith(PathHelper.G()))
          MetadataFolder+=PathHelper.G();
      }
      OperationScope MetadataMonitor=null;
      // The scope exists only when files are written, and the finally block closes it even if
      // loading throws.
      if(WriteMetadataFiles) {
        MetadataMonitor=new OperationScope(1,"NetsuiteMetadata");
        MetadataMonitor.y(60000);
      }
      try { if(LoadMetadata(NetSuiteVersion)==null) { WsdlDownloader downloader=new WsdlDownloader(); downloader.LoadAll(TypeMapper.ug(aek),this,importStates,false); } }
      finally {
        if(MetadataMonitor!=null)
					MetadataMonitor.T();
			}
    }

    public ServiceProxy CreateServiceProxy() {
      ServiceProxy c = new ServiceProxy(aek.Pm(), TypeMapper.ug(aek));
      c.s("NONE");
      return c;
    }

    public string ToFileName(string c) {
      if(c.StartsWith("http://")||c.StartsWith("https://")) {
        // Passes 37, the host string's 31 characters plus six.
        c=TextSlicer.cD(c,"http://webservices.netsuite.com".Length+6);
        c=c.Replace("/","_");
      }
      else if(c.StartsWith("../")) {
        c=c.Replace("../","").Replace("/","_");
        c=TextSlicer.cD(c,4);
      }
      else if(c.IndexOf(PathHelper.G())>-1)
          c=TextSlicer.cD(c,c.LastIndexOf(PathHelper.G() )+1);
      return c;
    }

    public string GetProductionFolder() {
      return StringUtil.Ot(MetadataFolder)?"":MetadataFolder+"production_"+NetSuiteVersion;
    }

    public string BuildWsdlUrl() {
      return string.Format("https://webservices.netsuite.com/wsdl/v{0}_0/netsuite.wsdl",NetSuiteVersion);
    }

    public string GetVersion() {
      return NetSuiteVersion;
    }

    public bool ShouldWriteMetadata() {
      return WriteMetadataFiles;
    }

    public static LookupTable<string,QueryNode> LoadMetadata(string c) {
      LookupTable<string,QueryNode> tables = importStates.GetState(c).w();
      return tables;
    }

    public void LogError(Exception e) {
      try {
        // The logger is fetched on the first error, and a failure while logging is swallowed.
        if(errorLogger==null)
          errorLogger=TypeMapper.ug(aek);
        if(errorLogger!=null)
          errorLogger.kD(1,LogCategory.Cp,e);
      }
      catch(Exception) {}
    }

    public int GetLimit() {
      return 46;
    }

    internal bool WriteMetadataFiles=true;
    ErrorLogger errorLogger=null;
    internal string MetadataFolder="";
    internal string NetSuiteVersion="2021_2";
    /// <summary>
    /// Static, so every instance shares the metadata loaded for a version.
    /// </summary>
    private static ImportStateRegistry importStates = new ImportStateRegistry();
  }

  internal class MetadataOptions: GeneratorBase {

    public void Reset() {}

    public string Name=null;
    public int Level=0;
  }
}
