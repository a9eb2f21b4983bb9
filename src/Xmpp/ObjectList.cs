using System;

namespace Xmpp {
	internal class ObjectList : System.Collections.ArrayList {
	    public ObjectList() {
	    }
	    public ObjectList(System.Collections.ICollection items) : base(items) {
	    }
	    public ObjectList(int capacity) : base(capacity) {
	    }
		internal int Size() {
			return this.Count;
		}
		
		internal void SetLength(int length) {
		    if (length < Count){
		      RemoveRange(length, Count - length);
		    }
		    else{
		      while (length > Count) Add(null);
		    }
		}
		
		internal virtual void InsertAt(object item, int index) {
			Insert(index, item);
		}
		internal virtual void AddItem(Object item) {
			Add(item);
		}
		
		internal virtual void AddItems(System.Collections.ICollection items) {
			AddRange(items);
		}
		
		internal virtual void InsertItemAt(int index, object item) {
			Insert(index, item);
		}
		
		internal virtual void SetItem(object item, int index) {
			this[index] = item;
		}
		
		internal object GetLast() {
			if(this.Count == 0) {
				throw new Exception();
			}
			return this[Count - 1];
		}
		
		internal bool IsEmpty() {
			return (this.Count == 0);
		}

		internal object GetItem(int index) {
			return this[index];
		}
		
		internal object ItemAt(int index) {
			return this[index];
		}
		
		internal virtual bool RemoveItem(Object item) {
			int position = IndexOf(item);
			bool found = (position != - 1);
			if(found) {
				RemoveAt(IndexOf(item));
			}
			return found;
		}

		internal virtual void RemoveAtIndex(int index) {
			RemoveAt(index);
		}

		public override String ToString() {
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append('[');

		    for (int index = 0; index < Count; index++){
		      if (index > 0){
		        builder.Append(", ");
		      }
		      builder.Append(this[index].ToString());
		    }
		    builder.Append(']');

			return builder.ToString();
		}

		// Returns shallow clone
		public override Object Clone() {
			return new ObjectList(this);
		}
	}
}
