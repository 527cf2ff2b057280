/*
 * Describes one numeric attribute: its name, unit, display format, caption, position in the value
 * list (AttributeIndex) and sort position, plus statistics held in a NumericAttributeStatInfo.
 * Every descriptive setter marks IsModified. StatInfo runs the StatInfoReading callback before
 * returning, so the owner can refresh the statistics first. ToString writes a tab-separated row in
 * HeaderString's column order, while Restore reads back only the descriptive columns by name.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Aid.GeoInfo
{
    [DataContract]
    public class NumericAttributeInfo
    {
        private const Char TabChar = '\t';
        private const String TabString = "\t";

        /// <summary>
        /// The last six columns come from StatInfo; Restore does not read them.
        /// </summary>
        public const String HeaderString = "Name" + TabString
                                   + "Unit" + TabString
                                   + "Format" + TabString
                                   + "Caption" + TabString
                                   + "AttributeIndex" + TabString
                                   + "SortIndex" + TabString
                                   + "Count" + TabString
                                   + "MinValue" + TabString
                                   + "MaxValue" + TabString
                                   + "Average" + TabString
                                   + "SqAverage" + TabString
                                   + "Stdev";

        private Int32 _AttributeIndex;
        private String _Name;
        private String _Unit;
        private String _Format;
        private String _Caption;
        private Int32 _SortIndex;

        /// <summary>
        /// Empty strings and zero indices, with fresh zeroed statistics.
        /// </summary>
        public NumericAttributeInfo()
            : this(String.Empty, String.Empty, String.Empty, String.Empty, 0, 0)
        {

        }

        /// <summary>
        /// Copies through the setters and gives the copy its own NumericAttributeStatInfo, so
        /// changes to one object's statistics do not reach the other. Reading info.StatInfo runs
        /// info's callback, and the copy starts with no callback of its own.
        /// </summary>
        public NumericAttributeInfo(NumericAttributeInfo info)
        {
            if (info == null) { throw new ArgumentNullException("info"); }

            this.Name = info.Name;
            this.Unit = info.Unit;
            this.Format = info.Format;
            this.Caption = info.Caption;
            this.AttributeIndex = info.AttributeIndex;
            this.SortIndex = info.SortIndex;
            this.StatInfo = new NumericAttributeStatInfo(info.StatInfo);
        }

        public NumericAttributeInfo(String name, String unit, String format, String caption, Int32 attrIndex, Int32 sortIndex)
        {
            this.Name = name;
            this.Unit = unit;
            this.Format = format;
            this.Caption = caption;
            this.AttributeIndex = attrIndex;
            this.SortIndex = sortIndex;
            this.StatInfo = new NumericAttributeStatInfo();
        }

        /// <summary>
        /// Because the constructors assign through the property setters, every new instance already
        /// reports true, and nothing here sets it back to false.
        /// </summary>
        public Boolean IsModified { get; private set; }

        [DataMember]
        public Int32 AttributeIndex { get { return _AttributeIndex; } set { _AttributeIndex = value; this.IsModified = true; } }
        [DataMember]
        public String Name { get { return _Name; } set { _Name = value; this.IsModified = true; } }
        /// <summary>
        /// Restore accepts both "Unit" and "Order" columns for it.
        /// </summary>
        [DataMember]
        public String Unit { get { return _Unit; } set { _Unit = value; this.IsModified = true; } }
        [DataMember]
        public String Format { get { return _Format; } set { _Format = value; this.IsModified = true; } }
        [DataMember]
        public String Caption { get { return _Caption; } set { _Caption = value; this.IsModified = true; } }
        [DataMember]
        public Int32 SortIndex { get { return _SortIndex; } set { _SortIndex = value; this.IsModified = true; } }
        [DataMember]
        public NumericAttributeStatInfo StatInfo { get { StatInfoReading?.Invoke(this); return _StatInfo; } internal set { _StatInfo = value; } }

        private NumericAttributeStatInfo _StatInfo;

        /// <summary>
        /// Set by the shape that holds this attribute, so that statistics changed since the last
        /// read are worked out before StatInfo is returned.
        /// </summary>
        internal Action<NumericAttributeInfo> StatInfoReading { get; set; }

        /// <summary>
        /// Copies the six descriptive values but keeps this object's StatInfo and callback; the
        /// setters mark IsModified.
        /// </summary>
        public void Update(NumericAttributeInfo info)
        {
            if (info == null) { throw new ArgumentNullException("info"); }

            this.Name = info.Name;
            this.Unit = info.Unit;
            this.Format = info.Format;
            this.Caption = info.Caption;
            this.AttributeIndex = info.AttributeIndex;
            this.SortIndex = info.SortIndex;
        }

        /// <summary>
        /// Descriptive fields come first, then the statistics formatted with the invariant culture,
        /// matching HeaderString.
        /// </summary>
        public override String ToString()
        {
            return this.Name + TabString
                 + this.Unit.ToString() + TabString
                 + this.Format.ToString() + TabString
                 + this.Caption.ToString() + TabString
                 + this.AttributeIndex.ToString() + TabString
                 + this.SortIndex.ToString() + TabString
                 + this.StatInfo.Count.ToString(CultureInfo.InvariantCulture) + TabString
                 + this.StatInfo.MinValue.ToString(CultureInfo.InvariantCulture) + TabString
                 + this.StatInfo.MaxValue.ToString(CultureInfo.InvariantCulture) + TabString
                 + this.StatInfo.Average.ToString(CultureInfo.InvariantCulture) + TabString
                 + this.StatInfo.SQAverage.ToString(CultureInfo.InvariantCulture) + TabString
                 + this.StatInfo.Stdev.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Pairs names and values by position up to the shorter array. Names match
        /// case-sensitively, and unknown names, such as the statistics columns, are skipped.
        /// </summary>
        public void Restore(String[] names, String[] vals)
        {
            for (Int32 i = 0; i < Math.Min(names.Length, vals.Length); i++)
            {
                var name = names[i];
                var val = vals[i];
                try
                {
                    switch(name)
                    {
                        case "Name":
                            this.Name = val;
                            break;
                        case "Unit":
                            this.Unit = val;
                            break;
                        case "Order":
                            this.Unit = val;
                            break;
                        case "Format":
                            this.Format = val;
                            break;
                        case "Caption":
                            this.Caption = val;
                            break;
                        case "AttributeIndex":
                            // Integers are parsed by Convert.ToInt32 with the current culture.
                            this.AttributeIndex = Convert.ToInt32(val);
                            break;
                        case "SortIndex":
                            this.SortIndex = Convert.ToInt32(val);
                            break;
                    }
                }
                catch (InvalidCastException)
                { }
            }
        }
    }
}
