/*
 * Records the arguments last supplied for one of five configurations and tags them with a kind
 * from 1 to 5, next to the connection and the value its dsa member held at construction. Kind 0,
 * the initial value, means no configuration has been applied yet.
 */
namespace JiraConnector
{
	internal sealed class CommandState
	{
		private Connection connection;

		private object connectionState;

		private int kind;

		private string firstName;

		private string secondName;

		private string thirdName;

		private int[] values;

		private int rangeStart;

		private int rangeEnd;

		private int index;

		private string detail;

		internal CommandState(Connection connection)
		{
			this.connection = connection;
			// Read once here, so if connection.dsa is later reassigned, this field keeps the
			// earlier value.
			this.connectionState = connection.dsa;
		}

		internal void ConfigureWithArray(string firstName, string secondName, string thirdName, int[] values)
		{
			this.kind = 1;
			this.firstName = firstName;
			this.secondName = secondName;
			this.thirdName = thirdName;
			this.values = values;
		}

		internal void ConfigureWithRange(string firstName, string secondName, string thirdName, int rangeStart, int rangeEnd)
		{
			this.kind = 2;
			this.firstName = firstName;
			this.secondName = secondName;
			this.thirdName = thirdName;
			this.rangeStart = rangeStart;
			this.rangeEnd = rangeEnd;
		}

		internal void SetIndexedDetail(int index, string detail)
		{
			this.kind = 3;
			this.index = index;
			this.detail = detail;
		}

		internal void SetText(string text)
		{
			// Each setter writes only its own fields, so values from an earlier configuration stay
			// in the rest; text is stored in secondName.
			this.kind = 4;
			this.secondName = text;
		}

		internal void SetTriple(string firstName, string secondName, string thirdName)
		{
			this.kind = 5;
			this.firstName = firstName;
			this.secondName = secondName;
			this.thirdName = thirdName;
		}

		internal bool IsUnset()
		{
			return this.kind == 0;
		}
	}
}
