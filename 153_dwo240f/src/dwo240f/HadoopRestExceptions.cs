/*
 * Keeps a name map for TranslateName and a static Wrap that turns any exception into an
 * RSBException with code 300 and the text from LA.hx.
 */
using System;
using MelmeTro;
using dwo240f;

#pragma warning disable

namespace dwo240f
{

internal class HadoopRestExceptions : W
{
	/* Instance Fields */
	
	private DPL<String, String> nameMap = null;
	
	/* Instance Constructor */
	
	protected internal  HadoopRestExceptions() : base ()
	{
		
		nameMap = new DPL<String, String>();
	}

	/* Instance Methods */
	
	public virtual String TranslateName(String kind, String name)
	{
		/* Values */
		String result = name;
		
		/* Values */
		String mapped;
		
		// Only a kind equal to EE.s is looked up in the map; when LA.Gh holds for the mapped
		// value, the input name is returned unchanged.
		bool skip = !kind.Equals(EE.s);
		
		if( !skip )
		{
		mapped = nameMap.S(name);
		skip = LA.Gh(mapped);
		
		if( !skip )
			result = mapped;
		}
		
		return result;
	}
	
	/* Static Methods */
	
	public static MelmeTro.RSBException Wrap(Exception e)
	{
		MelmeTro.RSBException ex = new MelmeTro.RSBException("300", LA.hx(e));
		
		return ex;
	}
	
	/* Static Fields */
	public static HadoopRestExceptions Instance = new HadoopRestExceptions();
}
}
