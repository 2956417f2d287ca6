namespace App.Records
{
	internal sealed class KeyedRecord : CommandException
	{
		public KeyedRecord(string code,string message) : base (code,message) {}

	}
}
