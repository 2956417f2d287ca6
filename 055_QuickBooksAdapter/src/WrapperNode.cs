/*
 * Forwards nearly every call to the single target node stored by SetTarget, and passes query and
 * conversion results from that target through two abstract mapping hooks that subclasses supply.
 * SetTarget must run before any member that uses the target.
 */
using System;
namespace QuickBooksAdapter
{
	internal abstract class WrapperNode : NodeBase
	{
		#region FIELD variables

		private ISelectable P;
		private JsonFragmentList<ISelectable> f;

		#endregion // FIELDS variables


		#region ABSTRACT methods and construction

		protected abstract IElement MapTranslated( IElement element );

		protected abstract IElement MapDirect( IElement element );

		protected WrapperNode( string name, INodeBase parent ) : base( name, parent )
		{
		}
		#endregion // ABSTRACT methods and construction

		#region PUBLIC methods

		protected INodeBase GetScope()
		{
			INodeBase r; 
			{
				r = P;
			}

			return r;
		}

		public override void SetTarget( ISelectable source, ISelectable target )
		{
			P = target;
			// Dropping the cached child list makes GetChildren rebuild it around the new target.
			f = null;
		}


		public override JsonFragmentList<ISelectable> GetChildren()
		{
			JsonFragmentList<ISelectable> r = null; 
			// The child list is built once and cached as a one-element list holding the target;
			// with no target it stays null.
			if( !( f == null ) )
			{
				r = f;
			}
			else if( !( P == null ) )
			{
				f = new JsonFragmentList<ISelectable>();
				f.Add( P );
				r = f;
			}
			else
			{
				r = f;
			}

			return r;
		}

		public override bool IsValid()
		{
			bool r; 
			r = P.IsValid();

			return r;
		}


		public override string GetText()
		{
			string r; 
			r = P.GetText();

			return r;
		}

		public override void Accept( ITableModel model )
		{
			P.Accept( model );
		}

		protected override IElement TranslateQuery( IEntityCollection entities )
		{
			IElement r; 
			// Query translation pairs CT with MapTranslated, while Convert pairs Convert with
			// MapDirect.
			r = MapTranslated( P.CT( entities ) );

			return r;
		}


		public override IElement Convert( IEntityCollection entities )
		{
			IElement r; 
			r = MapDirect( P.Convert( entities ) );

			return r;
		}

		protected override ColumnInfo GetFragment(int index, int length)
		{
			ColumnInfo r; 
			// Without a target this node answers through l(index) itself, and length goes unused.
			r = (  P == null ) ? this.l( index ) : P.HF( index, length );

			return r;
		}

		#endregion // PUBLIC methods

	}

}
