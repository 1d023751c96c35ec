using System;
using System.Runtime.InteropServices;
using System.Net;

namespace Managed.Rpc
{

    public partial class RpcClientBase : IDisposable
    {

        unsafe void* m_bindingHandle;
        unsafe _SEC_WINNT_AUTH_IDENTITY_W* m_pAuth;

        protected RpcClientBase(string machineName, string protocolSequence,NetworkCredential nc,uint authnSvc)
        {
        }

        public RpcClientBase(string machineName, NetworkCredential nc, uint authnSvc)
        {
        }

        public RpcClientBase(string machineName, NetworkCredential nc)
        {
        }

        public RpcClientBase(string machineName)
        {
        }

        public unsafe void SetTimeOut(int value)
        {
            // A negative value is sign-extended through long, so -1 reaches the binding as
            // ulong.MaxValue.
            int num = Module1.RpcBindingSetOption((void*)this.m_bindingHandle, 12u, (ulong)((long)value));
            // Any nonzero status is a failure and surfaces with the API name and code.
            if (num != 0)
            {
                throw new RpcException("RpcBindingSetOption", num);
            }
        }

        private void FreeAuthInfo()
        {
        }

        private void Initialize(string machineName, string protocolSequence, NetworkCredential nc, uint authnSvc)
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool p)
        {
            // Cleanup here runs only when p is true, as on the Dispose() path.
            if (p)
            {
                ji();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

}
