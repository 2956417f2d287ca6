/*
 * Extends the Nd parser to capture success, code, message and result URL from a JSON response, and
 * to store an error in K when success is not true.
 */
namespace owo230N
{
	internal class hXV : Nd
	{
		private string success, errorCode, errorMessage, resultUrl;

		public hXV(rlK b): base(b)
		{
		}

		public override void oL(string b)
		{
			int code = 0;

			if (!alb.S())
			{
				string path = ale.ToString();

				if (path.Equals("/json/success"))
				{
					success = this.g;
				}
				else if (path.Equals("/json/code"))
				{
					errorCode = this.g;
					try
					{
						// Code 2003 is reported as the code 404; an IT thrown while reading the
						// code is swallowed, leaving code at 0.
						code = OK.Ax(errorCode, 0);
						if (code == 2003)
						{
							errorCode = "404";
						}
					}
					catch (IT)
					{
					}
				}
				else if (path.Equals("/json/message"))
				{
					errorMessage = this.g;
				}
				else if (path.Equals("/json/data/getResultUrl"))
				{
					resultUrl = this.g;
				}
			}

			if (ali.G() == 1 && !OK.AC(success, true))
			{
				// These six codes give an IV error; any other gives an IT named after the code, or
				// CoreException if it is empty, with the message "[code] message".
				if (code == 390110 || code == 390111 || code == 390113 || code == 390114 || code == 390115 || code == 390112)
				{
					((NK)this).K = new IV(errorCode, errorMessage);
				}
				else
				{
					string exceptionCode = !OK.ip(errorCode) ? errorCode : "CoreException";

					((NK)this).K = new IT(exceptionCode, OK.pW("[{0}] {1}", new string[] { errorCode, errorMessage }));
				}
			}

			base.oL(b);
		}

		public string N()
		{
			return resultUrl;
		}
	}
}
