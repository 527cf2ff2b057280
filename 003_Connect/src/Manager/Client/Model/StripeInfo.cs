/*
 * Groups a list of StripeCard entries and a list of Purchase entries, each taken from the
 * constructor and omitted from the output while null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// StripeInfo
    /// </summary>
    [DataContract]
    public partial class StripeInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StripeInfo" /> class.
        /// </summary>
        public StripeInfo(List<StripeCard> cards = default(List<StripeCard>), List<Purchase> purchases = default(List<Purchase>))
        {
            // Both lists are stored by reference. An empty list is still written, since only a
            // null list is skipped.
            this.Cards = cards;
            this.Purchases = purchases;
        }

        [DataMember(Name="cards", EmitDefaultValue=false)]
        public List<StripeCard> Cards { get; set; }

        [DataMember(Name="purchases", EmitDefaultValue=false)]
        public List<Purchase> Purchases { get; set; }
    }
}
