using System.IO;

namespace ConnectionProperties {
/// <summary>
/// Reads a feed from a file through the file service and parses it chunk by chunk. The query text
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
			// The loop ends when E returns -1, so a return of 0 would loop forever. Decoding each
			// 2048-byte chunk on its own can split a multi-byte character across chunks.
			while ((read=stream.E(buffer)) != -1) {
				string text=Orl.s(buffer,0,read);
				parser.a(text);
			}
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
