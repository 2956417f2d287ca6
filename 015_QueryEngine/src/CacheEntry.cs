/*
 * Holds the record for one cached command: a GUID key, the owning command, a DateTimeValue, a lock
 * flag and a hit count, plus Name and Signature read from the owner when it is built.
 */
namespace QueryEngine {
using System;


internal class CacheEntry
{
	public readonly string Key;

	public readonly string Name;

	public readonly string Signature;

	public readonly DateTimeValue Descriptor;

	public bool isLocked;

	public long hits;
	private readonly CommandBase owner;

	public CacheEntry(CommandBase parent, DateTimeValue file) : this(parent, CreateKey(), file, false, 0)
	{
	}

	private CacheEntry(CommandBase parent, string name, DateTimeValue file, bool FLA, long time)
	{
		this.owner = parent;
		this.Key = name;
		this.Descriptor = file;
		this.isLocked = FLA;
		this.hits = time;
		this.Name = owner.y().x();
		this.Signature = owner.GetSourceColumn().H();
	}

	public IColumnInfo GetOwner()
	{
		IColumnInfo rt = owner;
		return rt;
	}
	/// <summary>
	/// The copy keeps the same Key but has its own isLocked and hits, so changing it leaves the
	/// stored entry untouched.
	/// </summary>
	public CacheEntry Clone()
	{
		CacheEntry rt = new CacheEntry(owner, Key, Descriptor, isLocked, hits);
		return rt;
	}

	private static string CreateKey()
	{
		string rt = System.Guid.NewGuid().ToString();
		return rt;
	}
}
}
