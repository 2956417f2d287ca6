/*
 * Value generator cache that keeps ValueGeneratorCache's behaviour unchanged and only passes its
 * dependencies on to the base class.
 */
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.ValueGeneration;

namespace EvdeFen.EntityFrameworkCore.ValueGeneration {
  public class CDataValueGeneratorCache : ValueGeneratorCache {
    public CDataValueGeneratorCache(ValueGeneratorCacheDependencies dependencies) : base(dependencies) {
    }     
  }
}
