/*
 * Parses a firmware file name of the form name-version or name-version-option, ending in ".fw",
 * into a name, a Version and an option string.
 */
using System;

namespace Aid.Utility
{
    public class FirmwareFileInfo
    {
        public string Name { get; set; } = string.Empty;
        public Aid.Utility.Version Version { get; set; }
        /// <summary>
        /// LIFは"LG21"等、8Byteのセットを載せることがあるので、文字列で持つ。
        /// </summary>
        public string Option { get; set; } = string.Empty;

        public FirmwareFileInfo(string filename)
        {
            // The result of Decode is ignored here, so a name that fails leaves the object holding
            // whatever state Decode left.
            this.Decode(filename);
        }

        /// <summary>
        /// A name not ending in ".fw" returns false without touching the properties. A wrong number
        /// of dash-separated parts clears them instead.
        /// </summary>
        public bool Decode(string filename)
        {
            // 拡張子を"bin"から"fw"にした。
            if (!filename.EndsWith(".fw"))
                return false;
            var nameParts = filename.Split('-');
            if (nameParts.Length != 2 && nameParts.Length != 3)
            {
                this.Name = String.Empty;
                this.Version = Aid.Utility.Version.NotValid();
                this.Option = String.Empty;
                return false;
            }
            this.Name = nameParts[0];
            // With only two parts the version text keeps the extension. For example, "ABC-1.2.fw"
            // passes "1.2.fw" to Version.
            this.Version = new Version(nameParts[1]);
            if (nameParts.Length == 3)
            {
                // For example, "ABC-1.2.3-LG21.fw" splits into "ABC", "1.2.3" and "LG21.fw", and
                // the option becomes "LG21". With two parts the option keeps its earlier value.
                var optionParts = nameParts[2].Split('.');
                this.Option = optionParts[0];
            }
            return true;
        }
    }
}
