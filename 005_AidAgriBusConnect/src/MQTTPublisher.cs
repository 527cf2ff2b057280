/*
 * Sends geo point messages to the MQTT broker described by MQTTConfig.Instance. Publish calls
 * TryConnect, which checks readiness, lazily creates one TLS client and connects it. Publish then
 * derives a per-user or anonymous topic and sends the UTF-8 JSON body. Connect and publish
 * exceptions are caught and reported as false.
 */
using System;
using Microsoft.AppCenter.Crashes;
using uPLibrary.Networking.M2Mqtt;
using System.Text;

namespace Aid.AgriBusConnect
{
    public class MQTTPublisher
    {
        private const string GeoPointTopicPathPrefix = "navi/geo_point/";
        private const int InflightQueueSize = 10; // 多く取りすぎるとpublishできないことがあるので少なくする

        /// <summary>
        /// Created once and kept, so later Init calls do not rebuild it. It keeps the endpoint,
        /// port and certificates read when it was created.
        /// </summary>
        private MqttClient MqttClient { get; set; }

        private bool TryConnect()
        {
            if (!MQTTConfig.Instance.IsOk())
                return false;

            if (this.MqttClient == null)
            {
                MqttClient = new MqttClient(
                    MQTTConfig.Instance.AwsIotEndpoint,
                    MQTTConfig.Instance.AwsIotBrokerPort,
                    true,
                    MQTTResource.GetX509CertOfRootCA(),
                    MQTTResource.GetX509CertForClient(),
                    MqttSslProtocols.TLSv1_2);
                MqttClient.Settings.InflightQueueSize = InflightQueueSize;
            }

            if (MqttClient.IsConnected)
                return true;

            try
            {

                // Uses the client id from the config. A failure here is only logged to the
                // console.
                MqttClient.Connect(MQTTConfig.Instance.ClientId);

                if (MqttClient.IsConnected)
                    return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception MQTTPublisher TryConnect:" + e.Message + " this.mqttClient.IsConnected:" + this.MqttClient.IsConnected.ToString());
            }

            return false;
        }

        public bool Publish(MQTTJson.GeoPointJson geoPointJson)
        {
            if(TryConnect())
            {
                bool isSignIn      = geoPointJson.IsSignIn;
                string username    = geoPointJson.Username;
                string deviceId    = geoPointJson.DeviceId;
                // Example: signed in as "u1" on device "d9" gives "navi/geo_point/u1/d9". Signed
                // out gives "navi/geo_point/anonymous/d9".
                string topicPath   = BuildTopicPathWithUsername(GeoPointTopicPathPrefix, isSignIn, username, deviceId);
                string contentJson = geoPointJson.ToJson();

                try
                {
                    MqttClient.Publish(topicPath, Encoding.UTF8.GetBytes(contentJson));
                    return true;
                }
                catch (Exception e)
                {
                    // Reported to App Center Crashes so the error is kept while the caller gets
                    // false.
                    Crashes.TrackError(e);
                    return false;
                }
            }

            return false;
        }

        private string BuildTopicPathWithUsername(string prefix, bool isSignIn, string username, string deviceId)
        {
            string path = prefix;
            if (isSignIn)
            {
                // A signed-in message with a null or empty username also uses the anonymous
                // segment.
                if (string.IsNullOrEmpty(username))
                    path += "anonymous";
                else
                    path += username;
            }
            else
            {
                path += "anonymous";
            }

            return path + "/" + deviceId;
        }
    }
}
