/*
 * Collects the inputs one REST call needs and builds its URL. Load records the operation, starts a
 * new query list, and copies every named input and the two stream objects from the context.
 * AddParams then adds the op name and the caller's name/value pairs, and GetUrl joins the base
 * URL, the path and the query. Load has to run before AddParams and GetUrl because it replaces the
 * query list and the path. SetBaseUrl and SetPath override loaded values afterwards. The getters
 * return the loaded strings as they are, without parsing.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class HadoopRestParams
{
	/* Instance Fields */
	internal HadoopRestOperations.OperationType operation;
	/// <summary>
	/// Holds the stream:Stream object, which UploadFileOperation uses as its data source.
	/// </summary>
	private JDW stream;
	/// <summary>
	/// Holds the stream:FileStream object, which DownloadFileOperation uses as a response target.
	/// </summary>
	private JDW fileStream;
	private String baseUrl;
	private String blockSize;
	private String content;
	private String createParent;
	private String destination;
	private String encoding;
	private String filePath;
	private String group;
	private String newLength;
	private String oldSnapshotName;
	private String overwrite;
	private String owner;
	private String path;
	private String permission;
	private String recursive;
	private String snapshotName;
	private String sources;
	private String user;
	/// <summary>
	/// Kept as text; DownloadFileOperation tests it with LA.Gh to choose between output to a target
	/// and returning the body.
	/// </summary>
	private String writeToFile;
	private String offset;
	private String length;
	private String bufferSize;
	
	/* Construction */
	
	public HadoopRestParams() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Load(MelmeTro.RSBContext context, HadoopRestOperations.OperationType op)
	{
		operation = op;
		queryParams = new gEA<LV>();
		
		baseUrl = context.GetInput("baseurl");
		blockSize = context.GetInput("BlockSize");
		content = context.GetInput("Content");
		createParent = context.GetInput("CreateParent");
		destination = context.GetInput("Destination");
		
		// The Encoding input is passed to LA.LU with "NONE"; DownloadFileOperation later checks
		// the result against "BASE64".
		encoding = LA.LU(context.GetInput("Encoding"), "NONE");
		
		filePath = context.GetInput("FilePath");
		// The stream objects come from GetObject rather than GetInput and are cast to JDW; a
		// non-null object of another type throws InvalidCastException here.
		fileStream = (JDW)context.GetObject("stream:FileStream");
		group = context.GetInput("Group");
		newLength = context.GetInput("NewLength");
		oldSnapshotName = context.GetInput("OldSnapshotName");
		overwrite = context.GetInput("Overwrite");
		owner = context.GetInput("Owner");
		path = context.GetInput("Path");
		permission = context.GetInput("Permission");
		recursive = context.GetInput("Recursive");
		snapshotName = context.GetInput("SnapshotName");
		sources = context.GetInput("Sources");
		stream = (JDW)context.GetObject("stream:Stream");
		user = context.GetInput("User");
		writeToFile = context.GetInput("WriteToFile");
		offset = context.GetInput("Offset");
		length = context.GetInput("Length");
		bufferSize = context.GetInput("BufferSize");
	}
	/// <summary>
	/// Query parameters are cleared by each Load; AddParams appends each time, so calling it twice
	/// after one Load repeats op and the other names.
	/// </summary>
	internal gEA<LV> queryParams = new gEA<LV>();
	

	public virtual void SetBaseUrl(String url)
	{
		baseUrl = url;
	}

	public virtual String GetUrl()
	{
		/* Values */
		String ret;
		
		{
		ret = HadoopRestParams.BuildUrl(baseUrl, path, queryParams);
		}
		
		return ret;
	}
	
	/* Static Methods */
	
	public static String BuildUrl(String url, String relativePath, gEA<LV> query)
	{
		/* Values */
		String result;

		// Worked example: base B with path "dir/a.txt" gives B + "/dir/a.txt/", and path "/dir/"
		// gives B + "/dir/". The query text from IO.aa then follows.
		result = url;
		
		/* Values */
		bool hasPath = !LA.Gh(relativePath);
		
		if( hasPath )
		{
		relativePath = LA.GM(relativePath).Replace(LA.GM("/"), "/");
		result += relativePath.StartsWith("/") ? "" : "/";
		// Whenever a path is present the result ends in "/", file paths included.
		result += relativePath + (relativePath.EndsWith("/") ? "" : "/");
		}
		
		// A null or empty query list adds nothing, so the URL then ends at the path.
		bool noQuery = query == null || query.Lq() == (long)0;
		
		if( !noQuery )
		result += IO.aa(query, true);
		
		/* Values */
		String ret = result;
		
		return ret;
	}
	/* Static Methods */
	
	public static void AddParam(gEA<LV> list, String name, String value)
	{
		// A pair is added only when LA.Gh is false for its value.
		bool hasValue = !LA.Gh(value);
		
		if( hasValue )
		list.Add(new LV(name, value));
	}

	public virtual void AddParams(String[] names, String[] values)
	{
		// op always comes ahead of the caller's names in the query list.
		HadoopRestParams.AddParam(queryParams, "op", HadoopRestOperations.GetOperationName(operation));
		
		{
		/* Values */
		int index = 0;
		bool more;
		
		// Names and values are paired by index and the loop runs over names.Length, so values
		// needs at least as many entries as names.
		while( more = index < names.Length )
		{
			HadoopRestParams.AddParam(queryParams, names[index], values[index]);
			
			index++;
		}
		}
	}

	public virtual JDW GetStream()
	{
		/* Values */
		JDW ret = stream;
		
		return ret;
	}

	public virtual JDW GetFileStream()
	{
		/* Values */
		JDW ret = fileStream;
		
		return ret;
	}

	public virtual String GetBlockSize()
	{
		/* Values */
		String ret = blockSize;
		
		return ret;
	}

	public virtual String GetContent()
	{
		/* Values */
		String ret = content;
		
		return ret;
	}

	public virtual String GetCreateParent()
	{
		/* Values */
		String ret = createParent;
		
		return ret;
	}

	public virtual String GetDestination()
	{
		/* Values */
		String ret = destination;
		
		return ret;
	}

	public virtual String GetEncoding()
	{
		/* Values */
		String ret = this.encoding;
		
		return ret;
	}

	public virtual String GetFilePath()
	{
		/* Values */
		String ret = this.filePath;
		
		return ret;
	}

	public virtual String GetGroup()
	{
		/* Values */
		String ret = this.group;
		
		return ret;
	}

	public virtual String GetNewLength()
	{
		/* Values */
		String ret = this.newLength;
		
		return ret;
	}

	public virtual String GetOldSnapshotName()
	{
		/* Values */
		String ret = this.oldSnapshotName;
		
		return ret;
	}

	public virtual String GetOverwrite()
	{
		/* Values */
		String ret = overwrite;
		
		return ret;
	}

	public virtual String GetOwner()
	{
		/* Values */
		String ret = owner;
		
		return ret;
	}

	public virtual void SetPath(String value)
	{
		path = value;
	}

	public virtual String GetPermission()
	{
		/* Values */
		String ret = permission;
		
		return ret;
	}

	public virtual String GetRecursive()
	{
		/* Values */
		String ret = recursive;
		
		return ret;
	}

	public virtual String GetSnapshotName()
	{
		/* Values */
		String ret = snapshotName;
		
		return ret;
	}

	public virtual String GetSources()
	{
		/* Values */
		String ret = sources;
		
		return ret;
	}

	public virtual String GetUser()
	{
		/* Values */
		String ret = user;
		
		return ret;
	}

	public virtual String GetWriteToFile()
	{
		/* Values */
		String ret = writeToFile;
		
		return ret;
	}

	public virtual String GetOffset()
	{
		/* Values */
		String ret = this.offset;
		
		return ret;
	}

	public virtual String GetLength()
	{
		/* Values */
		String ret = length;
		
		return ret;
	}

	public virtual String GetBufferSize()
	{
		/* Values */
		String ret = bufferSize;
		
		return ret;
	}
}
}
