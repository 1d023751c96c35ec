// Part of the control panel stand-in: the MTOM message encoding the update service's clients use
// (BasicHttpBinding with WSMessageEncoding.Mtom), which Mono's ServiceHost lacks. It reads a
// multipart/related request by its root XOP part and writes each reply as one root part, binary
// content inline as base64, which MTOM readers accept.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;

namespace ControlPanel
{
	internal sealed class MtomEncodingBindingElement : MessageEncodingBindingElement
	{
		public override MessageVersion MessageVersion
		{
			get { return MessageVersion.Soap11; }
			set { }
		}

		public override MessageEncoderFactory CreateMessageEncoderFactory()
		{
			return new Factory();
		}

		public override BindingElement Clone()
		{
			return new MtomEncodingBindingElement();
		}

		public override bool CanBuildChannelListener<TChannel>(BindingContext context)
		{
			return context.CanBuildInnerChannelListener<TChannel>();
		}

		public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
		{
			context.BindingParameters.Add(this);
			return context.BuildInnerChannelListener<TChannel>();
		}

		private sealed class Factory : MessageEncoderFactory
		{
			private readonly Encoder encoder = new Encoder();

			public override MessageEncoder Encoder
			{
				get { return this.encoder; }
			}

			public override MessageVersion MessageVersion
			{
				get { return MessageVersion.Soap11; }
			}
		}

		private sealed class Encoder : MessageEncoder
		{
			private const string Boundary = "uuid:adsync-stand-in-mime-boundary";

			public override string ContentType
			{
				get { return "multipart/related; type=\"application/xop+xml\"; start=\"<root>\"; boundary=\"" + Boundary + "\"; start-info=\"text/xml\""; }
			}

			public override string MediaType
			{
				get { return "multipart/related"; }
			}

			public override MessageVersion MessageVersion
			{
				get { return MessageVersion.Soap11; }
			}

			public override bool IsContentTypeSupported(string contentType)
			{
				return contentType.StartsWith("multipart/related", StringComparison.OrdinalIgnoreCase) || contentType.StartsWith("text/xml", StringComparison.OrdinalIgnoreCase);
			}

			public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
			{
				var text = Encoding.UTF8.GetString(buffer.Array, buffer.Offset, buffer.Count);
				bufferManager.ReturnBuffer(buffer.Array);
				var boundary = contentType.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase));
				if (boundary != null)
				{
					// The root part: the XML after the first part's headers, up to the next boundary.
					var root = text.Split(new[] { "--" + boundary.Substring("boundary=".Length).Trim('"') }, StringSplitOptions.None)[1];
					text = root.Substring(root.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4).TrimEnd('\r', '\n');
				}

				return Message.CreateMessage(XmlReader.Create(new StringReader(text)), int.MaxValue, MessageVersion.Soap11);
			}

			public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
			{
				var bytes = new MemoryStream();
				stream.CopyTo(bytes);
				return this.ReadMessage(new ArraySegment<byte>(bytes.ToArray()), BufferManager.CreateBufferManager(0, int.MaxValue), contentType);
			}

			public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
			{
				var stream = new MemoryStream();
				this.WriteMessage(message, stream);
				var bytes = stream.ToArray();
				var buffer = bufferManager.TakeBuffer(bytes.Length + messageOffset);
				Array.Copy(bytes, 0, buffer, messageOffset, bytes.Length);
				return new ArraySegment<byte>(buffer, messageOffset, bytes.Length);
			}

			public override void WriteMessage(Message message, Stream stream)
			{
				var header = Encoding.ASCII.GetBytes("--" + Boundary + "\r\nContent-ID: <root>\r\nContent-Transfer-Encoding: 8bit\r\n" +
					"Content-Type: application/xop+xml; charset=utf-8; type=\"text/xml\"\r\n\r\n");
				stream.Write(header, 0, header.Length);
				var writer = XmlDictionaryWriter.CreateTextWriter(stream, new UTF8Encoding(false), false);
				message.WriteMessage(writer);
				writer.Flush();
				var footer = Encoding.ASCII.GetBytes("\r\n--" + Boundary + "--\r\n");
				stream.Write(footer, 0, footer.Length);
			}
		}
	}
}
