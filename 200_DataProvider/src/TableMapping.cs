/*
 * Serializable holder for one table mapping's settings: an active flag (false until set), a name,
 * prefix and suffix, and column and key name arrays (null until set), each read and written
 * through a Get/Set pair. The arrays are stored and returned by reference, so later edits to an
 * array passed in or handed out change the mapping.
 */
using System;
using System.IO.IsolatedStorage;
using System.CodeDom.Compiler;
using System.CodeDom;
namespace DataProvider
{
	[Serializable]
	internal class TableMapping
	{
		public bool GetIsActive()
		{
			return this.isActive;
		}

		public string GetName()
		{
			return this.name;
		}

		public string GetPrefix()
		{
			return this.prefix;
		}

		public string GetSuffix()
		{
			return this.suffix;
		}

		public string[] GetColumns()
		{
			return this.columns;
		}

		public string[] GetKeys()
		{
			return this.keys;
		}

		public void SetIsActive(bool value)
		{
			this.isActive = value;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public void SetPrefix(string value)
		{
			this.prefix = value;
		}

		public void SetSuffix(string value)
		{
			this.suffix = value;
		}

		public void SetColumns(string[] value)
		{
			this.columns = value;
		}

		public void SetKeys(string[] value)
		{
			this.keys = value;
		}

		private bool isActive = false;

		private string name;

		private string prefix;

		private string suffix;

		private string[] columns = null;

		private string[] keys = null;
	}
}
