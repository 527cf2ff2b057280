/*
 * Carries a request body pairing Android purchase records with a free-form settings value.
 * ApiClient.Serialize turns it into JSON with Newtonsoft, which uses the DataMember names and
 * leaves out any member that is null.
 */
using System;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// AgriBusNaviStatusRequest
    /// </summary>
    [DataContract]
    public partial class AgriBusNaviStatusRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AgriBusNaviStatusRequest" /> class.
        /// </summary>
        public AgriBusNaviStatusRequest(AndroidPurchases androidPurchases = default(AndroidPurchases), Object settings = default(Object))
        {
            this.AndroidPurchases = androidPurchases;
            this.Settings = settings;
        }

        [DataMember(Name="androidPurchases", EmitDefaultValue=false)]
        public AndroidPurchases AndroidPurchases { get; set; }

        /// <summary>
        /// Typed as Object, so its JSON shape follows the runtime type of whatever value is set.
        /// </summary>
        [DataMember(Name="settings", EmitDefaultValue=false)]
        public Object Settings { get; set; }
    }
}
