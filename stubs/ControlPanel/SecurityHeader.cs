// Part of the control panel stand-in: the WS-Security the client's TransportWithMessageCredential
// binding expects, which Mono's ServiceHost cannot host. Requests must carry a wsse:UsernameToken
// that the validator accepts; replies get a wsse:Security header with a u:Timestamp.
using System;
using System.IdentityModel.Selectors;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace ControlPanel
{
	internal sealed class SecurityHeaderBehavior : IEndpointBehavior, IDispatchMessageInspector
	{
		private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
		private const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
		private readonly UserNamePasswordValidator validator;

		public SecurityHeaderBehavior(UserNamePasswordValidator validator)
		{
			this.validator = validator;
		}

		public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
		{
			var index = request.Headers.FindHeader("Security", Wsse);
			if (index < 0)
			{
				throw new FaultException("Security header is missing.");
			}

			var security = new XmlDocument();
			security.Load(request.Headers.GetReaderAtHeader(index));
			var names = new XmlNamespaceManager(security.NameTable);
			names.AddNamespace("wsse", Wsse);
			var user = security.SelectSingleNode("//wsse:UsernameToken/wsse:Username", names);
			var password = security.SelectSingleNode("//wsse:UsernameToken/wsse:Password", names);
			this.validator.Validate(user == null ? null : user.InnerText, password == null ? null : password.InnerText);
			request.Headers.RemoveAt(index);
			return null;
		}

		public void BeforeSendReply(ref Message reply, object correlationState)
		{
			if (reply != null)
			{
				reply.Headers.Add(new TimestampHeader());
			}
		}

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
		}

		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
			endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
			endpointDispatcher.AddressFilter = new MatchAllMessageFilter();
		}

		public void Validate(ServiceEndpoint endpoint)
		{
		}

		private sealed class TimestampHeader : MessageHeader
		{
			public override string Name
			{
				get { return "Security"; }
			}

			public override string Namespace
			{
				get { return Wsse; }
			}

			public override bool MustUnderstand
			{
				get { return true; }
			}

			protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
			{
				var now = DateTime.UtcNow;
				writer.WriteStartElement("u", "Timestamp", Wsu);
				writer.WriteAttributeString("u", "Id", Wsu, "_0");
				writer.WriteElementString("u", "Created", Wsu, now.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
				writer.WriteElementString("u", "Expires", Wsu, now.AddMinutes(5).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
				writer.WriteEndElement();
			}
		}
	}
}
