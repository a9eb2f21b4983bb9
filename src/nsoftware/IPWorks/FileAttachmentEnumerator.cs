/*
 * Adapts an untyped enumerator into one that yields FileAttachment objects. MoveNext and Reset are
 * delegated as they are. Each read of Current passes a non-null element through the Wrap delegate,
 * so wrapping happens lazily per read.
 */
namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary><para>Enumerates a collection of FileAttachment.</para></summary>
  #region FileAttachmentEnumerator

  public class FileAttachmentEnumerator: IEnumerator<FileAttachment> {
   ValueTransform Wrap;
   protected object WrapHelper(object o) {
     return o == null ? null : Wrap(o);
   }

   public FileAttachment Current {
     get {
       return (FileAttachment)WrapHelper(m_Enumerator.Current);
     }
   }

   object IEnumerator.Current {
     get {
       return WrapHelper(m_Enumerator.Current);
     }
   }

   public bool MoveNext() {
     return m_Enumerator.MoveNext();
   }

   public void Reset() {
     m_Enumerator.Reset();
   }

   public void Dispose() {
     // Clears the field only, without disposing the wrapped enumerator.
     m_Enumerator = null;
   }

   private IEnumerator m_Enumerator = null;
   internal FileAttachmentEnumerator(IEnumerator enumerator, ValueTransform wrap) {
     m_Enumerator = enumerator; Wrap = wrap;
   }
  }

  #endregion
}
