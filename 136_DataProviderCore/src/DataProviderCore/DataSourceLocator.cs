/*
 * Classifies a source string by its leading prefix and keeps a location string derived from it.
 * The checks run in order and the first match wins, so a string beginning "http" is never tested
 * for the later prefixes. For client pages it also records a status code and an error position,
 * and both stay zero if that parsing throws.
 */
using System;
namespace DataProviderCore
{
	internal class DataSourceLocator
	{
		public static readonly string CustomPrefix = "custom:";

		private readonly string location;
		private readonly NavigationKind kind;
		private int errorPosition;
		private int statusCode;

		public DataSourceLocator(string source)
		{
			// Any non-empty string that matches no prefix is treated as a file.
			NavigationKind detected = NavigationKind.File;
			if (StringUtil.xf(source))
			{
				detected = NavigationKind.Empty;
			}
			else if (source.StartsWith("cdataoffset"))
			{
				detected = NavigationKind.Offset;
			}
			else if (source.StartsWith("rabbithole="))
			{
				detected = NavigationKind.RabbitHole;
			}
			else if (source.StartsWith("http"))
			{
				detected = NavigationKind.Url;
			}
			else if (source.StartsWith("CLIENTPAGE"))
			{
				detected = NavigationKind.ClientPage;
			}
			else if (source.StartsWith(CustomPrefix))
			{
				detected = NavigationKind.Custom;
			}
			kind = detected;
			// The kind must be assigned first, because ParseLocation branches on it.
			location = ParseLocation(source);
		}

		private string ParseLocation(string source)
		{
			string result;
			if (kind == NavigationKind.ClientPage)
			{
				int[] position = new int[1];
				try
				{
					// An exception here is swallowed, so statusCode and errorPosition keep their
					// values and the source is still kept whole.
					statusCode = PrefixParser.D(source, position);
					errorPosition = position[0];
				}
				catch (Exception)
				{
				}
				result = source;
			}
			else if (kind == NavigationKind.Custom)
			{
				result = StringSlicer.t(source, CustomPrefix.Length);
			}
			else if (kind == NavigationKind.RabbitHole)
			{
				// 11 is the length of "rabbithole=", just as the Custom branch passes
				// CustomPrefix.Length.
				result = StringSlicer.t(source, 11);
			}
			else
			{
				result = source;
			}
			return result;
		}

		public override string ToString()
		{
			return location;
		}

		public int GetErrorPosition()
		{
			return errorPosition;
		}

		public int GetStatusCode()
		{
			return statusCode;
		}

		public NavigationKind GetKind()
		{
			return kind;
		}
	}
}
