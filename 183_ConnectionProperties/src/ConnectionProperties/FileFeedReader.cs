using System.IO;

namespace ConnectionProperties {
/// <summary>
/// Reads a feed from a file through the file service and parses it once all bytes are read. The query text
/// is appended to the location to form the path.
/// </summary>
internal sealed class FileFeedReader : OaH {
	private string query="";
	private Off parser=null;
	private string location="";
	public FileFeedReader(string url) {
		location=url;
	}
	public FileFeedReader(string url,bool flag) {
		location=url;
	}
	public void SetQuery(string value) {
		this.query=value;
	}
	public void ReadFile(RequestContext context,bool flag) {
		string path=location + this.query;
		StreamValue stream=null;
		try {
			byte[] buffer=new byte[2048];
			int read=0;
			string fileName=path;
			Ofl fileService=(Ofl) context.GetService("file.service");
			stream=(StreamValue) fileService.Wk(fileName,"r",false);
			parser=new Off(context);
			// The loop ends when E returns -1, so a return of 0 would loop forever. The bytes are
			// collected first and decoded together so no multi-byte character is split.
			MemoryStream collected=new MemoryStream();
			while ((read=stream.E(buffer)) != -1) {
				collected.Write(buffer,0,read);
			}
			byte[] all=collected.ToArray();
			string text=Orl.s(all,0,all.Length);
			parser.a(text);
			// A parse error is raised only after all input is consumed.
			if (parser.M() != null) {
				throw new QueueException(parser.M(),parser.H());
			}
		} catch (IOException ex) {
			throw new QueueException("rsb:call","The feed file " + path + " could not be read because of the following error. " + MelmeTroException.GetMessage(ex));
		} finally {
			try {
				if (stream != null) {
					stream.om();
				}
			} catch (IOException) {
				// Do nothing.
			}
		}
	}
	public OlH GetInfo(RequestContext context) {
		throw new QueueException("info_not_available","Info is not available for file calls.");
	}
}

}
