/*
 * Holds display details of an in-app subscription plan, plus three subscription product
 * identifiers kept as shared static strings. Until they are assigned, the text properties read
 * "--" and MicroPrice is 0.
 */
namespace Aid.AgriBusConnect
{
    public class InAppPurchasePlan
    {
        public readonly static string ConnectStandardSubscriptionProductId2020Year = "premium_subscription_1_year_2020_0001";
        public readonly static string ConnectStandardSubscriptionProductId2020Month = "premium_subscription_1_month_2020_0001";
        public readonly static string ConnectStandardSubscriptionProductId2016 = "premium_subscription_1_year_2016_0001";

        public string Price { get; set; } = "--";
        public long MicroPrice { get; set; } = 0;
        public string Currency { get; set; } = "--";

        public string Title { get; set; } = "--";
        public string Description { get; set; } = "--";
    }
}
