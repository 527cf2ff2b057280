/*
 * Holds one shared string constant, Anonymous, for use elsewhere.
 */
namespace Aid.AgriBusConnect {
    public class ConnectConstants {
        public const string Anonymous = "anonymous";
    }
}
