/*
 * Uploads data in two requests. Exec first checks that FilePath, Content or a stream:Stream object
 * is present. It then sends a PUT to the Create URL with Overwrite, BlockSize, Permission and
 * user.name and accepts a failure only when request.K.BB() returns 307. If the response headers
 * hold location, one chunk read from the file or stream, or the Content bytes, is sent there by a
 * second PUT. A source still open afterwards is handed to context.Call through a Vsg, and Success
 * comes from hasLocation.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class UploadFileOperation : MelmeTro.RSBOperation
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();
	
	/* Instance Fields */
	private JDW source;
	
	/* Construction */
	
	public UploadFileOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		/* Values */
		int chunkSize;
		
		{
		// The ChunkSize input goes through LA.LQ with 64 and is multiplied by 1024*1024, so 64
		// gives 67,108,864 bytes; a factor of 2048 or more overflows int.
		chunkSize = LA.LQ(context.GetInput("ChunkSize"), 64) * 1024 * 1024;
		}
		
		bool condition = !LA.Gh(context.GetInput("FilePath")) || !LA.Gh(context.GetInput("Content")) || ((JDW)context.GetObject("stream:Stream")) != null;
		
		if( !condition )
			throw new MelmeTro.RSBException("", "FilePath, Content or Stream is required when calling UploadFile procedure.");
		
		String[] names;
		String[] values;
		parameters.Load(context, HadoopRestOperations.OperationType.Create);
		
		{
		names = (new String[] {"Overwrite", "BlockSize", "Permission", "user.name"});
		}
		
		{
		values = (new String[] {parameters.GetOverwrite(), parameters.GetBlockSize(), parameters.GetPermission(), parameters.GetUser()});
		}
		
		parameters.AddParams(names, values);
		
		condition = !LA.Gh(parameters.GetFilePath());
		
		if( condition )
			((fk)context.GetObject("connection")).G(hD.W, context.GetInput("operationName"));
			
		HadoopRestRequest request = new HadoopRestRequest(context);
		
		request.d("", parameters.GetUrl());
		request.O.We(0);
		
		try
		{
			request.y("put");
		}
		catch (MelmeTro.RSBException)
		{
			// Any status other than 307 rethrows the original exception, so the redirect is the
			// only failure this step tolerates.
			condition = request.K.BB() != 307;
			
			if( condition )
					throw;
		}
				
		/* Values */
		JAC headers = request.K.x();
		bool hasLocation = headers.ContainsKey("location");
		byte[] buffer = new byte[chunkSize];
		
		// JqE is opened from FilePath only when source is still null and FilePath is not null; in
		// every other case a non-null stream:Stream object replaces source.
		condition = source != null || parameters.GetFilePath() == null;
		
		if( !condition )
		{
			try
			{
				source = new JqE(parameters.GetFilePath());
			}
			catch (System.IO.FileNotFoundException)
			{
				throw new MelmeTro.RSBException("", "File not found: " + parameters.GetFilePath());
			}
		}
		else if( parameters.GetStream() != null )
		{
			source = parameters.GetStream();
		}
		
		if( source != null )
		{
			try
			{
				/* Values */
				int numberOfBytesRead = source.Q(buffer, 0, chunkSize);
				
				// When a read returns fewer than chunkSize bytes, the buffer is cut to the bytes
				// read, with a negative count taken as 0. The source is closed and cleared so no
				// follow-up Call happens; a 10-byte file thus yields a 10-byte buffer.
				if( numberOfBytesRead != chunkSize )
				{
					/* Values */
					EO tempByteMemoryBlock = new EO();
					
					tempByteMemoryBlock.a(buffer, 0, numberOfBytesRead < 0 ? 0 : numberOfBytesRead);
					buffer = tempByteMemoryBlock.S();
					source.Ts();
					source = null;
				}
			}
			catch (System.IO.IOException ex)
			{
				/* Values */
				JDW failedSource = source;
				
				// source is cleared before closing so a later Exec cannot reuse it; errors from
				// closing are ignored and the read error is reported.
				source = null;
				
				if( failedSource != null )
				{
					try
					{
						failedSource.Ts();
					}
					catch (System.IO.IOException)
					{
					}
				}
				
				throw new MelmeTro.RSBException("", "Error reading input: " + ex.Message);
			}
		}
		else 
			buffer = LA.hj(parameters.GetContent());
		
		// Without a location header no data is sent, and hasLocation, passed to LA.Gi, feeds the
		// Success output.
		if( hasLocation )
		{
			/* Values */
			String location = (String)headers.S("location");
			
			request = new HadoopRestRequest(context);
			
			request.d("", location);
			request.K.Q(buffer);
			request.y("put");
		}
		
		// A source still set here returned a full chunk, so the rest is passed to context.Call
		// through a Vsg with a new item filled by LA.bP.
		if( source != null )
		{
			MelmeTro.RSBItem item = context.CreateItem();
			
			LA.bP(context.GetInputItem(), item, false);
			context.Call(new Vsg(source), item);
		}
				
		MelmeTro.RSBItem outputItem = context.GetOutputItem();
		
		outputItem.ClearAttrs("*");
		context.SetOutput("Success", LA.Gi(hasLocation));
		context.PushItem();
	}

	public virtual String Info()
	{
		
		String ret = IK.V("ANDOE");

		return ret;
	}
}
}
