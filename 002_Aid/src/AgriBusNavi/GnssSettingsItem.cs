/*
 * Holds the GNSS settings and the fixed list of USB serial baud rates. A screen can show
 * UsbSerialBaudratesText and map a stored rate back to its position in that list with
 * GetUsbSerialBaudrateIndex.
 */
using System;
using SQLite;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// GNSS設定
    /// </summary>
    [Table("GnssSettingsItems"), FetchOrder("ORDER BY CreatedDateTime")]
    public class GnssSettingsItem : SettingsItem
    {
        /// <summary>
        /// USBシリアルで選べるボーレート（UsbSerialBaudratesTextと同じ並び）
        /// </summary>
        public static readonly int[] UsbSerialBaudrates = { 4800, 9600, 19200, 38400, 57600, 115200 };

        /// <summary>
        /// Built from UsbSerialBaudrates when the type initializes, so it must stay declared after
        /// that array; element i is the decimal text of rate i, for example "4800" at 0.
        /// </summary>
        public static readonly string[] UsbSerialBaudratesText = Array.ConvertAll(UsbSerialBaudrates, baudrate => baudrate.ToString());

        /// <summary>
        /// ボーレートの並びの位置。並びにない値は先頭の位置
        /// </summary>
        public static int GetUsbSerialBaudrateIndex(int baudrate)
        {
            // Array.IndexOf gives -1 for a rate not in the list, and Math.Max turns that into 0:
            // 115200 gives 5, while 2400 gives 0, the position of 4800.
            return Math.Max(0, Array.IndexOf(UsbSerialBaudrates, baudrate));
        }

        public GnssSettingsItem()
        {
        }

        public GnssSettingsItem(bool forDemo)
            : base(forDemo)
        {
        }
    }
}
