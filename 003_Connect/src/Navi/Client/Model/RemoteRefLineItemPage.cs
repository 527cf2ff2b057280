using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Connect.Navi.Client.Model
{
    /// <summary>
    /// RemoteRefLineItemPage
    /// </summary>
    [DataContract]
    public partial class RemoteRefLineItemPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteRefLineItemPage" /> class.
        /// </summary>
        public RemoteRefLineItemPage(List<RemoteRefLineItem> contents = default(List<RemoteRefLineItem>))
        {
            this.Contents = contents;
        }

        [DataMember(Name="contents", EmitDefaultValue=false)]
        public List<RemoteRefLineItem> Contents { get; set; }
    }
}
