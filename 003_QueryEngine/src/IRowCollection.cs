/*
 * Declares an enumerable collection of parameter sets with a cursor (HasNext, GetCurrent, GetNext
 * and a settable position), size and capacity, loading from a host context, clearing, and
 * recording errors.
 */
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine {
internal interface IRowCollection : System.Collections.Generic.IEnumerable<IRequestParameters>,System.Collections.IEnumerable {
bool HasNext();

bool HasIndex(int index);

IRequestParameters GetCurrent();

IRequestParameters GetNext();

void Load(IHostContext context);

void Clear();

void AddError(MetadataException error);

IRequestParameters GetLast();

bool IsEmpty();

int GetSize();

void SetSize(int size);

int GetCapacity();

void SetCapacity(int capacity);

int GetPosition();

void SetPosition(int position);
}
}
