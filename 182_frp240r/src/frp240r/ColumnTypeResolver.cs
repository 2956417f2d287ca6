/*
 * Works out a column's type code, precision and scale through OzH helpers, then adjusts the type
 * code with two values from settings. DD must set settings before GZ or DH is called.
 */
namespace frp240r {
internal class ColumnTypeResolver : OSq {
public void DD(OGV value) {
settings = value;
}
public virtual int[] GZ(short type, int modifier, string typeName, string name) {
int sqlType = OzH.E(typeName, name, type, modifier);
int precision = OzH.V(typeName, name, modifier);
int scale = OzH.x(typeName, name, modifier);
sqlType = OzH.R(settings.pX(), settings.pT(), typeName, sqlType, scale);
// Slots are fixed: 0 is the type code, 1 is precision, 2 is scale.
int[] result = new int[3];
result[0] = sqlType;
result[1] = precision;
result[2] = scale;
return result;
}
public virtual bool Ap() {
bool result = true;
return result;
}
public virtual int DH(string typeName) {
int result = OzH.d(typeName, settings.pX(), settings.pT());
return result;
}
private OGV settings;
}
}
