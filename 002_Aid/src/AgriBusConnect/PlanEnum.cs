namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Stored or compared as integers, so keep the existing numeric values and append new plans at
    /// the end. After the first three come the free plans, then the store's ad removal, then the
    /// bounds of the service's free ranges (Normal, Free_AutoSync), then the paid plans from Premium
    /// to Demo, where the plans that HigherPlan ranks (the store's and the account's) rise in rank.
    /// Standard keeps its value 1, so it stays in the free ranges and below the ad removal.
    /// </summary>
    public enum PlanEnum
    {
        Free = 0,
        Standard,
        FreeTrial,
        Visitor,
        Basic,
        Light,
        FreeWithAd,
        StandardWithAd,
        None,
        FreeNoRegist,
        Omotenashi,
        FreeRegist,
        MfFree,
        Free01,
        Free02,
        CsFree,
        ZERO,
        ZERO_TRIAL,
        NAVI_Free_2nd_Gen,
        RemovedAd,
        Normal,
        Free_AutoSync,
        Premium,
        Pro,
        PreTrial,
        PlusPlan,
        Advanced = 27,
        Professional,
        Developer,
        Demo,
        Community,
        Wired_Selective,
        Wired_All,
        Single,
        SIGMA,
        SIGMA_TRIAL,
        PlanS,
        PlanM,
        Paid,
        OMEGA,
        OMEGA_TRIAL,
        MfBasic,
        Enterprise,
        CsBasic,
        Bronze,
        Admin
    }
}
