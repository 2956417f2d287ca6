/*
 * Adapts GJG to the Jw base: Kj and HT pass straight through to one private GJG created for each
 * instance.
 */
namespace ceo150x
{
 internal class 	 GJM: 	 Jw
{



	private GJG model=new GJG();


	public override Gra<string> Kj()
	{
		Gra<string> names=model.Kj();
		return names;
	}


	public override string HT( 	 string 	 name,	 nZ 	 options)
	{
		string result=model.HT(name,options);
		return result;
	}
}
}
