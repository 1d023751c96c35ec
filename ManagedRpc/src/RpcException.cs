using System;
using System.Runtime.Serialization;

namespace Managed.Rpc {
    [Serializable]
    public class RpcException : Exception {
        public RpcException(string message, int hr) : base(message) {
            // Kept in HResult, which base Exception serialization restores, so the code survives
            // remoting.
            HResult = hr;
        }

        /// <summary>
        /// Base restores message and HResult here.
        /// </summary>
        public RpcException(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        public RpcException(string message) : base(message) {
        }

        public RpcException()
        {
        }

        public int ErrorCode { get { return HResult; } }
    }
}
