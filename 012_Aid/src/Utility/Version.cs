/*
 * Parses a version string of three dot-separated numbers with an optional lowercase suffix,
 * formats it back, and orders versions by their numbers alone.
 */
using System;
using System.Text.RegularExpressions;

namespace Aid.Utility
{
    public class Version : IComparable<Version>
    {
        public bool IsValid
        {
            get; set;
        }

        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }

        public string Extra { get; set; } = string.Empty;

        public Version(string versionString)
        {
            Decode(versionString);
        }

        public void Decode(string versionString)
        {
            versionString.Split(new char[] { '-' });

            // The pattern is anchored only at the start, so text after the suffix is dropped:
            // "1.2.3beta-rc1" gives 1, 2, 3 and "beta". A number beyond int range makes
            // Convert.ToInt32 throw OverflowException.
            Match match = Regex.Match(versionString, "^([0-9]+)[.]([0-9]+)[.]([0-9]+)([a-z]*)");

            if (!match.Success || match.Groups.Count != 5)
            {
                // Any non-matching input leaves all three numbers at -1 and IsValid false.
                IsValid = false;
                Major = -1;
                Minor = -1;
                Build = -1;
                Extra = string.Empty;
            }
            else
            {
                IsValid = true;
                Major = Convert.ToInt32(match.Groups[1].Value);
                Minor = Convert.ToInt32(match.Groups[2].Value);
                Build = Convert.ToInt32(match.Groups[3].Value);
                Extra = match.Groups[4].Value;
            }
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{Build}{Extra}";
        }

        public int CompareTo(Version other)
        {
            // Subtracts this from other, so the result is positive when other is higher: 1.2.3
            // against 1.3.0 gives 1, and a default sort puts higher versions first. Extra and
            // IsValid are ignored.
            int mjDif = other.Major - this.Major;
            int mnDif = other.Minor - this.Minor;
            int blDif = other.Build - this.Build;

            if (mjDif != 0)
                return Math.Sign(mjDif);

            if (mnDif != 0)
                return Math.Sign(mnDif);

            if (blDif != 0)
                return Math.Sign(blDif);

            return 0;
        }

        public static Version NotValid()
        {
            return new Version(string.Empty);
        }
    }
}
