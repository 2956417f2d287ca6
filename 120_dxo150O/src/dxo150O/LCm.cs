/*
 * Implements rsb:render: it loads the template script named by the template attribute and runs it
 * in a child context with its own _input item. The output goes straight on, or through a capture
 * buffer to the outer output or to an attribute named by to. He takes rsb:catch and rsb:finally
 * children, and any other child sets nestingError. A render fails when its script is already on
 * the running-script stack context.I.bex, which Hl pushes before running and pops in finally.
 */
#region Imports

using dx150O;
using dtt150O;
using System;
using dxo150O;

#endregion

namespace dxo150O
{
internal sealed class LCm : Lxs, LVV, LxN

{
	private Lkm node;
	private LfN inputItems;
	private LfN outputItems;
	private LfN template = null;
	private LfN target = null;
	internal LfU p = null;
	private LGY catchHandlers = new LGY();
	private string nestingError = null;
	private CodedException pendingError = null;
	private LVs inputItem = new LVs("rsb:render input item");
	private string onError = null;
	private string[] templateParts = new string[2];

	public LCm(Lkm node)
	{
		this.node = node;
		catchHandlers = new LGY();
		LGU attributes;
		Lkk attribute;
		string name;
		string value;

		for(attributes = node.cbb.b(); attributes.He(); )
		{
			attribute = (Lkk)attributes.HX();
			name = attribute.O();
			value = attribute.g();

			if (name.ToLower().StartsWith("template"))
			{
				template = new LfN(value, this.node);
			}
			else
			{
				if (LNG.b(name, "in") || LNG.b(name, "input"))
				{
					inputItems = new LfN(value, this.node);
				}
				else
				{
					if (LNG.b(name, "out") || LNG.b(name, "output"))
					{
						outputItems = new LfN(value, this.node);
					}
					else
					{
						if (LNG.b(name, "to"))
						{
							target = new LfN(value, this.node);
						}
						else
						{
							if (LNG.b(name, "onerror"))
							{
								onError = value;
							}
							else
							{
								throw new LVE("rsb:render", "Unknown keyword parameter " + name + ".", this.node);
							}
						}
					}
				}
			}
		}

		if (template == null) throw new LVE("rsb:render", "The parameter template must be specified.", this.node);

		if (nestingError != null) throw new LVE("rsb:render", nestingError, this.node);
	}

	public void Hl(LOW context)
	{
		context.i();
		context.Va(node.cbd);
		LOW outer = context;
		LOW inner = null;
		LNY capture = null;
		// The template value is split into templateParts, with inputItem passed in, and part 0 is
		// resolved against scriptPath.
		LDC.F(template.d(context), inputItem, templateParts);
		string scriptPath = (string)context.K.c();
		Lfi script = new Lfi(LDC.i(context, scriptPath, templateParts[0]), scriptPath);
		script.h();

		string scriptKey = LDC.FA(LDC.J(script.S.h()));
		int index;
		LVC running;
		string runningKey;

		for(index = 0; index < context.I.bex.b(); index++)
		{
			running = (LVC)context.I.bex.x(index);
			runningKey = LDC.FA(LDC.J(running.h()));

			if (runningKey.Equals(scriptKey))
				throw new LVE("rsb:render", "Unable to render template because " +
					"scripts circular references.",  node);
		}

		context.I.bex.R(script.S);

		// Output is captured when it must go to an attribute, or when onerror is clear, so nothing
		// reaches the outer output unless the script finishes.
		if (target != null || (onError != null && LNG.b(onError, "clear")))
		{
			capture = new LNY();
			inner = context.F(this, null, capture);
		}
		else
		{
			inner = context.F(this, null, outer.lW());
		}

		inner.I = outer.I;
		inner.r = outer.r;

		LVs input = inner.J("_input");
		input.Hz(inputItem);

		if (inputItems != null)
		{
			// Named input items are merged into _input after inputItem, and a missing one stops
			// the render; output items are shared with the inner context under their bik key.
			LGY names = LDC.Z(inputItems.d(context).ToLower(), null);
			LVs item;

			for(index = 0; index < names.R(); index++)
			{
				item = context.F((string)names.c(index));

				if (item == null) throw new LVE("rsb:render", "Item " + (string)names.c(index) +
					" used as an input item does not exist.", node);

				input.Hz(item);
			}
		}

		if (outputItems != null)
		{
			LGY names = LDC.Z(outputItems.d(context).ToLower(), null);
			LVs item;

			for(index = 0; index < names.R(); index++)
			{
				item = outer.M((string)names.c(index));
				inner.bkb.g(item.bik, item);
			}
		}

		try
		{
			try
			{
				script.c(inner);

				if (capture != null)
				{
					byte[] data = capture.t();

					try
					{
						if (data != null && data.Length > 0)
						{
							if (target == null)
							{
								outer.lW().HX(data);
							}
							else
							{
								string name = target.d(context);
								// A to value such as res.body stores the text in attribute body of
								// item res; without a dot it goes to the current item,
								// context.Z().
								int dot = name.IndexOf('.');
								LVs destination;

								if (dot > 0)
								{
									destination = context.J(LNG.M(name, 0, dot));
									name = LNG.F(name, dot + 1);
								}
								else
								{
									destination = context.Z();
								}

								destination.vT(name, LkD.L(data));
							}
						}
					}
					catch (Exception ex)
					{
						throw new LVE("rsb:render", LkV.U(ex), node);
					}
				}
			}
			catch (LVi)
			{
			}
			catch (CodedException error)
			{
				HandleError(context, error);
			}
		}
		finally
		{
			context.I.bex.V();

			try
			{
				if (p != null)
				{
					p.Hl(context);
				}
			}
			finally
			{
				// A pending error is raised only after the stack pop and the rsb:finally block,
				// and it is cleared first so a later run starts without it.
				if (pendingError != null)
				{
					CodedException error = pendingError;
					pendingError = null;
					throw error;
				}
			}
		}
	}

	/// <summary>
	/// Catch handlers run in order, each given the error, until one reports through V that it
	/// handled it. A handler that throws replaces the original error, and an unhandled error is
	/// kept in pendingError for Hl to rethrow.
	/// </summary>
	private void HandleError(LOW context, CodedException error)
	{
		bool handled = false;

		try
		{
			int index; LVO handler;

			for(index = 0; index < catchHandlers.R(); index++)
			{
				handler = (LVO)catchHandlers.c(index);
				handler.M(error);
				handler.Hl(context);

				if (handled = handler.V())
				{
					break;
				}
			}
		}
		catch (CodedException handlerError)
		{
			pendingError = handlerError;
			handled = true;
		}

		if (!handled)
		{
			pendingError = error;
		}
	}

	public void He(Lkm child)
	{
		if (child.u is LVO)
		{
			node.V(child);
			catchHandlers.N(child.u);
			return;
		}

		if (child.u is LfU)
		{
			if (p == null)
			{
				p = (LfU)child.u;
			}
			else
			{
				throw new LVE("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", node);
			}

			node.V(child);
			return;
		}

		nestingError = "Only rsb:catch or rsb:finally may be used within rsb:render.";
	}

	public void Kz(LOW context, LVs item)
	{
	}
}
}
