/*
 * Wraps an untyped enumerator so that it yields DNSRecord objects. Movement and Reset are passed
 * through unchanged. Current applies the Wrap delegate to each non-null element when it is read,
 * and a null element stays null.
 */
namespace nsoftware.IPWorks {
  using global::Xmpp;
  using System.Collections;
  using System.Collections.Generic;

  /// <summary><para>Enumerates a collection of DNSRecord.</para></summary>
  #region DNSRecordEnumerator

  public class DNSRecordEnumerator: IEnumerator<DNSRecord> {
   ValueTransform Wrap;
   protected object WrapHelper(object o) {
     return o == null ? null : Wrap(o);
   }

   public DNSRecord Current {
     get {
       return (DNSRecord)WrapHelper(m_Enumerator.Current);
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
     // Releases only the reference and does not dispose the inner enumerator.
     m_Enumerator = null;
   }

   private IEnumerator m_Enumerator = null;
   internal DNSRecordEnumerator(IEnumerator enumerator, ValueTransform wrap) {
     m_Enumerator = enumerator; Wrap = wrap;
   }
  }

  #endregion
}
