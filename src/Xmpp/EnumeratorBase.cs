namespace Xmpp {
  /// <summary>
  /// Base of the forward-only enumerators: MoveNext tells whether an item remains, GetCurrent
  /// returns it.
  /// </summary>
  internal abstract class EnumeratorBase {
    public abstract bool MoveNext();
    public abstract object GetCurrent();
  }
}
