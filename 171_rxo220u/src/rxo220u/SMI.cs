/*
 * Uploads an input stream to a blob in parallel. IB reads the input in chunks and gives each chunk
 * a fresh block ID. It queues one SMe job per chunk on a JQO pool of MaxThreads workers, 5 by
 * default. When a read returns nothing, it polls SMR until every queued part has finished and
 * throws the last recorded failure, if any. Only then does it commit the blob through client.h.
 */
using System;
using System.IO;
namespace rxo220u {
internal class SMI {
private readonly Seh connection;
public SMI(Seh settings) {
      connection = settings;
     }
public void IB(String container,String blob,cIZ input) {
      // ChunkSize is taken from K, then from U, then defaults to 64 megabytes; for example 8 gives
      // 8 * 1024 * 1024 = 8,388,608 bytes.
      int chunkSize = pO.Qw(connection.K(
      "ChunkSize"),pO.Qw(connection.U(
      "ChunkSize"),64)) * 1024 * 1024;
      SMt client = new SMt(connection);
      client.cv(container);
      client.cu(
      (bool)true);
      client.b(blob,0,0);
      int partCount = 0;
      SMR results = new SMR();
      JQO queue = new JQO(results,pO.Qw(connection.U(
      "MaxThreads"),5));
      while ( true ){
      byte[] buffer = new byte[chunkSize];
      int read = 0;
      try{
      read = input.R(buffer,0,chunkSize);
      bool check = read > 0;
      if ( check ) {
      check = read == chunkSize;
      if ( !(check) ) {
      // A short final read is copied into an array of exactly read bytes, so the last block
      // carries no unused tail.
      Bk copy = new Bk();
      copy.S(buffer,0,read);
      buffer = copy.w();
      }
      String blockId = pO.FW(pO.w());
      client.G(blockId,1);
      queue.q(new SMe(partCount = partCount + 1,container,blob,blockId,buffer,connection));
      } else {
      do {
      lock ( syncRoot ) {
      pO.rv(syncRoot,20);
      }
      } while ( results.V() < partCount );
      check = results.O() != null;
      if ( check ) {
      throw new Af("AzureBlobConcurrentUploadManager",pO.Fh(results.O()));
      }
      client.h(blob,"");
      break;
      }
      } catch ( System.IO.IOException ex ) {
      Sen.E(connection.R(),ex);
      throw new Af("AzureBlobConcurrentUploadManager",pO.Fh(ex));
      }
      }
     }
private static Object syncRoot = new Object();
}
}
