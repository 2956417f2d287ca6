/*
 * A shell session that opens a "session" channel, optionally sends a pty request, starts the shell
 * and then sends command lines, all under a lock on q. When a shell prompt or prompt expression is
 * set, OpenSession and SendInput call XX() until jxq turns true. ProcessIncomingData sets jxq
 * after each chunk by scanning receiveBuffer, and answers the extra user and password prompts
 * along the way. Output, status, warnings and messages go to the OutputSink bound in the
 * constructor or in Bind; with none bound, the forwarding methods do nothing.
 */
using System;
using System.Threading;

namespace NetSuiteConnector
{
	internal sealed class InteractiveShell : SessionBase
	{
		internal static byte[] SharedBuffer;

		private byte[] shellPrompt = Buffers.D;

		private byte[] extraUserPrompt = Buffers.D;

		private byte[] extraUser = Buffers.D;

		private byte[] extraPasswordPrompt = Buffers.D;

		private byte[] extraPassword = Buffers.D;

		/// <summary>
		/// When shellPrompt and shellPromptExpression are both empty, no waiting or prompt scanning
		/// takes place.
		/// </summary>
		private string shellPromptExpression = "";

		private ByteBuffer receiveBuffer = new ByteBuffer();

		private OutputSink outputSink = null;


		/// <summary>
		/// The first argument is kept as outputSink only when it is an OutputSink.
		/// </summary>
		public InteractiveShell(object ab, object ag) : base(ab, ag)
		{
			bool ah;

			ah = !(ab is OutputSink);

			if (!ah)
			{
				outputSink = (OutputSink)ab;
			}

			ResetState();
		}

		/// <summary>
		/// Restores the prompt settings and gives receiveBuffer a new instance; Reinitialize calls
		/// this after the base reset.
		/// </summary>
		private void ResetState()
		{
			shellPrompt = Buffers.D;

			jxl = true;
			jxm = "vt100";
			extraUserPrompt = Buffers.D;
			extraUser = Buffers.D;
			extraPasswordPrompt = Buffers.D;
			extraPassword = Buffers.D;

			shellPromptExpression = "";
			receiveBuffer = new ByteBuffer();
		}

		public override void Bind(object ab)
		{
			bool ah;

			ah = !(ab is OutputSink);

			if (!ah)
			{
				outputSink = (OutputSink)ab;
			}

			base.Bind(ab);
		}

		public override void Unbind()
		{
			outputSink = null;

			base.Unbind();

			return;
		}

		public override void Reinitialize()
		{
			base.Reinitialize();

			ResetState();

			return;
		}

		/// <summary>
		/// For each known name, a true ab.J() returns the current value as text; otherwise ab.x()
		/// is stored and "" is returned. Unknown names fall through to the base class.
		/// </summary>
		protected internal override string GetSettingValue(SyncSource ab)
		{
			bool ah;


			ah = !ab.d("ShellPrompt");

			if (!ah)
			{
				ah = !ab.J();

				if (!ah)
				{
					return EdiText.ey(shellPrompt);
				}

				shellPrompt = EdiText.ee(ab.x());
			}
			else
			{
				ah = !ab.d("ShellPromptExpression");

				if (!ah)
				{
					ah = !ab.J();

					if (!ah)
					{
						return shellPromptExpression;
					}

					shellPromptExpression = ab.x();
				}
				else
				{
					ah = !ab.d("ExtraUserPrompt");

					if (!ah)
					{
						ah = !ab.J();

						if (!ah)
						{
							return EdiText.ey(extraUserPrompt);
						}

						extraUserPrompt = EdiText.ee(ab.x());
					}
					else
					{
						ah = !ab.d("ExtraUser");

						if (!ah)
						{
							ah = !ab.J();

							if (!ah)
							{
								return EdiText.ey(extraUser);
							}

							extraUser = EdiText.ee(ab.x());
						}
						else
						{
							ah = !ab.d("ExtraPasswordPrompt");

							if (!ah)
							{
								ah = !ab.J();

								if (!ah)
								{
									return EdiText.ey(extraPasswordPrompt);
								}

								extraPasswordPrompt = EdiText.ee(ab.x());
							}
							else
							{
								ah = !ab.d("ExtraPassword");

								if (!ah)
								{
									ah = !ab.J();

									if (!ah)
									{
										return EdiText.ey(extraPassword);
									}

									extraPassword = EdiText.ee(ab.x());
								}
								else
								{
									// UpdateTerminalSize with a false ab.J() matches none of the
									// names here and ends up in the base class.
									ah = !ab.d("UpdateTerminalSize") || !ab.J();

									if (!ah)
									{
										ah = !jxl;

										if (!ah)
										{
											f(jxo, jxt, jxu, jxv);
										}
									}
									else
									{
										ah = !ab.d("StripANSI");

										if (!ah)
										{
											ah = !ab.J();

											if (!ah)
											{
												return K() ? "True" : "False";
											}

											O(ab.s());
										}
										else
										{
											return base.GetSettingValue(ab);
										}
									}
								}
							}
						}
					}
				}
			}

			return "";
		}

		protected internal override void OpenSession()
		{
			object ag;

			bool ab;

			bool ah;


			ag = q;
			ab = false;

			try
			{
				// The ref flag records whether the lock was taken, so the outer finally releases
				// it only in that case.
				Monitor.Enter(ag, ref ab);

				try
				{
					base.OpenSession();

					jxo = rP("session");

					ah = !jxl;

					if (!ah)
					{
						s(jxo, r(), jxt, jxu, jxv, EdiText.ey(k));
					}

					V(jxo, "shell", null);

					ah = shellPrompt.Length <= 0 && (shellPromptExpression == null || !(shellPromptExpression.Length > 0));

					if (!ah)
					{
						while (!jxq)
						{
							XX();
						}
					}
				}
				finally
				{
					// XS() runs however the inner block ends, before the lock is released.
					XS();
				}
			}
			finally
			{
				ah = !ab;

				if (!ah)
				{
					Monitor.Exit(ag);
				}
			}
		}

		public override void SendInput(string ab)
		{
			object ah;

			bool ag;

			bool aj;


			ah = q;
			ag = false;

			try
			{
				Monitor.Enter(ah, ref ag);

				try
				{
					// Null or empty input sends nothing.
					aj = ab == null || !(ab.Length > 0);

					if (!aj)
					{
						aj = Bt();

						if (!aj)
						{
							d(C(), l());
						}

						receiveBuffer.G();

						Q();

						// The line ending N() is added unless it is already present; the result is
						// kept in J and written to jxo as bytes.
						aj = ab.EndsWith(N(), StringComparison.Ordinal);

						if (!aj)
						{
							ab += N();
						}

						J = ab;

						jxo.Q(EdiText.ee(J));

						// The wait mirrors OpenSession: with a prompt configured, the call returns
						// only after ProcessIncomingData has set jxq.
						aj = shellPrompt.Length <= 0 && (shellPromptExpression == null || !(shellPromptExpression.Length > 0));

						if (!aj)
						{
							while (!jxq)
							{
								XX();
							}
						}
					}
				}
				finally
				{
					XS();
				}
			}
			finally
			{
				aj = !ag;

				if (!aj)
				{
					Monitor.Exit(ah);
				}
			}
		}

		public override void ForwardStatus(int ab, string ag)
		{
			bool ah;


			ah = outputSink == null;

			if (!ah)
			{
				outputSink.FS(ab, ag);
			}

			return;
		}

		public override void ForwardWarning(int ab, string ag)
		{
			bool ah;


			ah = outputSink == null;

			if (!ah)
			{
				outputSink.Fn(ab, ag);
			}

			return;
		}

		public override void ForwardMessage(int ab, string ag)
		{
			bool ah;


			ah = outputSink == null;

			if (!ah)
			{
				outputSink.FF(ab, ag);
			}

			return;
		}

		public override void ForwardData(byte[] ab)
		{
			bool ag;


			ag = outputSink == null;

			if (!ag)
			{
				outputSink.kRh(ab);
			}

			return;
		}

		public override void ProcessIncomingData(byte[] ab)
		{
			bool ag;


			ag = outputSink == null;

			if (!ag)
			{
				outputSink.kRS(ab);
			}


			// The user prompt is checked before the password prompt, and the shell prompt only
			// when neither matches, so a chunk that gets a login reply never ends the wait.
			ag = shellPrompt.Length <= 0 && (shellPromptExpression == null || !(shellPromptExpression.Length > 0));

			if (!ag)
			{
				receiveBuffer.A(ab);

				ag = !MatchesPrompt(receiveBuffer.u(), extraUserPrompt);

				if (!ag)
				{
					Ih(AppendLineEnding(extraUser));
				}
				else
				{
					ag = !MatchesPrompt(receiveBuffer.u(), extraPasswordPrompt);

					if (!ag)
					{
						Ih(AppendLineEnding(extraPassword));
					}
					else
					{
						jxq = MatchesPrompt(receiveBuffer.u(), shellPrompt) || MatchesExpression(receiveBuffer.u(), shellPromptExpression);
					}
				}

				receiveBuffer.b(ab);
			}

			return;
		}


		private byte[] AppendLineEnding(byte[] ab)
		{
			string ag;

			byte[] ah;

			bool aj;


			ag = EdiText.ey(ab);

			aj = ag.EndsWith(N(), StringComparison.Ordinal);

			if (!aj)
			{
				ag += N();
			}

			ah = EdiText.ee(ag);

			return ah;
		}

		/// <summary>
		/// An empty pattern never matches. If ByteBuffer.l returns false, trailing spaces (byte 32)
		/// are dropped and the test repeats: a 7-byte buffer ending in two spaces is retried on its
		/// first 5 bytes, while an all-space buffer or one with no trailing space is not retried.
		/// </summary>
		private bool MatchesPrompt(byte[] ab, byte[] ag)
		{
			bool ah;

			int aj;

			byte[] ak;

			bool al;


			bool am = ag.Length > 0;

			if (!am)
			{
				al = false;
			}
			else
			{
				ah = ByteBuffer.l(ab, ag);

				am = ah;
				if (!am)
				{
					aj = ab.Length;

					while (aj > 0 && ab[aj - 1] == 32)
					{
						aj--;
					}

					am = aj <= 0 || !(aj < ab.Length);

					if (!am)
					{
						ak = new byte[aj];

						ArrayCopier.N(ab, 0, ak, 0, aj);

						ah = ByteBuffer.l(ak, ag);
					}
				}

				al = ah;
			}

			return al;
		}

		/// <summary>
		/// Null or empty expressions never match; otherwise a new PatternMatcher with argument 2
		/// tests the buffer, decoded by EdiText.ey, on every call.
		/// </summary>
		private bool MatchesExpression(byte[] ab, string ag)
		{
			PatternMatcher ah;

			bool aj;

			bool ak = ag == null || !(ag.Length > 0);

			if (!ak)
			{
				ah = new PatternMatcher(ag, 2);

				aj = ah.s(EdiText.ey(ab));
			}
			else
			{
				aj = false;
			}

			return aj;
		}
	}
}
