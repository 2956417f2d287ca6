/*
 * Gives an empty name and hands target a dEP with Timeout "5".
 */
namespace galdavo
{
    internal class dcT : dOu, SP
    {
        public string mq() {
string name="";return name;
}
public void rs(ISW target) {
X(target);dco.lr("Timeout","5");target.xt(new dEP(),dco);}
}
}
