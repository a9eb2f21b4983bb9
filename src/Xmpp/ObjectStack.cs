using System;

namespace Xmpp {
  /// <summary>
  /// The top of the stack is the last list item, so Push and Pop only touch the end of the list.
  /// </summary>
  internal sealed class ObjectStack {

    public void Push(object item) {
      _Items.Add(item);
    }

    public object Pop() {
      if(IsEmpty()) {
        throw new EngineException(3501, "Stack is empty.");
      }

      object result = _Items.ItemAt(GetCount() - 1);
      _Items.RemoveAtIndex(GetCount() - 1);
      return result;
    }

    public object Peek() {
      if(IsEmpty()) {
        throw new EngineException(3501, "Stack is empty.");
      }
      return _Items.ItemAt(GetCount() - 1);
    }

    public int GetCount() {
      return _Items.Size();
    }

    public bool IsEmpty() {
      return GetCount() == 0;
    }

    public void Clear() {
      _Items.Clear();
    }

    public object PeekAt(int offset) {
      // Offset 0 is the top and 1 the item below it. There is no empty or range check, so an
      // out-of-range offset throws from the list indexer.
      return _Items.ItemAt(GetCount() - offset - 1);
    }

    private ObjectList _Items = new ObjectList();
  }
}
