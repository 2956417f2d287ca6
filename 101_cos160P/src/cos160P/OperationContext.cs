/*
 * Gives operation code access to a running ExecutionContext. It wraps the context's current, input
 * and output items in ColumnProxy objects. Getters read the current item, while setters,
 * ClearAttrs and Commit act on the input item. The Call* and Invoke* methods check a name or
 * handler and optional input, callback and output items, then pass them to context.N by name or to
 * context.C by handler. Commit sends the input item to the result callback and then empties it, so
 * each commit yields one result. The Query methods run a CallRequest and turn its result list into
 * proxies.
 */
using System;

namespace cos160P {
internal sealed class OperationContext : RequestContext
{ 
	/// <summary>
	/// Receives the committed items
	/// </summary>
	private IResultCallback resultCallback = null;
	private ExecutionContext context = null;            
	/// <summary>
	/// These are proxies over the context's items. The input and output proxies get y(true) when
	/// built, and the current proxy does not.
	/// </summary>
	private ColumnProxy currentItem = null;     
	private ColumnProxy outputItem = null;     
	private ColumnProxy inputItem = null;    

	public OperationContext( ExecutionContext context)
	{
		this.context = context;
		ColumnCopier item = context.j();
		// A proxy stays null when the context supplies no item, so the matching Get*Item method
		// then returns null.
		if (item != null)
		{
			this.inputItem = new ColumnProxy(item);
			this.inputItem.y(true);
		} 

		item = context.l();
		if (item != null)
		{
			this.currentItem = new ColumnProxy(item);
		} 

		item = context.b();
		if (item != null)
		{
			this.outputItem = new ColumnProxy(item);
			this.outputItem.y(true);
		} 

		this.resultCallback = context.k();
	}

	/// <summary>
	/// Unlike the other constructor, this one needs non-null input and output, because it calls
	/// y(true) on both directly.
	/// </summary>
	public OperationContext( ExecutionContext context,  ColumnProxy current,  ColumnProxy input,  ColumnProxy output,  IResultCallback callback)
	{
		this.context = context;
		this.inputItem = input;
		this.inputItem.y(true);
		this.currentItem = current;
		this.outputItem = output;
		this.outputItem.y(true);
		this.resultCallback = callback;
	}

	/// <summary>
	/// Calls another operation
	/// </summary>
	/// <param name="operation">Operation name</param>
	public void CallOperation( String operation)
	{
		// Only a null name is rejected; an empty name still goes on to context.N.
		if (operation == null)
		{
			throw new MelmeTroException("rsb:call", "The operation must be specified.");
		} 

		// The null casts select the context.N overload that takes ColumnCopier and
		// IResultCallback, so no input, callback or extra items are passed.
		this.context.N(operation, (ColumnCopier)null, (IResultCallback)null, (ColumnCopier)null, (ColumnCopier)null);
	}

	/// <summary>
	/// Calls another operation
	/// </summary>
	public void CallOperationRef( ICommandHandler operation )
	{
		if (operation == null)
		{
			throw new MelmeTroException("rsb:call", "The operation must be specified.");
		} 

		this.context.C(operation, null, null, null, null);
	}

	/// <summary>
	/// Calls another operation with an input item
	/// </summary>
	public void CallWithInput( ICommandHandler operation,  HOT input )
	{
		// Passing a null name forces the handler branch of InvokeOperation.
		this.InvokeOperation(null, operation, input);
	}

	public void InvokeOperation( String name,  ICommandHandler operation,  HOT input )
	{
		ColumnProxy item = null;
		// At least one of name or operation is required. When both are given, the name wins and
		// context.N is used.
		if (name == null && operation == null)
		{
			throw new MelmeTroException("rsb:call", "The operation must be specified.");
		} 

		// A missing input is replaced by a new empty item, so the proxy cast below always has
		// something to unwrap.
		if (input == null)
		{
			input = new ColumnProxy(new ColumnCopier());
		} 

		// Only ColumnProxy inputs, such as those from CreateEmptyItem or the item getters, are
		// accepted. Any other HOT implementation is refused.
		if (input is ColumnProxy)
		{
			item = (ColumnProxy)(input);
		}
		else
		{
			throw new MelmeTroException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
		} 

		if (name != null)
		{
			this.context.N(name, item.u(), (IResultCallback)null, (ColumnCopier)null, (ColumnCopier)null);
		}
		else
		{
			this.context.C(operation, item.u(), null, null, null);
		} 
	}

	/// <summary>
	/// Calls another operation and passes its results to a callback
	/// </summary>
	public void CallWithCallback( ICommandHandler operation,  HOT input,  IInfoProvider callback)
	{
		this.InvokeWithCallback(null, operation, input, callback);
	}

	public void InvokeWithCallback( String name,  ICommandHandler operation,  HOT input,  IInfoProvider callback)
	{
		ColumnProxy item = null;
		CallbackAdapter adapter = null;
		if (name == null && operation == null)
		{
			throw new MelmeTroException("rsb:call", "The operation must be specified.");
		} 

		if (input == null)
		{
			input = new ColumnProxy(new ColumnCopier());
		} 

		if (input is ColumnProxy)
		{
			item = (ColumnProxy)(input);
		}
		else
		{
			throw new MelmeTroException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
		} 

		// The IInfoProvider is wrapped in a CallbackAdapter so it can be passed where an
		// IResultCallback is expected.
		adapter = new CallbackAdapter(callback);
		if (name != null)
		{
			this.context.N(name, item.u(), (IResultCallback)adapter, (ColumnCopier)null, (ColumnCopier)null);
		}
		else
		{
			this.context.C(operation, item.u(), adapter, null, null);
		} 
	}

	/// <summary>
	/// Calls another operation with input, callback and output items
	/// </summary>
	public void CallWithOutput( ICommandHandler operation,  HOT input,  IInfoProvider callback,  HOT output)
	{
		this.InvokeWithOutput(null, operation, input, callback, output);
	}

	public void InvokeWithOutput( String name,  ICommandHandler operation,  HOT input,  IInfoProvider callback,  HOT output)
	{
		ColumnProxy inputProxy = null;
		ColumnProxy outputProxy = null;
		CallbackAdapter adapter;
		if (name == null && operation == null)
		{
			throw new MelmeTroException("rsb:call", "The operation must be specified.");
		} 

		if (input == null)
		{
			input = new ColumnProxy(new ColumnCopier());
		} 

		// A missing output is created the same way as in CreateEmptyItem, with y(true) set.
		if (output == null)
		{
			output = new ColumnProxy(new ColumnCopier());
			((ColumnProxy)(output)).y(true);
		} 

		if (input is ColumnProxy)
		{
			inputProxy = (ColumnProxy)(input);
		}
		else
		{
			throw new MelmeTroException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
		} 

		if (output is ColumnProxy)
		{
			outputProxy = (ColumnProxy)(output);
		}
		else
		{
			throw new MelmeTroException("rsb:call", "The input item used with the call is not a valid MelmeTro item.");
		} 

		// An output proxy whose h() is false is refused before any operation runs.
		if (!outputProxy.h())
		{
			throw new MelmeTroException("rsb:call", "Input item cannot be used as an output item for another operation.");
		} 

		adapter = null;
		adapter = new CallbackAdapter(callback);
		if (name != null)
		{
			// The output item goes in the fourth argument, and the fifth is left null.
			this.context.N(name, inputProxy.u(), (IResultCallback)adapter, outputProxy.u(), (ColumnCopier)null);
		}
		else
		{
			this.context.C(operation, inputProxy.u(), adapter, outputProxy.u(), null);
		} 
	}

	/// <summary>
	/// Clears attributes of the input item
	/// </summary>
	public void ClearAttrs( String name )
	{
		// This acts on inputItem, the same item that SetAttribute writes and Commit emits.
		this.inputItem.ClearAttrs(name);
	}

	/// <summary>
	/// Constructs a new modifiable item
	/// </summary>
	public HOT CreateEmptyItem()
	{
		// The result is a ColumnProxy with y(true), like the context's input and output proxies,
		// so the Call*, Invoke* and Query methods accept it.
		ColumnCopier values = new ColumnCopier();
		ColumnProxy item = new ColumnProxy(values);
		item.y(true);
		HOT result = item;
		return result;
	}

	/// <summary>
	/// Returns the execution context
	/// </summary>
	public ExecutionContext GetContext()
	{  
		ExecutionContext result = this.context;
		return result;
	} 

	public HOT[] Query( String table,  HOT input,  HOT output)
	{
		// The first argument, this.context.U.V(), is shared with the handler-based queries; here a
		// table name takes the handler's place.
		CallRequest request = new CallRequest(this.context, (String)this.context.U.V(), table);
		HOT[] result = this.RunQuery(request, input, output);
		return result;
	}

	public String GetAttribute( String name )
	{ 
		String value = this.currentItem.GetAttr(name);
		return value;
	} 

	/// <summary>
	/// Returns the value of an attribute at the given position
	/// </summary>
	/// <param name="name">Attribute name</param>
	/// <param name="index">Position</param>
	public String GetAttributeAt( String name,  int index )
	{
		String value = this.currentItem.GetAttr(name, index);
		return value;
	}

	/// <summary>
	/// Returns the number of values of an attribute
	/// </summary>
	public int GetAttributeCount( String name )
	{
		int count = this.currentItem.GetAttrCount(name);
		return count;
	}

	public HOT GetCurrentItem()
	{
		HOT item = this.currentItem;
		return item;
	}

	public HOT GetOutputItem()
	{   
		HOT item = this.outputItem;
		return item;
	} 

	public HOT GetInputItem()
	{
		HOT item = this.inputItem;
		return item;
	}

	/// <summary>
	/// Resolves a value, returns null for no name
	/// </summary>
	public String ResolveValue( String name )
	{
		String value;
		// A null name gives null without a lookup; any other name is resolved by PathUtil.M
		// against the context.
		if (name == null)
		{
			value = null;
		}
		else
		{
			value = PathUtil.M(this.context, name);
		}
		return value;
	}

	/// <summary>
	/// Writes the input item as a result
	/// </summary>
	public void Commit()
	{
		// When blf.d is set, the item is first passed through ColumnCopier.t. The finally clause
		// clears every attribute ("*") even if WriteItem throws, so the next result always starts
		// from an empty input item.
		try
		{
			ColumnCopier values = this.inputItem.u();
			if (this.context.blf.d)
			{
				values = ColumnCopier.t(values, true);
			} 
			this.resultCallback.WriteItem(this.context, values);
		}
		finally
		{ 
			this.ClearAttrs("*");
		}
	}

	/// <summary>
	/// Sets title and description and writes the result
	/// </summary>
	public void SetTitle( String title,  String description )
	{
		// This sets rss:title and rss:description and commits at once, so those two and any
		// attributes set earlier form one result and are then cleared.
		this.inputItem.SetAttr("rss:title", title);
		this.inputItem.SetAttr("rss:description", description);
		this.Commit();
	}

	/// <summary>
	/// Sets an attribute
	/// </summary>
	/// <param name="key">Attribute name</param>
	/// <param name="value">Attribute value</param>
	public void SetAttribute( String key,  String value )
	{
		this.inputItem.SetAttr(key, value);
	}

	/// <summary>
	/// Sets an attribute at a position
	/// </summary>
	/// <param name="key">Attribute name</param>
	/// <param name="value">Attribute value</param>
	/// <param name="index">Position</param>
	public void SetIntAttribute( String key,  String value,  int index )
	{
		this.inputItem.SetAttr(key, value, index);
	}

	public object GetContextObject( String name )
	{
		object value = this.context.HH(name);
		return value;
	}

	/// <summary>
	/// Calls an operation and returns its output items
	/// </summary>
	public HOT[] QueryWithInput( ICommandHandler operation,  HOT input )
	{
		// This is the same as Query with a null output, so when two or more results come back, the
		// first one overwrites this object's output item.
		CallRequest request = new CallRequest(this.context, (String)this.context.U.V(), operation);
		HOT[] result = this.RunQuery(request, input, null);
		return result;
	}

	public HOT[] Query( ICommandHandler operation,  HOT input,  HOT output )
	{
		CallRequest request = new CallRequest(this.context, (String)this.context.U.V(), operation);
		HOT[] result = this.RunQuery(request, input, output);
		return result;
	}

	private HOT[] RunQuery( CallRequest request,  HOT input,  HOT output )
	{
		HOT[] items = new HOT[0];
		ObjectList results;
		int index;
		// Input is handed to context.HL only when given, and context.u() in the finally clause is
		// guarded by the same test, so the two calls stay paired even when the request throws.
		request.bke = CallRequest.g;
		try
		{
			if (input != null)
			{
				request.O = true;
				this.context.HL(((ColumnProxy)(input)).u());
			}
			else
			{
				request.O = false;
			} 

			if (output == null)
			{
				request.G(this.context);
			}
			else
			{
				request.G(this.context, ((ColumnProxy)(output)).u());
			} 

			results = request.W();
			// Results are used only when there are at least two. Index 0 is never returned; it is
			// copied into outputItem only when no explicit output was passed. For example, three
			// results yield a two-element array from indices 1 and 2. Zero or one result gives an
			// empty array and leaves outputItem untouched.
			if (results != null && results.Or() > 1)
			{
				if (output == null)
				{
					//the first result becomes the output item
					this.outputItem.CopyFrom(new ColumnProxy((ColumnCopier)(results.A(0))));
				} 

				items = new HOT[results.Or() - 1];
				index = 1;
				while (index < results.Or())
				{
					items[index - 1] = new ColumnProxy((ColumnCopier)(results.u(index)));
					++index;
				}
			} 
		}
		finally
		{ 
			if (input != null)
			{
				this.context.u();
			} 
		}
		return items;
	}
}
}
