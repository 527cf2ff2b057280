/*
 * Describes a user profile: account plan, functionality tier, icon choice and URL, enterprise
 * flag, locale settings, news opt-in, unit system and a nested PurchaseInfo. Each of the four
 * nested enums carries StringEnumConverter, so it travels as its EnumMember string. The
 * fifteen-argument constructor copies each optional argument into its property without checks.
 * Every property is serialized under its camelCase name and omitted while it is null.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Connect.Manager.Client.Model
{
    /// <summary>
    /// UserInfo
    /// </summary>
    [DataContract]
    public partial class UserInfo
    {
        /// <summary>
        /// Defines CalclatedPlan
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum CalclatedPlanEnum
        {
            /// <summary>
            /// CalclatedPlanEnum lists the same three strings as PurchaseInfo.PlanEnum but is a
            /// separate type, so a value from one must be cast or mapped before it can be used as
            /// the other.
            /// </summary>
            [EnumMember(Value = "Free")]
            Free,
            [EnumMember(Value = "Standard")]
            Standard,
            [EnumMember(Value = "FreeTrial")]
            FreeTrial,
        }

        /// <summary>
        /// Defines Functionality
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FunctionalityEnum
        {
            /// <summary>
            /// Member order sets the numeric values, from Free at 0 up to Developer at 5. The JSON
            /// uses the strings, so reordering changes only code that casts or compares the
            /// numbers, not the wire form.
            /// </summary>
            [EnumMember(Value = "Free")]
            Free,
            [EnumMember(Value = "Basic")]
            Basic,
            [EnumMember(Value = "Standard")]
            Standard,
            [EnumMember(Value = "Advanced")]
            Advanced,
            [EnumMember(Value = "Professional")]
            Professional,
            [EnumMember(Value = "Developer")]
            Developer,
        }

        /// <summary>
        /// Defines Icon
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum IconEnum
        {
            /// <summary>
            /// Icon values are written as the strings None, CommonIcon and M. IconUrl is a separate
            /// plain string that this class does not tie to the enum.
            /// </summary>
            [EnumMember(Value = "None")]
            None,
            [EnumMember(Value = "CommonIcon")]
            CommonIcon,
            [EnumMember(Value = "M")]
            M,
        }

        /// <summary>
        /// Defines SystemOfUnits
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum SystemOfUnitsEnum
        {
            /// <summary>
            /// This enum is separate from UpdateSystemOfUnitsRequest.SystemOfUnitsEnum despite
            /// having the same members, so copying a user's setting into that request needs a cast
            /// or mapping.
            /// </summary>
            [EnumMember(Value = "Metric")]
            Metric,
            [EnumMember(Value = "Imperial")]
            Imperial,
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserInfo" /> class.
        /// </summary>
        public UserInfo(CalclatedPlanEnum? calclatedPlan = default(CalclatedPlanEnum?), string email = default(string), FunctionalityEnum? functionality = default(FunctionalityEnum?), IconEnum? icon = default(IconEnum?), string iconUrl = default(string), bool? isEnterprise = default(bool?), string language = default(string), string name = default(string), string nickname = default(string), PurchaseInfo purchaseInfo = default(PurchaseInfo), string region = default(string), bool? sendMeNews = default(bool?), SystemOfUnitsEnum? systemOfUnits = default(SystemOfUnitsEnum?), string username = default(string), string zoneinfo = default(string))
        {
            this.CalclatedPlan = calclatedPlan;
            this.Email = email;
            this.Functionality = functionality;
            this.Icon = icon;
            this.IconUrl = iconUrl;
            // IsEnterprise and SendMeNews are nullable bools: false is written, and only null is
            // dropped.
            this.IsEnterprise = isEnterprise;
            this.Language = language;
            this.Name = name;
            this.Nickname = nickname;
            // PurchaseInfo is a nested object kept by reference and serialized with its own
            // omission rules. A null value removes purchaseInfo from the output entirely.
            this.PurchaseInfo = purchaseInfo;
            this.Region = region;
            this.SendMeNews = sendMeNews;
            this.SystemOfUnits = systemOfUnits;
            this.Username = username;
            this.Zoneinfo = zoneinfo;
        }

        /// <summary>
        /// The wire name comes from DataMember, not from the property, so renaming the property
        /// keeps calclatedPlan on the wire.
        /// </summary>
        [DataMember(Name="calclatedPlan", EmitDefaultValue=false)]
        public CalclatedPlanEnum? CalclatedPlan { get; set; }

        [DataMember(Name="email", EmitDefaultValue=false)]
        public string Email { get; set; }

        [DataMember(Name="functionality", EmitDefaultValue=false)]
        public FunctionalityEnum? Functionality { get; set; }

        [DataMember(Name="icon", EmitDefaultValue=false)]
        public IconEnum? Icon { get; set; }

        [DataMember(Name="iconUrl", EmitDefaultValue=false)]
        public string IconUrl { get; set; }

        [DataMember(Name="isEnterprise", EmitDefaultValue=false)]
        public bool? IsEnterprise { get; set; }

        [DataMember(Name="language", EmitDefaultValue=false)]
        public string Language { get; set; }

        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        [DataMember(Name="nickname", EmitDefaultValue=false)]
        public string Nickname { get; set; }

        [DataMember(Name="purchaseInfo", EmitDefaultValue=false)]
        public PurchaseInfo PurchaseInfo { get; set; }

        [DataMember(Name="region", EmitDefaultValue=false)]
        public string Region { get; set; }

        [DataMember(Name="sendMeNews", EmitDefaultValue=false)]
        public bool? SendMeNews { get; set; }

        [DataMember(Name="systemOfUnits", EmitDefaultValue=false)]
        public SystemOfUnitsEnum? SystemOfUnits { get; set; }

        [DataMember(Name="username", EmitDefaultValue=false)]
        public string Username { get; set; }

        [DataMember(Name="zoneinfo", EmitDefaultValue=false)]
        public string Zoneinfo { get; set; }
    }
}
