/*
 * Computes and checks NMEA-style checksums: the XOR of the sentence bytes after the first
 * character, written as two uppercase hex digits after an asterisk. AddChecksum appends the
 * checksum. IsChecksumValid recomputes it over the same span and compares it with the last two
 * characters.
 */
using System;
using System.Text;
using System.Globalization;

namespace Aid.Utility
{
    public static class NmeaChecksum
    {
        /// <summary>
        /// Carriage return, line feed and comma, stripped from the end before checking.
        /// </summary>
        static char[] _Delimiter = new char[] { (char)0x0D, (char)0x0A, (char)0x2C };

        public static bool IsChecksumValid(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            // トリムかます
            text = text.TrimEnd(_Delimiter);

            // 長さチェック
            int len = text.Length;
            if (len < 2)
                return false;

            int calculatedSum = 0;

            // チェックサム計算
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(text);
            // Skips the first byte and the last three, which hold the asterisk and the hex pair.
            // Example: "$AB*03" XORs 'A' and 'B' to 0x03, which matches "03".
            for (int i = 1; i <= buf.Length - 3 - 1; i++)
                calculatedSum ^= buf[i];

            // チェックサムの取得
            var valText = text.Substring(len - 2, 2);
            int receivedSum;

            if (int.TryParse(valText, NumberStyles.HexNumber, null, out receivedSum))
            {
                if (receivedSum == calculatedSum)
                    return true;
            }

            return false;
        }

        public static string AddChecksum(string text)
        {
            if (string.IsNullOrEmpty(text))
                throw new ArgumentNullException(nameof(text));

            // チェックサム計算
            int chksum = 0;
            byte[] buf = System.Text.Encoding.UTF8.GetBytes(text);
            for (int i = 2; i <= buf.Length; i++)
                chksum ^= buf[i - 1];

            // チェックサムを付加
            return string.Format("{0}*{1:X2}", text, chksum);

        }
    }
}
