namespace ConnectionProperties
{

/// <summary>
/// Stores a path together with a flag. </summary>
internal sealed class PathFlag
{

	//////////////////////////////////////////////////////////////////////////
	//		Protected or Public Variables
	//////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// The path. </summary>
	private string path = "";

	/// <summary>
	/// The flag that belongs to the path. </summary>
	private bool enabled = false;

	//////////////////////////////////////////////////////////////////////////
	//		Public Methods
	//////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Constructor. </summary>
	public PathFlag()
	{

	}

	/// <summary>
	/// Constructor. </summary>
	/// <param name="path"> the path </param>
	/// <param name="enabled"> the flag </param>
	public PathFlag(string path, bool enabled)
	{
		// Both values are set only here; the class has no setters, so they do not change after
		// construction.
		this.path = path;
		this.enabled = enabled;
	}

	/// <summary>
	/// Returns the path.
	/// </summary>
	/// <returns> the path </returns>
	public string Path()
	{
		return path;
	}

	/// <summary>
	/// Returns the flag.
	/// </summary>
	/// <returns> the flag </returns>
	public bool IsEnabled()
	{
		// The default constructor leaves this false and the path empty.
		return enabled;
	}

}

}
