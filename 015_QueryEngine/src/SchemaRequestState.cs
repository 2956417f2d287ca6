/*
 * Mutable holder for a command's text, mode, target column definition and option list. The
 * ICommandContext getters and setters read and write the public fields directly. Defaults are
 * empty text, mode value 9, and null target and options.
 */
using QueryEngine.yro;
using QueryEngine;

namespace QueryEngine
{
	internal class SchemaRequestState : ICommandContext
	{
		public string GetCommandText()
		{
			string text = Text;
			return text;
		}

		public QueryEngine.ConnectionHelper.Mb GetCommandMode()
		{
			ConnectionHelper.Mb mode = Mode;
			return mode;
		}

		public ColumnDefinition GetCommandTarget()
		{
			ColumnDefinition table = Table;
			return table;
		}

		public Off<string> GetCommandOptions()
		{
			Off<string> columns = Columns;
			return columns;
		}

		public void SetCommandText(string text)
		{
			Text = text;
		}

		public void SetCommandMode(ConnectionHelper.Mb mode)
		{
			Mode = mode;
		}

		public void SetCommandTarget(ColumnDefinition table)
		{
			Table = table;
		}

		public void SetCommandOptions(Off<string> columns)
		{
			Columns = columns;
		}

		/// <summary>
		/// Public fields, so code can bypass the setters and still use the same storage.
		/// </summary>
		public string Text = "";

		public ConnectionHelper.Mb Mode = ((ConnectionHelper.Mb)9);

		public ColumnDefinition Table = null;

		public Off<string> Columns = null;
	}
}
