/*
 * Holds the connection settings for an MQTT broker on AWS IoT in one process-wide instance, which
 * Init replaces whole. Init chooses the certificate password and port by environment. The endpoint
 * host and the client certificate file name are built lazily on first read, from the environment
 * and, for Production, the session's current region. Instance is null until Init runs.
 * MQTTPublisher and MQTTResource read every value through Instance, so a new Init affects their
 * next reads.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Aid.AgriBusConnect
{
    public class MQTTConfig
    {
        /// <summary>
        /// デモモードの時にMQTTによるデータ送信を行うかどうかのフラグです
        /// </summary>
        public const bool PublishDataEvenIfDemo = false;

        /// <summary>
        /// アマゾンの信頼サービスを利用するかどうかのフラグです
        /// </summary>
        public const bool UseAmazonTrustServices = true;

        public const string AWS_IOT_ENDPOINT_PREFIX = "YOUR_AWS_IOT_ENDPOINT_PREFIX";
        /// <summary>
        /// This is the only prefix GetEndPointPrefix returns, so every built host name starts with
        /// it.
        /// </summary>
        public const string AWS_IOT_ATS_ENDPOINT_PREFIX = "YOUR_AWS_IOT_ENDPOINT_PREFIX-ats";
        /// <summary>
        /// This is the standard port for MQTT over TLS. Every environment uses it unless a broker
        /// on this machine overrides it.
        /// </summary>
        public const int AWS_IOT_BROKER_PORT = 8883;

        /// <summary>
        /// Chooses the region in the host name, the client certificate file and its password.
        /// Production takes its region from the session instead.
        /// </summary>
        public enum Environment
        {
            Development,
            Production,
            Belbefen,
        }

        /// <summary>
        /// A broker on this machine that stands for the environment's: each Init points its
        /// instance at this host and port. Null leaves the environment's endpoint and port.
        /// </summary>
        public static string BrokerHostOnThisMachine { get; set; }
        /// <summary>
        /// Init reads this only when BrokerHostOnThisMachine is non-null.
        /// </summary>
        public static int BrokerPortOnThisMachine { get; set; }

        private static MQTTConfig singleton;
        /// <summary>
        /// Serializes Init calls. Each call builds its own object and assigns singleton once.
        /// </summary>
        private static object lockObject = new object();

        private Environment env;
        private IConnectSession connectSession;

        /// <summary>
        /// Lazy caches: null or empty means not yet built, so an unfinished build is retried on the
        /// next read.
        /// </summary>
        private string cachedAwsIotEndPoint;
        private string cachedClientCertFileName;

        public string AwsIotEndpoint
        {
            get
            {
                // Example: Production with region "eu-west-1" yields prefix +
                // ".iot.eu-west-1.amazonaws.com". With no region yet, the cache stays null and the
                // getter returns null, which IsOk treats as not ready.
                if(string.IsNullOrEmpty(cachedAwsIotEndPoint))
                {
                    switch (env)
                    {
                        case Environment.Development:
                            cachedAwsIotEndPoint = GetEndPointPrefix() + ".iot.us-east-1.amazonaws.com";
                            break;

                        case Environment.Belbefen:
                            cachedAwsIotEndPoint = GetEndPointPrefix() + ".iot.ap-northeast-2.amazonaws.com";
                            break;

                        case Environment.Production:
                            var region = connectSession.CurrentRegion;
                            if(!string.IsNullOrEmpty(region))
                            {
                                cachedAwsIotEndPoint = GetEndPointPrefix() + ".iot." + region + ".amazonaws.com";
                            }
                            break;
                    }
                }

                return cachedAwsIotEndPoint;
            }
            set
            {
                // Points this instance at another broker host until the next Init.
                cachedAwsIotEndPoint = value;
            }
        }

        public string RootCAFileName
        {
            get;
            internal set;
        }

        public string ClientCertFileName
        {
            get
            {
                // Same lazy rule as AwsIotEndpoint: Production with region "eu-west-1" gives
                // "agribus-navi.production.eu-west-1.pfx". With no region, the value stays null
                // until a later read finds one.
                if(string.IsNullOrEmpty(cachedClientCertFileName))
                {
                    switch(env)
                    {
                        case Environment.Development:
                            cachedClientCertFileName = "agribus-navi.development.us-east-1.pfx";
                            break;

                        case Environment.Belbefen:
                            cachedClientCertFileName = "agribus-navi.drabeto.ap-northeast-2.pfx";
                            break;

                        case Environment.Production:
                            var region = connectSession.CurrentRegion;
                            if(!string.IsNullOrEmpty(region))
                            {
                                cachedClientCertFileName = "agribus-navi.production." + region +".pfx";
                            }
                            break;
                    }
                }

                return cachedClientCertFileName;
            }
        }

        public string ClientCertPassword
        {
            get;
            internal set;
        }

        public string ClientId
        {
            get;
            internal set;
        }

        public int AwsIotBrokerPort
        {
            get;
            set;
        }

        /// <summary>
        /// Reading AwsIotEndpoint here triggers its lazy build. The check is for null only, and the
        /// session must also report Online. MQTTPublisher calls this before any connect.
        /// </summary>
        public bool IsOk()
        {
            if(AwsIotEndpoint != null && connectSession.NetworkStatus == NetworkStatusEnum.Online)
                return true;

            return false;
        }

        /// <summary>
        /// Builds a complete new instance and swaps it in, so the old instance's caches and any
        /// endpoint set on it are dropped.
        /// </summary>
        public static void Init(Environment env, IConnectSession connectSession, string cliendId)
        {
            lock(lockObject)
            {
                var config = new MQTTConfig();
                config.env                = env;
                config.connectSession     = connectSession;
                config.RootCAFileName     = GetRootCAFileName();
                config.ClientId           = cliendId;

                switch(env)
                {
                    case Environment.Development:
                        config.ClientCertPassword = "YOUR_DEVELOPMENT_CERT_PASSWORD";
                        config.AwsIotBrokerPort = AWS_IOT_BROKER_PORT;
                        break;

                    case Environment.Belbefen:
                        config.ClientCertPassword = "YOUR_PARTNER_CERT_PASSWORD";
                        config.AwsIotBrokerPort = AWS_IOT_BROKER_PORT;
                        break;

                    case Environment.Production:
                        config.ClientCertPassword = "YOUR_PRODUCTION_CERT_PASSWORD";
                        config.AwsIotBrokerPort = AWS_IOT_BROKER_PORT;
                        break;
                }
                // Applied after the environment switch so the local host and port win over the
                // environment's values.
                if(BrokerHostOnThisMachine != null)
                {
                    config.AwsIotEndpoint = BrokerHostOnThisMachine;
                    config.AwsIotBrokerPort = BrokerPortOnThisMachine;
                }
                // Assigned only after every field is set.
                singleton = config;
            }
        }

        private static string GetEndPointPrefix()
        {
            return AWS_IOT_ATS_ENDPOINT_PREFIX;
        }

        private static string GetRootCAFileName()
        {
            return "AmazonRootCA1.pem";
        }

        /// <summary>
        /// Null until the first Init. It takes no lock and returns whichever instance was last
        /// assigned.
        /// </summary>
        public static MQTTConfig Instance
        { 
            get
            {
                return singleton;
            }
        }
    }
}
