/*
 * Holds static registries: dmo maps nine operation names to the classes that run them, and d
 * collects fixed settings keyed by kRU values, among them a list of date formats. k stacks vZ
 * layers over one source, Ufk at the base, then UhZ, then kBE only in mode kkc.E, and returns the
 * topmost UkG.
 */
using System;
namespace fendavel {
internal class RBf {
	public static kJB<string,Type> dmo;
	public static kJB<string,Type> W;
	public static kRt d;
	public static vZ k(qB source,kkc mode){
		vZ baseLayer,protocolLayer,extraLayer,topLayer,result;
		// Each constructor receives the layer beneath it; Ufk gets null, ending the chain.
		bool notExtended= !(mode == kkc.E);
		if (!notExtended){
			baseLayer=new Ufk(source,null);
			protocolLayer=new UhZ(source,baseLayer);
			extraLayer=new kBE(source,protocolLayer);
			topLayer=new UkG(source,extraLayer);
			result=topLayer;
		}
		else {
			baseLayer=new Ufk(source,null);
			protocolLayer=new UhZ(source,baseLayer);
			topLayer=new UkG(source,protocolLayer);
			result=topLayer;
		}
		return result;
	}
	static RBf(){
		dmo=new kJB<string,Type>();
		W=null;
		d=new kRt();
		d.R((kRU)62,true);
		d.R((kRU)103,typeof(Roo));
		d.R((kRU)79,UnB.J);
		d.R((kRU)58,true);
		d.R((kRU)141,Ukq.d);
		d.R((kRU)101,new UWM(UWM.d));
		d.R((kRU)93,new String[]{"yyyy-MM-dd HH:mm:ss","UNIXMILIS"});
		dmo.B("MELMETRO.APACHEHBASEADOOPS.SYSTABLES",typeof(RBW));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.SYSTABLECOLUMNS",typeof(RBG));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.SELECT",typeof(RBM));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.DELETE",typeof(Ron));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.MODIFY",typeof(Rol));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.DELETETABLE",typeof(Rox));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.MODIFYTABLE",typeof(RoZ));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.TESTCONNECTION",typeof(RBh));
		dmo.B("MELMETRO.APACHEHBASEADOOPS.SCANTABLE",typeof(RBt));
	}
}
}
