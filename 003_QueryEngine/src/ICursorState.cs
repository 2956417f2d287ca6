/*
 * Declares get/set pairs for a cursor's name, position, limit, offset, flag and filter, plus done
 * and open checks.
 */
namespace QueryEngine {
internal interface ICursorState {
void SetName(string name);

string GetName();

void SetPosition(int position);

int GetPosition();

void SetLimit(int limit);

int GetLimit();

void SetOffset(int offset);

int GetOffset();

void SetFlag(bool flag);

bool IsFlagged();

bool IsDone();

bool IsOpen();

void SetFilter(lp filter);

lp GetFilter();
}
}
