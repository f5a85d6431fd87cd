/*
 * A plain exception type whose four constructors pass straight to Exception; it adds no state, so
 * callers can tell update failures apart only by catching this type.
 */
namespace ComponentOwl.Core.Services.Update {
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class UpdateException : Exception {
        public UpdateException() {
        }

        public UpdateException(string message) : base(message) {
        }

        public UpdateException(string message, Exception innerException) : base(message, innerException) {
        }

        protected UpdateException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }
    }
}
