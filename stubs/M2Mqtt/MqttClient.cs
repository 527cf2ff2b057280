// Stand-in for uPLibrary.Networking.M2Mqtt (M2Mqtt, not served): the client members that
// MQTTPublisher calls, handing on to the served MQTTnet. A secure client trusts the broker only
// when its certificate chains to the given CA certificate and names the broker's host, and shows
// the given client certificate. Publish sends at MQTT's defaults (QoS 0, not retained) and returns
// once the message is written, so no more than one message is ever in flight, within any
// InflightQueueSize.
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using MQTTnet;

namespace uPLibrary.Networking.M2Mqtt
{
    public enum MqttSslProtocols
    {
        TLSv1_2,
    }

    public class MqttSettings
    {
        public int InflightQueueSize { get; set; }
    }

    public class MqttClient
    {
        private readonly IMqttClient _client = new MqttClientFactory().CreateMqttClient();
        private readonly string _brokerHostName;
        private readonly int _brokerPort;
        private readonly bool _secure;
        private readonly X509Certificate _caCert;
        private readonly X509Certificate _clientCert;

        public MqttSettings Settings { get; } = new MqttSettings();

        public bool IsConnected => _client.IsConnected;

        public MqttClient(string brokerHostName, int brokerPort, bool secure, X509Certificate caCert, X509Certificate clientCert, MqttSslProtocols sslProtocol)
        {
            _brokerHostName = brokerHostName;
            _brokerPort = brokerPort;
            _secure = secure;
            _caCert = caCert;
            _clientCert = clientCert;
        }

        /// <summary>Connects with a clean session; throws when the broker cannot be reached or refuses.</summary>
        public void Connect(string clientId)
        {
            var options = new MqttClientOptionsBuilder()
                .WithTcpServer(_brokerHostName, _brokerPort)
                .WithClientId(clientId)
                .WithCleanSession();
            if (_secure)
            {
                options.WithTlsOptions(tls => tls
                    .UseTls()
                    .WithSslProtocols(SslProtocols.Tls12)
                    .WithClientCertificates(new[] { new X509Certificate2(_clientCert) })
                    .WithCertificateValidationHandler(IsBrokerTrusted));
            }
            _client.ConnectAsync(options.Build()).GetAwaiter().GetResult();
        }

        private bool IsBrokerTrusted(MqttClientCertificateValidationEventArgs e)
        {
            if (e.Certificate == null || (e.SslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                return false;
            }
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                chain.ChainPolicy.CustomTrustStore.Add(new X509Certificate2(_caCert));
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return chain.Build(new X509Certificate2(e.Certificate));
            }
        }

        public void Publish(string topic, byte[] message)
        {
            var applicationMessage = new MqttApplicationMessageBuilder()
                .WithTopic(topic)
                .WithPayload(message)
                .Build();
            _client.PublishAsync(applicationMessage).GetAwaiter().GetResult();
        }
    }
}
