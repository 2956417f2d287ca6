using System;
using System.Web;

namespace cos160P {
	internal class AssociationOperation: OdataCommandBase, ICommandHandler, IInfoProvider {
		public void Execute(RequestContext context) {
			c(context);
			ExecuteOperation2(context);
		}
		public void ExecuteOperation2(RequestContext context) {
			ICommandHandler handler=null;
			// The name is matched with case-sensitive Equals. Any name other than the four below
			// leaves handler null.
			string operationName=p.Og("operationname");
			if(operationName.Equals("odataCreateAssociation")) {
				handler=new HMu();
			} else if(operationName.Equals("odataListAssociations")) {
				handler=new HMs();
			} else if(operationName.Equals("odataRemoveAssociation")) {
				handler=new HMM();
			} else if(operationName.Equals("odataSearch")) {
				handler=new HMT();
			}
			// The id is set on cjq before JC receives it, so the handler is given it along with
			// the other cjq attributes.
			cjq.SetAttr("id",h(false,cjq));
			I.Clear();
			context.JC(handler,cjq,this);
			// Contains is case-sensitive. The three names containing "Association" take the copy
			// branch, while odataSearch goes to o().
			if(!(operationName.Contains("Association"))) {
				o();
			} else {
				CopyAssociations();
			}
			return;
		}
		public void CopyAssociations() {
			ServiceHost service=(ServiceHost)p.UJ("language.service");
			HOT connection=service.OB("_connection");
			for (int index=0;index<I.Or();index++) {
				ColumnCopier source=(ColumnCopier)I.A(index);
				ColumnCopier target=((ColumnProxy)(p.OF())).u();
				target.k(source.k());
				target.i(source.b());
				p.OL();
			}
			return;
		}
		/// <summary>
		/// Returns a fixed rsb:info fragment: operationname is the required input, any other input
		/// is allowed, and the outputs are id plus arbitrary values.
		/// </summary>
		public string GetAssociationInfo() {
			TextBuilder info=new TextBuilder();
			info.UC("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
			info.UC("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
			info.UC("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.UC("<output name='id'             desc='Id of the returned entity.' />");
			info.UC("<output name='*'              desc='Entities may be returned with many values.' />");
			info.UC("</rsb:info>");
			string text=info.ToString();
			return text;
		}
		/// <summary>
		/// The cast means any item that is not a ColumnProxy throws InvalidCastException before
		/// anything is added.
		/// </summary>
		public new void CollectResult(HOT item) {
			ColumnCopier result=(((ColumnProxy)item).u());
			I.Add(result);
		}
	} //AssociationOperation
}
