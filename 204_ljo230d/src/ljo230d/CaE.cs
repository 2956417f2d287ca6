/*
 * Stores Hv handles by string key, and every add, lookup, removal and bulk close runs under the
 * one syncRoot lock. qn returns null for an absent key. kk calls Rb on each stored handle in turn.
 * If one throws, it logs the error when a logger is set and moves on to the rest, then empties the
 * map.
 */
using System;
namespace ljo230d {
 internal class CaE:CSH {
 private uav<string, Hv> handles;
 private FG logger;
 private readonly Object syncRoot=new Object();
 public CaE(FG log) : base() {
  handles=new uav<string,Hv>();
  logger=log;
 }
  public void En(string key,Hv handle) {
   lock (syncRoot) {
    handles.K(key,handle);
   }
  }
  public Hv qn(string key) {
   lock (syncRoot) {
    if (handles.ContainsKey(key)) {
     return handles.o(key);
    }
    return null;
   }
  }
  public void qD(string key) {
   lock (syncRoot) {
    handles.s(key);
   }
  }
  public void kk() {
   lock (syncRoot) {
    IIr keys=handles.F();
    while (keys.DE()) {
     Hv handle=handles.o((string)keys.DC());
     try {
      handle.Rb();
     } catch (Exception error) {
      if (logger!=null) {
       logger.k(4,(ll)lv.S,Imz.K(error),new object[0]);
      }
     }
    }
    handles.Clear();
   }
  }
 }
}
