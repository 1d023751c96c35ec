using System.Net;
using Managed.Rpc;
using Xunit;

namespace ADSyncService.Tests
{
    public class ManagedRpcTests
    {
        private class Client : RpcClientBase
        {
            public Client(string machineName, string protocolSequence) : base(machineName, protocolSequence, null, 10u) { }

            public Client(string machineName, NetworkCredential nc) : base(machineName, nc) { }
        }

        [Fact]
        public void BindsWithCredentialsSetsTimeOutAndDisposes()
        {
            var client = new Client("localhost", new NetworkCredential("user", "secret", "DOMAIN"));
            client.SetTimeOut(30000);
            client.Dispose();

            // After Dispose, SetTimeOut throws an RpcException that names the failing RPC call and
            // carries its error code.
            var error = Assert.Throws<RpcException>(() => client.SetTimeOut(1000));
            Assert.Equal("RpcBindingSetOption", error.Message);
            Assert.Equal(1702, error.ErrorCode);
        }

        [Fact]
        public void UnknownProtocolSequenceIsRefused()
        {
            // An unknown protocol sequence already fails in the constructor, when the string
            // binding is made.
            var error = Assert.Throws<RpcException>(() => new Client("localhost", "ncacn_bogus"));
            Assert.Equal("RpcBindingFromStringBindingW", error.Message);
            Assert.Equal(1703, error.ErrorCode);
        }
    }
}
