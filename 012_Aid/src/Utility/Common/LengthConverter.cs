/*
 * Pairs a unit name with its length per meter; Metric is the one predefined unit at 1.0, and
 * LengthConverter has no members.
 */
namespace Aid.Utility.Common
{
    public class LengthType
    {
        public string Name { get; set; }
        public double LengthPerMeter { get; set; }

        public LengthType(string name, double lengthPerMeter)
        {
            Name = name;
            LengthPerMeter = lengthPerMeter;
        }

        public static LengthType Metric = new LengthType("Metric", 1.0);
    }

    public class LengthConverter
    {
    }
}
