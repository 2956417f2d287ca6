/*
 * Turns streamed JSON parser events into path-keyed string values collected in Scopes, which
 * GetFlattenedValues returns. dyp.C() picks between two modes. In one mode, paths come from
 * PathTracker, and containers deeper than Scopes.h() are registered with dyp. In the other, paths
 * are built in E, including array indexes, and when an entry is ready after a closing bracket or
 * brace, dyp supplies its path and value. H limits which array indexes are expanded. Exceptions
 * inside the handlers are stored in LastError instead of being thrown.
 */
namespace QueryEngine {
using System;
internal partial class JsonStreamWriter : JsonStream
{
	public override SynchronizedTable<string, string> GetFlattenedValues()
	{
		SynchronizedTable<string, string> result = Scopes.k();
		return result;
	}

	public override void SetPathAliases(HeaderCollection aliases)
	{
		// Throws unconditionally, so path aliases cannot be set on this variant.
		throw new SinkException("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
	}

	public override void SetIgnoreCase(bool ignoreCase)
	{
		base.SetIgnoreCase(ignoreCase);
		E.SetEscapeEnabled(ignoreCase);
	}

	public override void HandleValue(string name)
	{
		base.HandleValue(name);
		try
		{
			if (!dyp.C())
				dyq.NV(name);
		}
		catch (Exception ex)
		{
			LastError = ex;
		}
	}

	public override void HandleStart(string name)
	{
		if (LastError != null)
			return;
		base.HandleStart(name);
		name = ResolveName(name);
		if (Scopes.a() == false)
			return;
		// With nested elements enabled, an array that starts exactly at the scope depth is
		// skipped.
		if (base.HasNestedElements == true && IsArrayStart == true &&
			PathTracker.GetLength() == Scopes.h().Length)
			return;
		try
		{
			if (dyp.C())
			{
				if (IsObjectStart && !dyo)
				{
					if (PathTracker.GetLength() > Scopes.h().Length)
					{
						string path = PathTracker.ToString();
						dyp.i(path);
						if (F)
							h.v(path, "object");
					}
				}
				else if (IsArrayStart)
				{
					if (PathTracker.GetLength() > Scopes.h().Length)
					{
						string path = PathTracker.ToString();
						dyp.i(path);
						if (F)
							h.v(path, "array");
						if (HasDepthLimit())
						{
							if (E.GetLength() > 0)
								E.AppendSegment(GetPathSegment(Parser.g() - 2, null));
							else
								E.AppendRaw(path);
						}
					}
				}
			}
			else if (E.GetLength() > 0)
			{
				if (IsArrayStart || IsObjectStart)
				{
					int index;
					// Starts two tokens before the parser's current position and steps back over
					// every position IsOpenBracketAt reports. It stops on the nearest earlier
					// token that is not an open bracket.
					for (index = Parser.g() - 2;
						JsonParser.IsOpenBracketAt(Parser, index);)
						index--;
					// When that index is outside the depth limit, E is reset rather than extended.
					if (IsWithinDepth(Parser.C(index)))
					{
						if (Parser.k(index).Equals(
							"["))
							E.AppendIndex(Parser.C(index));
						else
							E.PushLevel();
						if (dyp.B() < 2)
							if (IsObjectStart && !dyo)
							{
								string path = E.ToString();
								dyp.i(path);
								if (F)
									h.v(path, "object");
							}
							else if (IsArrayStart && HasDepthLimit())
							{
								string path = E.ToString();
								dyp.i(path);
								if (F)
									h.v(path, "array");
							}
					}
					else
						E.ResetPath();
				}
				else
					E.AppendSegment(name);
			}
			if (!dyp.C())
				if (IsArrayStart)
					dyp.S(GetPathSegment(Parser.g() - 2, null));
				else if (IsObjectStart)
					dyp.t(GetPathSegment(Parser.g() - 2, null));
		}
		catch (Exception ex)
		{
			LastError = ex;
		}
	}

	public override void HandleEnd(string name)
	{
		try
		{
			try
			{
				string resolved = ResolveName(name);
				bool isUnnamed = StringUtil.yv(resolved);
				if (!dyp.C())
				{
					if (resolved.Equals("]"))
					{
						dyp.u();
						if (dyp.p())
						{
							AddEntry(dyp.a(), dyp.i());
							dyp.d();
							PendingContainer = false;
						}
					}
					else if (resolved.Equals("}"))
					{
						dyp.v();
						if (dyp.p())
						{
							AddEntry(dyp.a(), dyp.i());
							dyp.d();
						}
					}
					else
					{
						if (isUnnamed || !(Parser.S() == 0 || Parser.S() == 1))
						{
							if (dyp.B() < 2 && E.GetLength() > 0)
							{
								if (isUnnamed)
								{
									// The previous token's index is used both for the depth check
									// and as the index appended to E. RestoreLevel then drops it
									// again, so the next element builds from the parent path.
									int index = Parser.C(Parser.g() - 1);
									if (IsWithinDepth(index))
									{
										E.AppendIndex(index);
										AddEntry(E.ToString(),
											CurrentValue);
										E.RestoreLevel();
									}
								}
								else
									AddEntry(E.ToString(), CurrentValue);
							}
							if (!dyp.p())
								dyp.q(resolved, dyq.ToString());
						}
					}
				}
				else if (isUnnamed && PathTracker.GetLength() == Scopes.h().Length)
				{
					int index = Parser.C(Parser.g() - 1);
					if (IsWithinDepth(index))
					{
						PathTracker.AppendIndex(index);
						AddEntry(PathTracker.ToString(), CurrentValue);
						PathTracker.RestoreLevel();
					}
				}
				if (!isUnnamed)
					E.RestoreLevel();
				base.HandleEnd(name);
			}
			catch (Exception ex)
			{
				LastError = ex;
			}
		}
		finally
		{
			// Runs after every end event, including one whose handler stored an error.
			dyq.f(0);
		}
	}

	protected internal override void StoreValue(string value)
	{
		string path = PathTracker.ToString();
		// PageKey takes the current value only while no page has been requested, LastKey is not
		// empty and the tracked path equals LastKey.
		if (!PageRequested && !StringUtil.yv(LastKey) &&
			PathBuilder.EqualChars(LastKey, path))
			PageKey = CurrentValue;
		if (Scopes.a() && dyp.C())
			Scopes.d(path, CurrentValue);
	}

	protected internal virtual void AddEntry(string path, string value)
	{
		Scopes.d(path, value);
	}

	private bool HasDepthLimit()
	{
		bool result = H != 0;
		return result;
	}

	private bool IsWithinDepth(int index)
	{
		// Example: with H = 3, indexes 0 to 2 pass and 3 fails. With any negative H every index
		// passes, and with H = 0 no non-negative index does.
		bool result = H < 0 || index < H;
		return result;
	}
}
}
