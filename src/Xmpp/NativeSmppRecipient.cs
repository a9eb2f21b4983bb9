namespace Xmpp
{
	/**
	 * Holds a label and a count.
	 */
	internal sealed class NativeSmppRecipient : SettingsBase
    {
        
        /**
		 * Creates an instance with an empty label and a count of zero.
         */
		public NativeSmppRecipient() : this("", 0) { }

		/**
		 * Creates an instance with the given label and a count of zero.
		 */
        public NativeSmppRecipient(string label) : this(label, 0) { }

		/**
		 * Creates an instance with the given label and count.
		 */
        public NativeSmppRecipient(string label, int count)
        {
            // The label and count are stored as given, with no check, so null and negative values
            // are kept.
            this.label = label;
			this.count = count;
        }

		/**
		 * Retrieves the label.
		 * 
		 * @return string
         */
		public string GetAddress() { return label; }

        /**
		 * Retrieves the count.
		 * 
		 * @return int
         */
		public int GetRecipientType() { return count; }

        /**
		 * Sets the label.
		 * 
		 * @param label string for the call.
         */
		public void SetAddress(string label) { this.label = label; }

        /**
		 * Sets the count.
		 * 
		 * @param count int for the call.
         */
		public void SetRecipientType(int count) { this.count = count; }

        
        private string label;
		private int count;

		public override object Clone()
		{
			// MemberwiseClone copies both fields. Strings are immutable and the count is a value,
			// so using the setters on the copy never changes this instance.
			return base.MemberwiseClone();
		}
    }

}
