using System;
using System.Runtime.InteropServices;
using System.Net;

namespace Managed.Rpc
{

    public partial class RpcClientBase : IDisposable
    {

        unsafe void* m_bindingHandle;
        unsafe _SEC_WINNT_AUTH_IDENTITY_W* m_pAuth;

        const string DefaultProtocolSequence = "ncacn_ip_tcp";
        const uint RPC_C_AUTHN_WINNT = 10u;
        const uint RPC_C_AUTHN_LEVEL_PKT_PRIVACY = 6u;
        const uint SEC_WINNT_AUTH_IDENTITY_UNICODE = 2u;
        const uint RPC_C_OPT_CALL_TIMEOUT = 12u;

        protected RpcClientBase(string machineName, string protocolSequence,NetworkCredential nc,uint authnSvc)
        {
            this.Initialize(machineName, protocolSequence, nc, authnSvc);
        }

        public RpcClientBase(string machineName, NetworkCredential nc, uint authnSvc)
        {
            this.Initialize(machineName, DefaultProtocolSequence, nc, authnSvc);
        }

        public RpcClientBase(string machineName, NetworkCredential nc)
        {
            this.Initialize(machineName, DefaultProtocolSequence, nc, RPC_C_AUTHN_WINNT);
        }

        public RpcClientBase(string machineName)
        {
            this.Initialize(machineName, DefaultProtocolSequence, null, RPC_C_AUTHN_WINNT);
        }

        public unsafe void SetTimeOut(int value)
        {
            // A negative value is sign-extended through long, so -1 reaches the binding as
            // ulong.MaxValue.
            int status = NativeMethods.RpcBindingSetOption(this.m_bindingHandle, RPC_C_OPT_CALL_TIMEOUT, (ulong)(long)value);
            // Any nonzero status is a failure and surfaces with the API name and code.
            if (status != 0)
            {
                throw new RpcException("RpcBindingSetOption", status);
            }
        }

        private unsafe void FreeAuthInfo()
        {
            if (this.m_pAuth != null)
            {
                Marshal.FreeHGlobal((IntPtr)this.m_pAuth->User);
                Marshal.FreeHGlobal((IntPtr)this.m_pAuth->Domain);
                Marshal.FreeHGlobal((IntPtr)this.m_pAuth->Password);
                Marshal.FreeHGlobal((IntPtr)this.m_pAuth);
                this.m_pAuth = null;
            }
        }

        private unsafe void Initialize(string machineName, string protocolSequence, NetworkCredential nc, uint authnSvc)
        {
            ushort* stringBinding = null;
            int status;
            fixed (char* protSeq = protocolSequence, networkAddress = machineName)
            {
                status = NativeMethods.RpcStringBindingComposeW(null, (ushort*)protSeq, (ushort*)networkAddress, null, null, &stringBinding);
            }
            if (status != 0)
            {
                throw new RpcException("RpcStringBindingComposeW", status);
            }

            try
            {
                void* bindingHandle = null;
                status = NativeMethods.RpcBindingFromStringBindingW(stringBinding, &bindingHandle);
                if (status != 0)
                {
                    throw new RpcException("RpcBindingFromStringBindingW", status);
                }
                this.m_bindingHandle = bindingHandle;
            }
            finally
            {
                NativeMethods.RpcStringFreeW(&stringBinding);
            }

            if (nc != null)
            {
                this.m_pAuth = (_SEC_WINNT_AUTH_IDENTITY_W*)Marshal.AllocHGlobal(sizeof(_SEC_WINNT_AUTH_IDENTITY_W));
                this.m_pAuth->User = (ushort*)Marshal.StringToHGlobalUni(nc.UserName);
                this.m_pAuth->UserLength = (uint)nc.UserName.Length;
                this.m_pAuth->Domain = (ushort*)Marshal.StringToHGlobalUni(nc.Domain);
                this.m_pAuth->DomainLength = (uint)nc.Domain.Length;
                this.m_pAuth->Password = (ushort*)Marshal.StringToHGlobalUni(nc.Password);
                this.m_pAuth->PasswordLength = (uint)nc.Password.Length;
                this.m_pAuth->Flags = SEC_WINNT_AUTH_IDENTITY_UNICODE;
                status = NativeMethods.RpcBindingSetAuthInfoW(this.m_bindingHandle, null, RPC_C_AUTHN_LEVEL_PKT_PRIVACY, authnSvc, this.m_pAuth, 0u);
                if (status != 0)
                {
                    throw new RpcException("RpcBindingSetAuthInfoW", status);
                }
            }
        }

        /// <summary>
        /// Frees the binding handle and the auth info.
        /// </summary>
        private unsafe void FreeBinding()
        {
            if (this.m_bindingHandle != null)
            {
                void* bindingHandle = this.m_bindingHandle;
                NativeMethods.RpcBindingFree(&bindingHandle);
                this.m_bindingHandle = null;
            }
            this.FreeAuthInfo();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Cleanup here runs only when disposing is true, as on the Dispose() path.
            if (disposing)
            {
                FreeBinding();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

}
