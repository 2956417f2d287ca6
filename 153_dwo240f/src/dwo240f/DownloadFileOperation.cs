/*
 * Downloads a file through the Open operation. Exec loads the context inputs into a
 * HadoopRestParams, adds Offset, Length and BufferSize to the query, and sends a GET to the built
 * URL. When toStream holds, the response goes to the WriteToFile target or to a supplied
 * FileStream object. Otherwise the body returns as the Output value, turned into text by LA.sx or
 * LA.hs according to LA.NL on the Encoding and "BASE64". A stream held by the request is closed in
 * the finally block, and Success is then set to true.
 */
using System;
using dwo240f;

namespace dwo240f
{

internal class DownloadFileOperation : MelmeTro.RSBOperation
{
	/* Instance Fields */
	private HadoopRestParams parameters = new HadoopRestParams();

	/* Construction */
	
	public DownloadFileOperation() : base ()
	{
	}

	/* Instance Methods */
	
	public virtual void Exec(MelmeTro.RSBContext context)
	{
		// Load must come first: it starts a new query list and reads every input, including the
		// WriteToFile and FileStream values tested below.
		parameters.Load(context, HadoopRestOperations.OperationType.Open);
	
		/* Values */
		String[] names;
		String[] values;
		
		{
		names = (new String[] {"Offset", "Length", "BufferSize"});
		}
		
		{
		values = (new String[] {parameters.GetOffset(), parameters.GetLength(), parameters.GetBufferSize()});
		}
		
		parameters.AddParams(names, values);
		
		if( !LA.Gh(parameters.GetWriteToFile()) )
			((fk)context.GetObject("connection")).G(hD.W, context.GetInput("operationName"));
		
		HadoopRestRequest request = new HadoopRestRequest(context);
		// toStream is true when LA.Gh on WriteToFile is false or a stream:FileStream object was
		// supplied; the body is then not returned as Output.
		bool toStream = !LA.Gh(parameters.GetWriteToFile()) || parameters.GetFileStream() != null;
		
		/* Values */
		byte[] data;
		String output;
		
		try
		{
			try
			{
				request.d("", parameters.GetUrl());
				
				if( toStream )
				{
					// WriteToFile takes precedence over a supplied FileStream when both are set.
					if( !LA.Gh(parameters.GetWriteToFile()) )
						request.O.ik((JDW)gsA.w(context, parameters.GetWriteToFile(), 2));
					else if( parameters.GetFileStream() != null )
						request.O.ik(parameters.GetFileStream());
					
					request.y("get");
				}
				else
				{
					data = request.o("get");
					output = LA.NL(parameters.GetEncoding(), "BASE64") ? LA.sx(data) : LA.hs(data);
					context.SetOutput("Output", output);
				}
			}
			catch (MelmeTro.RSBException ex)
			{
				// On a request failure, LA.jx runs on the WriteToFile value when LA.Q holds for
				// it, and the error is rethrown wrapped with code 300.
				if( LA.Q(parameters.GetWriteToFile()) )
					LA.jx(parameters.GetWriteToFile());
				
				throw HadoopRestExceptions.Wrap(ex);
			}
		}
		finally
		{
			// Errors while closing are swallowed so they cannot replace the result or an exception
			// already propagating.
			if( request.O.vT() != null )
				try
				{
					request.O.vT().Ts();
				}
				catch (Exception)
				{}
		}
		
		context.SetOutput("Success", "true");
		context.PushItem();
	}

	public virtual String Info()
	{
		
		String ret = IK.V("ANDOE");

		return ret;
	}
}
}
