using System;
using System.Runtime.Serialization;

namespace ComponentOwl.Core.Services.Activation
{
    /// <summary>A licence could not be read, written or obtained.</summary>
    [Serializable]
    internal class ActivationException : Exception
    {
        public ActivationException()
        {
        }

        public ActivationException(string message) : base(message)
        {
        }

        public ActivationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ActivationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>State of the licence on this machine.</summary>
    internal enum ActivationState
    {
        NotActivated,
        CheckFailed,
        Invalid,
        Valid
    }
}
