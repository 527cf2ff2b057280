/*
 * Summary statistics of one numeric attribute, stored as Single values including Count. The
 * setters are internal so only this assembly fills them, and a new instance starts with every
 * value at zero.
 */
using System;
using System.Runtime.Serialization;

namespace Aid.GeoInfo
{
    [DataContract]
    public class NumericAttributeStatInfo
    {
        public NumericAttributeStatInfo()
        { }

        /// <summary>
        /// Copies all six statistics into a separate instance, so the copy and the source do not
        /// share one object.
        /// </summary>
        public NumericAttributeStatInfo(NumericAttributeStatInfo statInfo)
        {
            this.MinValue = statInfo.MinValue;
            this.MaxValue = statInfo.MaxValue;
            this.Count = statInfo.Count;
            this.Average = statInfo.Average;
            this.SQAverage = statInfo.SQAverage;
            this.Stdev = statInfo.Stdev;
        }

        /// <summary>
        /// 最小値
        /// </summary>
        [DataMember]
        public Single MinValue { get; internal set; }

        /// <summary>
        /// 最大値
        /// </summary>
        [DataMember]
        public Single MaxValue { get; internal set; }

        /// <summary>
        /// カウント
        /// </summary>
        [DataMember]
        public Single Count { get; internal set; }

        /// <summary>
        /// 平均
        /// </summary>
        [DataMember]
        public Single Average { get; internal set; }

        /// <summary>
        /// 二乗平均
        /// </summary>
        [DataMember]
        public Single SQAverage { get; internal set; }

        /// <summary>
        /// 標準偏差
        /// </summary>
        [DataMember]
        public Single Stdev { get; internal set; }
    }
}
