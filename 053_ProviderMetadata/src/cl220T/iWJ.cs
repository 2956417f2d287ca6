/*
 * Collects two-element arguments into a keyed map held by the consumer, creating that map when no
 * node exists at the index.
 */
namespace cl220T
{
internal sealed class iWJ : iCP
{
public iWJ(JXk owner, iCJ settings) : base(owner, settings)
{
}

protected override pJ DG(iCV source, iuH state)
{
pJ pass = new Pass(source.CX(-1, 1), state);
return pass;
}

private sealed class Pass : pJ
{
public Pass(JTg source, iuH state) : base(source, state)
{
}

public override ilm lv(iCd nodes, int index, bool created)
{
ilm consumer = base.lv(nodes, index, created);
bool flag = nodes.Count > index;
// The consumer gets a new map only when the index is past the existing nodes.
if (!flag) {
ibY map = new ibY(n());
consumer.fY(map);
}
return consumer;
}

public override ian DR(ilm target, ian args)
{
iCT pair = (iCT)args;
ian first = pair.vq(0);
ian second = pair.vq(1);
iCQ key = iWi.d(first);
ibY dictionary = (ibY)target.tD();
ibQ entry;
bool containsKey = dictionary.ContainsKey(key);
// An absent key gets a new entry first, so fa always has an entry to act on.
if (!containsKey) {
entry = new ibT(0, true, key);
dictionary.DN(key, entry);
} else {
entry = dictionary.tN(key);
}
entry.fa(second);
ian result = target;
return result;
}
}
}
}
