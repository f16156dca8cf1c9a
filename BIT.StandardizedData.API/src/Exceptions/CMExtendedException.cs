/*
 * An exception that can carry an optional second message string beside the usual message and inner
 * exception, with one constructor for each combination of the three.
 */
using System;

namespace JALRANIX.BIT.StandardizedData.API.Exceptions
{
    [Serializable]
    public class CMExtendedException : Exception
    {

        /// <summary>
        /// Set only by the two constructors that take a secondary message; with any other
        /// constructor it stays null.
        /// </summary>
        public string SecondaryMessage { get; }

        public CMExtendedException()
        {
        }

        public CMExtendedException(string message)
            : base(message)
        {
        }

        public CMExtendedException(string message, string secondaryMessage)
            : base(message)
        {
            SecondaryMessage = secondaryMessage;
        }

        public CMExtendedException(string message, Exception inner)
            : base(message, inner)
        {
        }
        
        public CMExtendedException(string message, string secondaryMessage, Exception inner)
            : base(message, inner)
        {
            SecondaryMessage = secondaryMessage;
        }

        /// <summary>
        /// Rebuilds the exception's base state from serialized data.
        /// </summary>
        protected CMExtendedException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
