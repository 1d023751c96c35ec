using System.Runtime.InteropServices;

namespace Managed.Rpc
{
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct _SEC_WINNT_AUTH_IDENTITY_W
    {
        public ushort* User;
        public uint UserLength;
        public ushort* Domain;
        public uint DomainLength;
        public ushort* Password;
        public uint PasswordLength;
        public uint Flags;
    }

    /// <summary>
    /// The rpcrt4 functions RpcClientBase calls.
    /// </summary>
    internal static unsafe class NativeMethods
    {
        [DllImport("rpcrt4.dll")]
        public static extern int RpcStringBindingComposeW(ushort* objUuid, ushort* protSeq, ushort* networkAddr, ushort* endpoint, ushort* options, ushort** stringBinding);

        [DllImport("rpcrt4.dll")]
        public static extern int RpcBindingFromStringBindingW(ushort* stringBinding, void** binding);

        [DllImport("rpcrt4.dll")]
        public static extern int RpcStringFreeW(ushort** str);

        [DllImport("rpcrt4.dll")]
        public static extern int RpcBindingSetAuthInfoW(void* binding, ushort* serverPrincName, uint authnLevel, uint authnSvc, void* authIdentity, uint authzSvc);

        [DllImport("rpcrt4.dll")]
        public static extern int RpcBindingSetOption(void* binding, uint option, ulong optionValue);

        [DllImport("rpcrt4.dll")]
        public static extern int RpcBindingFree(void** binding);
    }
}
