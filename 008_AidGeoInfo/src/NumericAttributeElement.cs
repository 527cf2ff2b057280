/*
 * Stores a point's numeric attribute values as a list of Single, addressed by index, together with
 * creation and modification times. The named methods stamp the modification time on every change,
 * while the indexer reads and writes without touching it. ToString lays the values out in the
 * order of a list of attribute descriptions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

using Aid.Utility;
using Aid.Utility.Common;

namespace Aid.GeoInfo
{
    [DataContract]
    public sealed class NumericAttributeElement
    {
        private const String TabString = "\t";

        [DataMember]
        private DateTime _CreatedDateTime = DateTimeProxy.Now;
        public DateTime CreatedDateTime { get { return _CreatedDateTime; } }

        [DataMember]
        private DateTime _ModifiedDateTime = DateTimeProxy.Now;
        public DateTime ModifiedDateTime { get { return _ModifiedDateTime; } }

        [DataMember]
        private List<Single> _NumericAttributes = new List<Single>();
        private List<Single> NumericAttributes { get { return _NumericAttributes; } }

        public Int32 Count { get { return _NumericAttributes.Count; } }
        public Single this[Int32 index]
        {
            get
            {
                // The indexer checks both bounds and throws ArgumentOutOfRangeException. The named
                // methods below check only the upper bound and throw ArgumentException, leaving
                // negative indices to List<T>.
                if (index < 0 || _NumericAttributes.Count <= index) { throw new ArgumentOutOfRangeException(); }
                return _NumericAttributes[index];
            }
            set
            {
                if (index < 0 || _NumericAttributes.Count <= index) { throw new ArgumentOutOfRangeException(); }
                _NumericAttributes[index] = value;
            }
        }

        /// <summary>
        /// ToArray returns a new array, so changing it leaves the stored values unchanged.
        /// </summary>
        public Single[] ArrayedNumericAttributes { get { return _NumericAttributes.ToArray(); } }

        public Single GetNumericAttribute(Int32 index)
        {
            if (_NumericAttributes.Count <= index) { throw new ArgumentException(); }
            return _NumericAttributes[index];
        }

        public void SetNumericAttribute(Int32 index, Single val)
        {
            if (_NumericAttributes.Count <= index) { throw new ArgumentException(); }
            _NumericAttributes[index] = val;
            this._ModifiedDateTime = DateTimeProxy.Now;
        }

        public void AddNumericAttribute(Single val)
        {
            _NumericAttributes.Add(val);
            this._ModifiedDateTime = DateTimeProxy.Now;
        }

        public void InsertNumericAttribute(Int32 index, Single val)
        {
            // index must already be below Count, so inserting at the end position throws;
            // appending goes through AddNumericAttribute.
            if (_NumericAttributes.Count <= index) { throw new ArgumentException(); }
            _NumericAttributes.Insert(index, val);
            this._ModifiedDateTime = DateTimeProxy.Now;
        }

        public void RemoveNumericAttributeAt(Int32 index)
        {
            if (_NumericAttributes.Count <= index) { throw new ArgumentException(); }
            _NumericAttributes.RemoveAt(index);
            this._ModifiedDateTime = DateTimeProxy.Now;
        }

        /// <summary>
        /// Requires one description per stored value and writes the values tab-separated in the
        /// order of attrInfo, each picking its value by AttributeIndex. With values [3, 4] and
        /// descriptions ordered as AttributeIndex 1 then 0, the result is "4\t3".
        /// </summary>
        public String ToString(List<NumericAttributeInfo> attrInfo)
        {
            if (attrInfo == null) { throw new ArgumentNullException(); }
            if (attrInfo.Count != _NumericAttributes.Count) { throw new ArgumentException(); }
            String returnStr = String.Empty;
            for (Int32 i = 0; i < attrInfo.Count; i++)
            {
                if (0 < i) { returnStr += TabString; }  // 区切り挿入
                returnStr += _NumericAttributes[attrInfo[i].AttributeIndex].ToString(CultureInfo.InvariantCulture);
            }
            return returnStr;
        }
    }
}
