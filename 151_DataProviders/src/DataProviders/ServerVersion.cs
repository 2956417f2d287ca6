/*
 * Holds a platform code and a major.minor.patch version parsed from a dotted string, and answers
 * version checks and catalog rules from them. Every check reads only Major and Minor, and the
 * Dbsql checks pass for Platform 1 whatever the version.
 */
namespace DataProviders {
internal class ServerVersion
{
	
	public readonly int Platform;
	
	public int Major = 0;
	
	public int Minor = 0;
	
	public int Patch = 0;
	public ServerVersion(int platform)
	{
		this.Platform = platform;
	}
	
	public void SetVersion(int major, int minor, int patch)
	{
		this.Major = major;
		this.Minor = minor;
		this.Patch = patch;
	}
	
	/// <summary>
	/// Only a string that splits into exactly three parts changes the version; otherwise the old
	/// values stay. Each part goes through KeywordValidator.QR with 0 as its second argument.
	/// Returns this, so calls can be chained.
	/// </summary>
	public ServerVersion ParseVersion(string version)
	{
		string[] parts = KeywordValidator.Yx(version, ".");
		if (parts != null && parts.Length == 3)
		{
			int major = KeywordValidator.QR(parts[0], 0);
			int minor = KeywordValidator.QR(parts[1], 0);
			int patch = KeywordValidator.QR(parts[2], 0);
			this.SetVersion(major, minor, patch);
		}
		
		ServerVersion result = this;
		return result;
	}
	
	public bool IsAtLeast31()
	{
		bool result;
		// Any major above 3 passes; within major 3 the minor decides: 3.0 fails, 3.1 passes and
		// 2.9 fails.
		if (this.Major <= 3)
		{
			result = this.Major == 3 && this.Minor >= 1;
		}
		else
		{
			result = true;
		}
		return result;
	}
	
	
	
	public bool IsAtLeastSpark31()
	{
		bool result;
		if (this.Major <= 3)
		{
			result = this.Major == 3 && this.Minor >= 1;
		}
		else
		{
			result = true;
		}
		return result;
	}
	
	
	public bool IsDbsqlAtLeast33()
	{
		bool result;
		if (this.Platform != 1)
		{
			if (this.Major <= 3)
			{
				result = this.Major == 3 && this.Minor >= 3;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}
	
	public bool IsAtLeast33()
	{
		bool result;
		if (this.Major <= 3)
		{
			result = this.Major == 3 && this.Minor >= 3;
		}
		else
		{
			result = true;
		}
		return result;
	}
	
	
	public bool IsDbsqlAtLeast34()
	{
		bool result;
		if (this.Platform != 1)
		{
			if (this.Major <= 3)
			{
				result = this.Major == 3 && this.Minor >= 4;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}
	public bool IsDbsqlAtLeast32()
	{
		bool result;
		if (this.Platform != 1)
		{
			if (this.Major <= 3)
			{
				result = this.Major == 3 && this.Minor >= 2;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = true;
		}
		return result;
	}
	
	
	
	public bool IsAtLeastDbr31()
	{
		bool result;
		if (this.Major <= 3)
		{
			result = this.Major == 3 && this.Minor >= 1;
		}
		else
		{
			result = true;
		}
		return result;
	}
	
	
	/// <summary>
	/// Returns true only for 3.2, whatever the patch.
	/// </summary>
	public bool IsNotVersion32()
	{
		if (this.Major == 3 && this.Minor == 2)
		{
			bool result = true;
			return result;
		}
		return false;
	}
	
	/// <summary>
	/// Throws only on 3.2, when KeywordValidator.QO matches the catalog to samples and the schema
	/// to default.
	/// </summary>
	public void ValidateSamplesDatabase(string catalog, string schema)
	{
		if (this.Major == 3 && this.Minor == 2)
		{
			if (KeywordValidator.QO(catalog, "samples") && KeywordValidator.QO(schema, "default"))
			{
				throw new NotSupportedException2("[SparkVersion]", "Error connecting to the database `samples`.`default` because it is not available in Cluster version 10.4 LTS.");
			}
		}
	}
	
	
	public bool IsAtLeastSpark33()
	{
		bool result;
		if (this.Major <= 3)
		{
			result = this.Major == 3 && this.Minor >= 3;
		}
		else
		{
			result = true;
		}
		return result;
	}
	
	/// <summary>
	/// spark_catalog is reported as hive_metastore; other names pass through unchanged.
	/// </summary>
	public string MapCatalogName(string catalog)
	{
		string result;
		if (KeywordValidator.QO(catalog, "spark_catalog"))
		{
			result = "hive_metastore";
		}
		else
		{
			result = catalog;
		}
		return result;
	}
}
}
