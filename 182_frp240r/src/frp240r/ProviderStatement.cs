/*
 * Chooses the query protocol per execution. FC uses an extended YTu statement when bJ.W or bJ.a
 * holds for g(), or when prepared is set and V().pG() is true. Otherwise it uses a simple YTY
 * statement.
 */
namespace frp240r {
internal class ProviderStatement : OlS {
public ProviderStatement(string commandText, TOV source, int options, OGV connection, OSW settings) : base(commandText, source, options, connection, settings) {
}
protected internal override YJS FC(YTX kind, bool prepared, bool option) {
bool special = bJ.W(g()) || bJ.a(g());
bool prepare = prepared && V().pG();
YJS statement;
if (special || prepare) {
statement = new YTu(YTX.Extended, prepared, option, x(), V(), this, this.W(), g(), null, x(true), k(prepare));
} else {
statement = new YTY(YTX.Simple, prepared, option, x(), V(), this, g(), "");
}
return statement;
}
protected internal override void HZ(bool value) {
// value is ignored; the base always receives true.
base.HZ(true);
}
}
}
