// Stand-in for the cloud's MQTT broker, on loopback only, on the served MQTTnet.Server: MQTT over
// TLS with the given server certificate; a client is let in only with a certificate that chains to
// the given root CA. The messages published to it are kept in Published (topic and UTF-8 payload).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using MQTTnet.Server;

namespace Stubs.Servers
{
    public sealed class MqttBroker : IDisposable
    {
        private readonly MqttServer _server;
        private readonly X509Certificate2 _rootCA;
        private readonly List<KeyValuePair<string, string>> _published = new List<KeyValuePair<string, string>>();

        public int Port { get; }

        public KeyValuePair<string, string>[] Published
        {
            get { lock (_published) { return _published.ToArray(); } }
        }

        public MqttBroker(X509Certificate2 serverCertificate, X509Certificate rootCA, int port = 0)
        {
            _rootCA = new X509Certificate2(rootCA);
            Port = port != 0 ? port : FreeLoopbackPort();
            var factory = new MqttServerFactory();
            var options = factory.CreateServerOptionsBuilder()
                .WithoutDefaultEndpoint()
                .WithEncryptedEndpoint()
                .WithEncryptedEndpointBoundIPAddress(IPAddress.Loopback)
                .WithEncryptedEndpointPort(Port)
                .WithEncryptionCertificate(serverCertificate)
                .WithEncryptionSslProtocol(SslProtocols.Tls12)
                .WithClientCertificate(IsClientTrusted, false)
                .Build();
            _server = factory.CreateMqttServer(options);
            _server.InterceptingPublishAsync += e =>
            {
                lock (_published)
                {
                    _published.Add(new KeyValuePair<string, string>(e.ApplicationMessage.Topic, Encoding.UTF8.GetString(e.ApplicationMessage.Payload)));
                }
                return Task.CompletedTask;
            };
            _server.StartAsync().GetAwaiter().GetResult();
        }

        private bool IsClientTrusted(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (certificate == null)
            {
                return false;
            }
            using (var clientChain = new X509Chain())
            {
                clientChain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                clientChain.ChainPolicy.CustomTrustStore.Add(_rootCA);
                clientChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return clientChain.Build(new X509Certificate2(certificate));
            }
        }

        private static int FreeLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            _server.StopAsync(new MqttServerStopOptions()).GetAwaiter().GetResult();
            _server.Dispose();
        }
    }
}
