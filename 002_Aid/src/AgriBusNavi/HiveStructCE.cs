namespace Aid.AgriBusNavi
{
    /// <summary>
    /// Zero, so a default value deletes without the geo info file.
    /// </summary>
    public enum DeleteMode
    {
        WithoutGeoInfoFile = 0,
        WithGeoInfoFile
    }
}

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Stored or compared as integers, so keep the existing numeric values and append new plans at
    /// the end. The plans that HigherPlan ranks (the store's and the account's) come in rising order
    /// after the free ones and before Demo, where the service's plan ranges (free up to Normal and
    /// Free_AutoSync, paid from Premium to Demo) find them.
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
        Premium,
        None,
        Normal,
        FreeNoRegist,
        Omotenashi,
        Free_AutoSync,
        FreeRegist,
        Pro,
        PreTrial,
        MfFree,
        Free01,
        Free02,
        RemovedAd,
        PlusPlan,
        ProfessionalPlan,
        Advanced,
        Professional,
        Developer,
        Demo,
        CsFree,
        Community,
        ZERO,
        ZERO_TRIAL,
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
        NAVI_Free_2nd_Gen,
        MfBasic,
        Enterprise,
        CsBasic,
        Bronze,
        Admin
    }
}
