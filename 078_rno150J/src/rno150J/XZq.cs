using System;

namespace rno150J
{		
/// <summary>
/// The base class of statement executors.
/// </summary>
internal abstract class XZq
{	// the statement id
	private int		statementId;
	// the SQLStatement instance
	private XZA	statement;
	// types of parameters
	private int[]		parameterTypes;
	// values of parameters
	private object[]	parameterValues;
	// values of Binary parameter as byte array, sized by the number of parameter
	private object[]	binaryValues = null;
	// the number of the parameters
	private int		parameterCount;
	// the command executor
	private XZp		executor;

	/// <summary>
	/// Constructs the statement executor.
	/// </summary>
	/// <param name="executor">the command executor</param>
	public XZq(XZp executor)
	{
		this.executor 	= executor;
		// Ids come from a process-wide counter shared by all executors, so two executors get
		// different ids only until the counter wraps.
		statementId 		= NextStatementId();
		parameterCount 		= 0;
		parameterValues 		= null;
		this.parameterTypes 	= null;
		binaryValues 	= null;
	}
	
	public void j(XMM source, XZM target)
	{
		// Hands the source and target straight to the command executor; this class keeps no state
		// for it.
		executor.v(source, target);
	}

	public int D() { return parameterCount; }

	public int l() { return statementId; }

	public object RR(int index) { return parameterValues[index]; }
	
	public int[] m() { return this.parameterTypes; }

	/// <summary>
	/// Replaces the long-data buffers with an empty array of the current parameter count. This
	/// happens only when an array already exists, which b() ensures.
	/// </summary>
	public void y()
	{
		if ( binaryValues != null )
		{
			binaryValues = new object[parameterCount];
		}
	}

	/// <summary>
	/// Prepares the statement and builds the prepare reply: one field per "?" parameter, plus one
	/// per result column for SELECT only.
	/// </summary>
	public object b(XZA sqlStatement, int charset)
	{
		statement 			= sqlStatement;
		parameterCount 			= statement.N.D().X();
		// Starts with an empty long-data buffer for every parameter, so data sent before an
		// earlier prepare is dropped.
		binaryValues 	= new object[parameterCount];

		XSi[] parameterFields = new XSi[parameterCount];
		int i = 0;
		for (; i < parameterCount; i++)
		{
			// Every parameter is described as a field named "?" with type 253 and flag 128. No
			// actual type is known before execute.
			parameterFields[i] = new XSi("", (string)""
				, (string)"", (string)"?"
				, (string)"", charset, 0, 253, 128, 0);
		}

		// Only the "SELECT" type reports columns. "SELECT VARIABLE" and every other type get an
		// empty column list.
		int columnCount = "SELECT".Equals(sqlStatement.E()) ? (int)statement.N.u.X():0;
		XSi[] columnFields = new XSi[columnCount];
		i = 0;
		for (; i < columnCount; i++)
		{
			YZ column = statement.N.u.v(i);
			columnFields[i] = new XSi("", column.e
				, column.e, column.C
				, column.i, charset, 0, 253, 0, 0);
		}

		object result = null;
		result = new XSU(statementId, columnFields, parameterFields);

		return result;
	}

	/// <summary>
	/// Executes the statement.
	/// </summary>
	/// <param name="types">types of the parameters.</param>
	/// <param name="values">values of the parameters.</param>
	/// <param name="charset">the value passed to the conversion of the Binary parameters.</param>
	/// <param name="flags">the execution flags passed to the command executor.</param>
	/// <returns>the result of the execution.</returns>
	public object G(int[] types, object[] values, int charset, int flags)
	{
		// A null types or values array skips its length check. The loop below takes type 253,
		// the type given at prepare, for long data when no types are sent.
		if ( types != null 
			&& types.Length != parameterCount )
		{	// throw DataBaseException
			throw new XSF(3, XSY.p("The type of the parameters specified is not valid."));
		}
		if ( values != null 
			&& values.Length != parameterCount )
		{	// throw DataBaseException
			throw new XSF(3, XSY.p("The number of parameters specified is not valid."));
		}

		this.parameterTypes = types;
		parameterValues	= values;

		// check the Binary parameters.
		// The Binary data passed to PreparedStatement::setBinaryStream is byte array.
		for(int i = 0;i < parameterCount;i++){
			// binaryValues is filled by Q() from long-data packets. Slots that got no data stay
			// null and are skipped.
			byte[] data = (byte[])binaryValues[i];

			if (data != null){	
				// check if sql type is binary type(BINARY, VARBINARY, BLOB) or string type(CHAR, VARCHAR, CLOB)
				int sqlType = this.parameterTypes != null ? this.parameterTypes[i] : 253;
				// Long data is merged only for types 15, 253 and 254. For any other type the
				// buffered bytes are left out of the value.
				if ( sqlType == 15
					|| sqlType == 253 
					|| sqlType == 254)
				{	// ...and the sql statement parameter is interpreted as string/binary
					object current = parameterValues[i];
					XOW builder = new XOW();
					if (current != null)
					{
						// Any value sent with execute comes first, and the long data is appended
						// after it. Example: "ab" plus bytes converted to "cd" gives "abcd".
						builder.CB((string)current);
					}
					// Then, append the blob/clob data to the sql 
					builder.CB(XSe.K(data, charset));				
					parameterValues[i] = builder.ToString();
				}
			}
		}

		// convert parameter values
		XFU<HK> parameters = new XFU<HK>();
		for(int i = 0;i < parameterCount;i++)
		{
			// Parameters are named by position, starting at one: "1", "2", ..., "n".
			parameters.Add(new HK(Convert.ToString(i+1), parameterValues[i]));
		}
				
		try
		{
			object result = executor.K(statement.N, statement.Q(), parameters, flags);
			if( result is XST)
			{
				((XST)result).N(true);
			}
			return result;
		}catch(XSF ex)
		{	// throw DataBaseException
			// Driver errors are rewrapped with code 2, so callers see one error code for every
			// execution failure.
			throw new XSF(2, XTv.c(ex));
		}
	}

	/// <summary>
	/// Appends one long-data chunk to a parameter's buffer. Repeated calls grow the buffer in the
	/// order they arrive.
	/// </summary>
	public void Q(int index, byte[] data)
	{
		// An index out of range or null data is ignored without an error.
		if (index > -1 && index < parameterCount && data != null)
		{
			XOX stream = new XOX();
			try
			{
				byte[] existing = (byte[]) binaryValues[index];
				if (existing != null)
				{
					stream.BF(existing);
				}
				stream.BF(data);
				binaryValues[index]	= stream.m();
			}	catch (System.IO.IOException ex)	{
				throw new XSF(-1, XTv.c(ex));
			}	finally	{
				// A failure on close is swallowed, so the exception from the try block is the one
				// that propagates.
				try	{ stream.Ba(); } catch (System.IO.IOException) { }
			}
		}
	}

	/// <summary>
	/// True when long data has been buffered for the parameter. An out-of-range index gives false.
	/// </summary>
	public bool RM(int index)
	{
		if (index > -1 && index < parameterCount) 
		{
			return binaryValues[index] != null;
		}
		return false;
	}

	private static int lastStatementId = 0;
	/// <summary>
	/// Ids run 1..999999, then wrap to 0 and go on from 1. Example: after 999999 the next id is 0,
	/// and after that 1.
	/// </summary>
	private static int NextStatementId()
	{
		if (lastStatementId >= 999999) 
		{
			lastStatementId 	= 0;
		}
		else
		{
			lastStatementId++;
		}

		int id = lastStatementId;
		return id;
	}
}
}
