/*
 * Declares a broad set of get/set pairs around one owner object. The pairs cover text, int and
 * long values, many bool states and a byte payload. It also declares several byte-writing
 * operations, a commit and a refresh, and three methods that each take an EngineException. No
 * member states an order in which they must be called.
 */
using nsoftware.IPWorks;
namespace Xmpp {
    internal interface IPropertyBag {
        object GetOwner();
        void SetOwner(object owner);
        string GetTitle();
        void SetTitle(string title);
        int GetPriority();
        void SetPriority(int priority);
        string GetLabel();
        void SetLabel(string label);
        int GetIndex();
        void SetIndex(int index);
        bool IsEnabled();
        /// <summary>
        /// IsVisible and IsHidden are declared separately and only SetVisible exists, so nothing in
        /// the interface ties the two getters together; each implementation decides how they
        /// relate.
        /// </summary>
        bool IsVisible();
        void SetEnabled(bool value);
        bool IsHidden();
        void SetVisible(bool value);
        long GetSize();
        void SetSize(long size);
        bool IsLocked();
        void SetLocked(bool value);
        bool IsReadOnly();
        void SetReadOnly(bool value);
        bool IsSelected();
        void SetSelected(bool value);
        bool IsExpanded();
        void SetExpanded(bool value);
        int GetWidth();
        void SetWidth(int width);
        bool IsDirty();
        void SetDirty(bool value);
        bool IsPinned();
        void SetPinned(bool value);
        int GetHeight();
        void SetHeight(int height);
        bool IsFrozen();
        void SetFrozen(bool value);
        bool IsMarked();
        void SetMarked(bool value);
        bool IsChecked();
        void SetChecked(bool value);
        int GetDepth();
        void SetDepth(int depth);
        int GetOffset();
        void SetOffset(int offset);
        int GetRank();
        void SetRank(int rank);
        int GetCount();
        void SetCount(int count);
        byte[] GetData();
        void SetData(byte[] data);
        int GetFlags();
        void SetFlags(int flags);
        bool IsActive();
        void SetActive(bool value);
        void Refresh();
        /// <summary>
        /// SetBusy has no matching getter, and SetStates sets two bools in one call.
        /// </summary>
        void SetBusy(bool value);
        void SetStates(bool first, bool second);
        /// <summary>
        /// WriteData takes a whole array, WriteRange takes a slice, and WriteBlock takes a slice
        /// plus a position; Append, Store and Patch are further ways to write bytes.
        /// </summary>
        void WriteData(byte[] data);
        void WriteRange(byte[] buffer, int offset, int count);
        void WriteBlock(byte[] buffer, int offset, int count, int position);
        /// <summary>
        /// GetCapacity is read-only here, since no setter is declared for it.
        /// </summary>
        int GetCapacity();
        void Append(byte[] data);
        /// <summary>
        /// Bind, Attach and Link have the same signature, each taking an EngineException.
        /// </summary>
        void Bind(EngineException error);
        void Attach(EngineException error);
        void Store(byte[] data, bool value);
        void Link(EngineException error);
        void Commit();
        void Patch(int position, byte[] data);
    }
}
