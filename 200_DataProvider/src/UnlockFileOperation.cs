/*
 * Clears a file's lock by sending a JSON body with a null lock through
 * FileLockCreate.SendLockUpdate; FileId is required.
 */
namespace DataProvider
{
	internal class UnlockFileOperation : IIdentified
	{
		public string GetIdentifier()
		{
			string result = null;
			return result;
		}

		public void Accept(RequestContext context)
		{
			string text = context.La("FileId");
			if (StringUtil.vO(text))
			{
				throw new DetailedException("", "FileId is required.");
			}
			FileLockCreate.SendLockUpdate("{\"lock\":null}", context, text);
		}
	}
}
