namespace Aid.AgriBusNavi
{
    /// <summary>
    /// 補正情報の取得元。設定には数値で保存され、GnssCorrectionSettingsMessage では 1 バイトで送られる。
    /// </summary>
    public enum GnssCorrectionDataSourceEnum
    {
        None = 0,
        AgBusGcmRealtime,
        AgBusNtrip,
        AgBusSingleMp,
        AgBusVeldatraMp,
        AgBusVrsMp,
        AgriBusCaster,
        AgriBusCasterMobileRefStation,
        AgriBusCasterNetworkRtk,
        AgriBusCasterPrivateRefStation,
        AgriBusCasterSharedRefStation,
        AgriBusCasterVirtualRefStation,
        AgribusCaster,
        AgribusVeldatra,
        AuGpsLab,
        Bizsta,
        Caster,
        CommunityMode,
        DirectNtripClientGnssCorrectionServer,
        DirectNtripClientHokurenServer,
        Disable,
        DistributionService,
        Docomo,
        EgnosCodeDifferential,
        EnotechGpsCoreNagano,
        EnotechGpsGencho,
        Hokkaido,
        HokurenServer,
        HokurenViaG2,
        ImezAgriBus,
        ImezAmuclip,
        IndirectNtripClientGnssCorrectionServer,
        IndirectNtripClientHokurenServer,
        LoRaViaG2,
        LoWAOnDevice,
        NoDevice,
        NoUse,
        NtripEgnosCodeDifferential,
        NtripMobileRefStation,
        NtripNetworkRtk,
        NtripPrivateRefStation,
        NtripSharedRefStation,
        NtripV1OnDevice,
        NtripViaG2,
        NtripVirtualRefStation,
        OfflineMode,
        TcpRawOnDevice,
        UbxBizsta,
        UbxCommunity,
        UbxEnotech,
        UbxHokkaido,
        UbxOfficial,
        UserDefined,
        UserDefinedViaG2,
        VRS34,
        VRS34ViaG2,
        Veldatra,
        VeldatraGcmRealtime,
        VeldatraGcmStream,
        VeldatraMmcRealtime,
        VeldatraMmcStream,
        VeldatraMountpoint,
        Virtualport,
        VirtualportViaG2,
        /// <summary>
        /// The sources for which the app's own client receives the corrections, from RtkLib to
        /// HokurenServerSp, as the service reads them.
        /// </summary>
        RtkLib,
        Pull,
        Push,
        AuAgriBus,
        HokurenServerSp,
        /// <summary>The home screen's NTRIP: the AgriBus caster, at the mount point of its dialog.</summary>
        Ntrip = AuAgriBus,
        /// <summary>The home screen's Hokuren: the Hokuren server, with the port and user of its dialog.</summary>
        Hokuren = HokurenServerSp,
        /// <summary>The correction page's raw TCP client in the app, the service's RtkLib.</summary>
        TcpRawOnNaviApp = RtkLib,
        /// <summary>The correction page's NTRIP v1 client in the app, at the page's host, port, mount point, user and password.</summary>
        NtripV1OnNaviApp = Pull,
        /// <summary>The correction page's caster in the app: the AgriBus caster, as home's NTRIP.</summary>
        VpnV1OnNaviApp = AuAgriBus,
        /// <summary>The correction page's Hokuren in the app, as home's Hokuren.</summary>
        HokurenOnNaviApp = HokurenServerSp,
        /// <summary>The correction page's caster on the receiver: the AgriBus caster, with the account's mount point, as the device's switch names it.</summary>
        VpnV1OnDevice = AgriBusCaster,
        /// <summary>The correction page's Hokuren on the receiver, with the page's Hokuren port, user and password, as the device's switch names it.</summary>
        HokurenOnDevice = Hokkaido,
    }
}
