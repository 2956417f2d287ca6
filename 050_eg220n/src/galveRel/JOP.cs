/*
 * Holds a DbCommand that V cancels when one is set; a null command is skipped.
 */
using System.Data.Common;
using galveRel;

namespace galveRel
{
	internal  class JOP : JOu
	{
		private DbCommand command;

		public JOP(JwA a, gAI b) : base(a, b)
		{

		}

		public void V()
		{

			bool noCommand = command == null;
			if (noCommand == false)
			{
				command.Cancel();
			}

		}
	}
}
