/*
 * Runs a wrapped operation and lets a set of transformer objects intercept the items it produces.
 * Exec stores the context and calls U, which picks the operation type and creates the matching
 * transformers. Each transformer then prepares through sr. Next nt runs the inner operation with
 * this object as its callback, and each transformer finishes through si. Items from the inner
 * operation arrive in FireItem, where transformers may consume them; items nobody consumes go on
 * to the output. U must run only after V is set, because it reads the input item and the inputs
 * through V.
 */
using System;
using MelmeTro;
using dwo230R;
using cwh230R;
using System.Collections.Generic;

namespace dwo230R
{
	internal partial class jFZ : MelmeTro.RSBOperation, MelmeTro.RSBCallback
	{
		protected internal MelmeTro.RSBContext V = null;
		private MelmeTro.RSBOperation innerOperation = null;
		/// <summary>
		/// The three code-keyed tables describe candidate transformers: transformerTypes holds the
		/// type to instantiate, transformerOperations the operation it serves, and transformerCodes
		/// lists the codes that U walks.
		/// </summary>
		private Nmy<int, System.Type> transformerTypes = new Nmy<int, System.Type>();
		private Nmy<int, jFZ.IG> transformerOperations = new Nmy<int, jFZ.IG>();
		private jNB<int> transformerCodes = new jNB<int>();
		private jFZ.IG operationType = jFZ.IG.None;
		/// <summary>
		/// Instances persist across Exec calls, and U skips any type already present, so running
		/// Exec again adds no duplicates.
		/// </summary>
		private BmU<jRl> transformers = new BmU<jRl>();
		private bool copyInputToOutput = false;

		public jFZ()
		{
		}

		public virtual void Exec(MelmeTro.RSBContext context)
		{
			V = context;
			this.U();
			jRl transformer;
			jNh<jRl> iterator = this.transformers.M();

			bool skip;
			try
			{
				while (iterator.MoveNext())
				{
					transformer = iterator.Current;
					transformer.sr(V);
				}
			}
			finally
			{
				skip = iterator == null;
				if (!skip)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}

			nt();
			iterator = this.transformers.M();
			try
			{
				while (iterator.MoveNext())
				{
					transformer = iterator.Current;
					transformer.si(context);
				}
			}
			finally
			{
				skip = iterator == null;
				if (!skip)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}
		}

		/// <summary>
		/// A subclass that sets no inner operation must override this. By default it forwards the
		/// current input item to innerOperation and routes that operation's output back through
		/// FireItem.
		/// </summary>
		public virtual void nt()
		{
			bool skip = !(this.innerOperation == null);
			if (!skip)
			{
				throw jeN.R("You must override this method.");
			}
			else
			{
				V.Call(innerOperation, V.GetInputItem(), this);
			}
		}

		public void FireItem(MelmeTro.RSBItem item)
		{
			bool consumed = false;
			jRl transformer;
			jNh<jRl> iterator = this.transformers.M();

			bool skip;
			try
			{
				while (iterator.MoveNext())
				{
					transformer = iterator.Current;

					// Every transformer receives the item through sG. Only one whose cl() is true
					// acts on it through sV; it may mark the item consumed through cy(), and when
					// cj() is true the remaining transformers are skipped.
					transformer.sG(item);

					skip = !transformer.cl();
					if (!skip)
					{
						transformer.sV(item);

						skip = !transformer.cy();
						if (!skip)
						{
							consumed = true;
						}

						skip = !transformer.cj();
						if (!skip)
						{
							break;
						}
					}
				}
			}
			finally
			{
				skip = iterator == null;
				if (!skip)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}

			// An item no transformer consumed is pushed. If copyInputToOutput is set, the output
			// item's attributes are first replaced with a copy of the input item's.
			skip = consumed;
			if (!skip)
			{
				skip = !copyInputToOutput;
				if (!skip)
				{
					jeQ.R(item, V.GetOutputItem());
				}

				V.PushItem();
			}
		}

		public void U()
		{
			int code;
			// The type is read from the '_op' attribute only while it is still None, so a type
			// chosen earlier, or one set through E, is kept.
			bool skip = !(operationType == jFZ.IG.None);
			if (!skip)
			{
				E(V.GetInputItem().GetAttr("_op"));
			}

			System.Collections.IEnumerator codes = transformerCodes.GetEnumerator();
			try
			{
				while (codes.MoveNext())
				{
					code = (int)codes.Current;

					// A transformer is created only when three things hold: its operation equals
					// the current type, that operation is enabled, and no existing transformer has
					// exactly the same runtime type.
					skip = !this.transformerOperations.b(code).Equals(operationType) || !IsOperationEnabled(operationType) || jeQ.o(this.transformers.A(), transformerTypes.b(code));
					if (!skip)
					{
						this.transformers.Add((jRl)jeQ.R(transformerTypes.b(code)));
					}
				}
			}
			finally
			{
				System.IDisposable disposable = codes as System.IDisposable;
				skip = disposable == null;
				if (!skip)
				{
					disposable.Dispose();
				}
			}

			this.copyInputToOutput = KK.Rk(V.GetInput("copyitemtooutputitem"), false);
		}

		/// <summary>
		/// Only Select can be disabled; it is off whenever Wa.bt returns true for V. Every other
		/// type is always enabled.
		/// </summary>
		private bool IsOperationEnabled(jFZ.IG type)
		{
			bool enabled;
			bool skip = !type.Equals(jFZ.IG.Select);
			if (!skip)
			{
				enabled = !Wa.bt(V);
			}
			else
			{
				enabled = true;
			}

			return enabled;
		}

		/// <summary>
		/// Tries select, insert, update, listviews, listtables and listcolumns in that order
		/// through KK.mY; any other name, or one KK.mY does not match, leaves the type None.
		/// </summary>
		public void E(string operation)
		{
			bool skip;
			skip = !KK.mY(operation, "select", true);
			if (!skip)
			{
				operationType = jFZ.IG.Select;
			}
			else
			{
				skip = !KK.mY(operation, "insert", true);
				if (!skip)
				{
					operationType = jFZ.IG.Insert;
				}
				else
				{
					skip = !KK.mY(operation, "update", true);
					if (!skip)
					{
						operationType = jFZ.IG.Update;
					}
					else
					{
						skip = !KK.mY(operation, "listviews", true);
						if (!skip)
						{
							operationType = jFZ.IG.ListViews;
						}
						else
						{
							skip = !KK.mY(operation, "listtables", true);
							if (!skip)
							{
								operationType = jFZ.IG.ListTables;
							}
							else
							{
								skip = !KK.mY(operation, "listcolumns", true);
								if (!skip)
								{
									operationType = jFZ.IG.ListColumns;
								}
								else
								{
									operationType = jFZ.IG.None;
								}
							}
						}
					}
				}
			}
		}

		public string Info()
		{
			string info;

			info = "";

			return info;
		}
	}

}
