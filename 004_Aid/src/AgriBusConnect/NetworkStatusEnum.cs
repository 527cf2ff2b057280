/*
 * Lists session network states; NotInitialized is first, so it is the default.
 */
namespace Aid.AgriBusConnect {
    public enum NetworkStatusEnum {
        NotInitialized,
        NoNetwork,
        Offline,
        Online,
        Restricted,
        Unauthorized,
        PlanError,
        InSaving,
        Invalid
    }
}
