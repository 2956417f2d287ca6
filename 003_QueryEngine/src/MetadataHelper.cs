using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal static class MetadataHelper
	{
		/// <summary>The keyword a connection-string key stands for: keys are matched without regard to case.</summary>
		public static string Hy(string key)
		{
			return key == null ? null : key.ToLowerInvariant();
		}

		/// <summary>
		/// Splits text at any of the separator characters and trims each piece; with
		/// removeEmpty, pieces left empty are dropped.
		/// </summary>
		public static string[] SplitAndRemoveWhiteSpaces(string text, bool removeEmpty, string separators)
		{
			List<string> pieces = new List<string>();
			foreach (string piece in text.Split(separators.ToCharArray()))
			{
				string trimmed = piece.Trim();
				if (!removeEmpty || trimmed.Length > 0)
				{
					pieces.Add(trimmed);
				}
			}
			return pieces.ToArray();
		}
	}
}
