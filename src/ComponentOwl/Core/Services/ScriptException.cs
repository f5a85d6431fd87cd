/*
 * An exception that carries a ScriptResult code. ScriptMessages.LoadResponseDocument throws it
 * with the server's decoded code when a response reports a defined code other than Ok. Every
 * constructor without a result parameter, including the serialization one, sets Result to
 * Undefined.
 */
namespace ComponentOwl.Core.Services {
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class ScriptException : Exception {
        private ScriptResult result;

        public ScriptResult Result {
            get {
                return result;
            }
        }

        public ScriptException() {
            result = ScriptResult.Undefined;
        }

        public ScriptException(string message) : base(message) {
            result = ScriptResult.Undefined;
        }

        public ScriptException(string message, Exception innerException) : base(message, innerException) {
            result = ScriptResult.Undefined;
        }

        /// <summary>
        /// The guard compares the result with ScriptResult.Ok, so this constructor is meant only
        /// for failure codes.
        /// </summary>
        public ScriptException(ScriptResult result, string message) : base(message) {
            global::Guard.AreNotEqual(result, ScriptResult.Ok, Strings.a(39805), Strings.a(39802));
            this.result = result;
        }

        protected ScriptException(SerializationInfo info, StreamingContext context) : base(info, context) {
            result = ScriptResult.Undefined;
        }
    }
}
