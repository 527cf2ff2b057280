/*
 * Deletes one stored configuration entry from Firestore for the category currently shown, then
 * reloads the configuration values. RemoveGnssSetting takes the tapped row's key and looks for an
 * entry with the same Id in that category's NaviService.NaviSettings list. It deletes the document
 * at the entry's DocumentPath. The file also declares the category and correction-pattern enums
 * and the two nested interfaces that Setting itself implements.
 */
using Firebase.Auth;
using Firebase.Firestore;
using System.Text;
using System.Linq;

namespace Aid.AgriBusNavi
{
    public partial class Setting : Setting.INumberOfSections, Setting.ISectionWidthChangedListener
    {
        /// <summary>
        /// Kinds of configuration list; CurrentConfigurationType holds one of these, and
        /// RemoveGnssSetting branches on it.
        /// </summary>
        public enum ConfigurationTypeEnum
        {
            Gnss,
            GnssCorrection,
            Imu,
            Vehicle,
            AutoSteer,
            Implement,
            Other
        }

        private enum GnssCorrectionPatternEnum
        {
            None,
            TcpRawOnNaviApp,
            NtripV1OnNaviApp,
            CasterOnNaviApp,
            HokurenOnNaviApp,
            LoWAOnDevice,
            TcpRawOnDevice,
            NtripV1OnDevice,
            CasterOnDevice,
            HokurenOnDevice,
            Nothing,
            MasterCaster,
            Hokuren,
            ShowNTRIP,
            MyBaseStation,
        }

        public interface INumberOfSections
        {
            int NumberOfSections { get; }
        }

        public interface ISectionWidthChangedListener
        {
            void OnSectionWidthChanged();
        }

        /// <summary>
        /// Handles six of the seven categories, not only GNSS. Because it is async void, its caller
        /// continues before the delete finishes.
        /// </summary>
        public async void RemoveGnssSetting(ConfigurationRecyclerViewAdapter.ConfigurationDetailViewHolder holder)
        {
            // When offline, it stops with an alert before any lookup, so nothing is deleted and
            // nothing is reloaded.
            if (!NetworkUtility.CheckInternetIsAvailable())
            {
                NaviFormActivity.ShowAlartDialog(string.Empty, NaviFormActivity.GetString(Resource.String.text_check_internet_connection));
                return;
            }

            var type = CurrentConfigurationType;
            var key = holder.Key;
            var path = string.Empty;

            // Each case matches the row key against Id in that category's list. A null list, no
            // match or a null DocumentPath leaves path empty. Other has no case, so it also ends
            // with an empty path. If two entries share the key, only the first one's document is
            // deleted.
            switch (type)
            {
                case ConfigurationTypeEnum.Gnss:

                    var gnssSettingList = NaviService.NaviSettings.GnssSettings?.Where(item => item.Id == key);
                    if (gnssSettingList is not null && gnssSettingList.Count() > 0)
                    {
                        path = gnssSettingList.FirstOrDefault()?.DocumentPath ?? "";
                    }
                    break;

                case ConfigurationTypeEnum.GnssCorrection:

                    var gnssCorrectionSettingList = NaviService.NaviSettings.GnssCorrectionSettings?.Where(item => item.Id == key);
                    if (gnssCorrectionSettingList is not null && gnssCorrectionSettingList.Count() > 0)
                    {
                        path = gnssCorrectionSettingList.FirstOrDefault()?.DocumentPath ?? "";
                    }
                    break;

                case ConfigurationTypeEnum.Imu:

                    var imuSettingList = NaviService.NaviSettings.ImuSettings?.Where(item => item.Id == key);
                    if (imuSettingList is not null && imuSettingList.Count() > 0)
                    {
                        path = imuSettingList.FirstOrDefault()?.DocumentPath ?? "";
                    }
                    break;

                case ConfigurationTypeEnum.Vehicle:

                    var vehicleSettingList = NaviService.NaviSettings.VehicleSettings?.Where(item => item.Id == key);
                    if (vehicleSettingList is not null && vehicleSettingList.Count() > 0)
                    {
                        path = vehicleSettingList.FirstOrDefault()?.DocumentPath ?? "";
                    }
                    break;

                case ConfigurationTypeEnum.AutoSteer:

                    var autoSteerSettingList = NaviService.NaviSettings.AutoSteerSettings?.Where(item => item.Id == key);
                    if (autoSteerSettingList is not null && autoSteerSettingList.Count() > 0)
                    {
                        path = autoSteerSettingList.FirstOrDefault()?.DocumentPath ?? "";
                    }
                    break;

                case ConfigurationTypeEnum.Implement:

                    var implementSettingList = NaviService.NaviSettings.ImplementSettings?.Where(item => item.Id == key);
                    if (implementSettingList is not null && implementSettingList.Count() > 0)
                    {
                        path = implementSettingList.FirstOrDefault()?.DocumentPath ?? "";
                    }
                    break;
            }

            // An empty path means no entry was found, so the method returns without touching
            // Firestore or reloading the values.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            var reference = FirebaseFirestore.Instance.Document(path);
            await NaviService.FirestoreService.DeleteDocument(reference, false);

            // Runs only after the awaited delete completes; if DeleteDocument throws, this reload
            // is skipped.
            SetConfigurationValue();
        }

    }
}
