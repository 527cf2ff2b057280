namespace Aid.AgriBusConnect {
    public enum NetworkStatusEnum {
        NotInitialized,
        NoNetwork,
        Offline,
        Online
    }
}
