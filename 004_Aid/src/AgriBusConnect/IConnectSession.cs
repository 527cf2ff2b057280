/*
 * Defines a read-only view of a session's network status and region.
 */
namespace Aid.AgriBusConnect {
    public interface IConnectSession {
        NetworkStatusEnum NetworkStatus { get; }

        string CurrentRegion { get; }
    }

}
