/*
 * Groups input pairs under keys. The Accumulator made by OV keeps a map in its state. Each pair
 * passed to OJ sends its second element to an entry found or created under a key derived from its
 * first element. OJ expects state.PV() to return that map.
 */
namespace rvp220Y {
using T = System.Int32;
using System;
using Debug = System.Diagnostics.Debug;
using F64 = System.Double;
using F32 = System.Single;
using I8 = System.SByte;
using I16 = System.Int16;
using I32 = System.Int32;
using I64 = System.Int64;
using U8 = System.Byte;
using U16 = System.UInt16;
using U32 = System.UInt32;
using U64 = System.UInt64;
using Sby = System.Byte;
using Stz = rvp220Y.xq38xQ.HLv;
using Stn = rvp220Y.xq38xQ.BdA;
using SmG = rvp220Y.xq38xQ.AuJ;
using Stm = rvp220Y.xq38xQ.GlX;
using SRL = rvp220Y.xq38xQ.JTk;
using St0 = rvp220Y.xq38xQ.HmM;
using SmY = rvp220Y.xq38xQ.Kmt;
using St1 = rvp220Y.xq38xQ.BHQ;
using SYF = rvp220Y.xq38xQ.HVf;
using St2 = rvp220Y.xq38xQ.KZc;
using St3 = rvp220Y.xq38xQ.Ip7;
using St4 = rvp220Y.xq38xQ.KuH;
using St5 = rvp220Y.xq38xQ.Mwv;
using SmX = rvp220Y.xq38xQ.BrC;
using St6 = rvp220Y.xq38xQ.MyD;
using Stk = rvp220Y.xq38xQ.Suz;
using SYk = rvp220Y.xq38xQ.MTs;
using SYX = rvp220Y.xq38xQ.Msk;
using St7 = rvp220Y.xq38xQ.GOx;
using St8 = rvp220Y.xq38xQ.Ori;
using St9 = rvp220Y.xq38xQ.Km0;
using Sts = rvp220Y.xq38xQ.Bta;
using Stt = rvp220Y.xq38xQ.MSj;
using IGP = rvp220Y.xq38xQ.KUv;
using SFF = rvp220Y.xq38xQ.Bkj;
using SFV = rvp220Y.xq38xQ.EMj;
using SFO = rvp220Y.xq38xQ.Pb0;
using StR = rvp220Y.xq38xQ.MAx;

internal sealed class SeR : Stz {
    public SeR(IGP owner, StR options) : base(owner, options) {
    }
    protected override Stz.fW OV(Stn source, SmG context) {
        // The source's Oa(-1, 1) result becomes the argument given to the base accumulator,
        // together with the context.
        Stz.fW accumulator = new SeR.Accumulator(source.Oa(-1, 1), context);
        return accumulator;
    }
    private sealed class Accumulator : Stz.fW {
        public Accumulator(SFV argument, SmG context) : base(argument, context) {
        }
        public override SRL Ti(SYF arguments, int position, bool flag) {
            SRL state = base.Ti(arguments, position, flag);
            SmY map;
            SRL result;
            // A fresh map is stored only when position is at or past the end of arguments, for
            // example Count 2 and position 2. Otherwise the state from the base is returned as is.
            if (arguments.Count <= position) {
                map = new SmY(this.I());
                state.sx(map);
            }
            result = state;
            return result;
        }
        public override Stm OJ(SRL state, Stm input) {
            // The cast assumes a pair: element 0 gives the key and element 1 the value. Any other
            // input type throws InvalidCastException.
            SYk pair = (SYk) input;
            Stm keyValue = pair.fh(0);
            Stm value = pair.fh(1);
            SYX key = SeQ.X(keyValue);
            SmY map = (SmY) state.PV();
            SmX entry;
            Stm result;
            // The first value for a key creates an Smk entry built from 0, true and the key. Later
            // values with an equal key reuse it, so every value for that key reaches the same
            // entry.
            if (!map.ContainsKey(key)) {
                entry = new Smk(0, true, key);
                map.xx(key, entry);
            } else {
                entry = map.Ne(key);
            }
            entry.sz(value);
            // The same state object is returned, so the map keeps building across calls.
            result = state;
            return result;
        }
    }
} // SeR
} // rvp220Y
