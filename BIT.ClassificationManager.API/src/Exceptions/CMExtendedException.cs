/*
 * An exception that carries an optional second message next to the standard Message, with
 * constructors that accept it with or without an inner exception.
 */
namespace JALRANIX.BIT.ClassificationManager.API.Exceptions {
    [System.Serializable]
    public class CMExtendedException: System.Exception {
        /// <summary>
        /// Null when the exception is built by a constructor that takes no secondaryMessage, and
        /// after deserialization.
        /// </summary>
        public string SecondaryMessage { get; }
        public CMExtendedException() { }
        public CMExtendedException(string message) : base(message) { }
        public CMExtendedException(string message, string secondaryMessage) : base(message) {
            SecondaryMessage = secondaryMessage;
        }
        public CMExtendedException(string message, System.Exception inner) : base(message, inner) { }
        public CMExtendedException(string message, string secondaryMessage, System.Exception inner) : base(message, inner) {
            SecondaryMessage = secondaryMessage;
        }
        protected CMExtendedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

}
