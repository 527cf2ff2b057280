/*
 * Follows the parent's position, adds each step's movement to TotalDistance and, while IsWorking,
 * adds width times distance to both worked-area totals. Heading and work width are registered as
 * track attributes in the constructor and written each working step. They are stored with a track
 * point whenever the base class records one at least 1 m from the last. UpdateSectionSettings
 * turns section widths into boundary ratios across the working width.
 */
using System;

using Aid.GeoInfo;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 作業機のモジュールです。親（トラクター）の状態を写し、作業幅・作業中かどうか・区画の設定を保持して、
    /// 走行距離と作業面積を数え、作業中は方位と作業幅を付けた軌跡点を記録します。
    /// </summary>
    public class ImplementModule : MobileModule
    {
        /// <summary>
        /// 区画数の最大値
        /// </summary>
        public const int MaxSections = 64;

        /// <summary>
        /// 区画の設定
        /// </summary>
        public class SectionSettingsData
        {
            /// <summary>
            /// Kept between 1 and MaxSections by UpdateSectionSettings.
            /// </summary>
            public int NumOfSections { get; set; } = 1;

            /// <summary>
            /// 作業幅の左端を 0、右端を 1 とした区画の境界位置。区画 k は PositionRatio[k] から PositionRatio[k + 1] まで。
            /// </summary>
            public double[] PositionRatio { get; } = new double[MaxSections + 1];
        }

        public float WorkWidth { get; set; }

        public bool IsWorking { get; set; }

        /// <summary>
        /// 軌跡の塗り色の番号
        /// </summary>
        public int Index { get; set; }

        public bool IsInDemoMode { get; set; }

        /// <summary>
        /// 位置が得られていて、面積や重複を数えてよいかどうか
        /// </summary>
        public bool IsValidOffset => this.MobileStatus.IsActive;

        /// <summary>
        /// 作業面積 [m2]
        /// </summary>
        public double WorkedArea { get; set; }

        public double OverlappedArea { get; set; }

        public double TotalWorkedArea { get; set; }

        public double TotalDistance { get; set; }

        public double TotalOverlappedArea { get; set; }

        /// <summary>
        /// 作業面積を数えた回数（作業中の軌跡点の数）
        /// </summary>
        public long WorkedAreaCounter { get; set; }

        /// <summary>
        /// 重複面積を数えた回数
        /// </summary>
        public long OverlappedAreaCounter { get; set; }

        public SectionSettingsData SectionSettings { get; } = new SectionSettingsData();

        private NumericAttributeInfo HeadingInfo { get; } = new NumericAttributeInfo("Heading", "°", "0.0", "作業方向を示します。", 0, 1000);

        private NumericAttributeInfo WorkWidthInfo { get; } = new NumericAttributeInfo("WorkWidth", "m", "0.0", "作業幅を示します。", 1, 1001);

        public ImplementModule()
        {
            this.AddTrackPointAttributeInfo(this.HeadingInfo);
            this.AddTrackPointAttributeInfo(this.WorkWidthInfo);
            // Starts with one section covering the whole width; the attributes are registered
            // before the track is created so its shape is built with them.
            this.UpdateSectionSettings(false, 1, new double[0], 1);
            // 重複面積は直近の軌跡点から求めるので、軌跡は初めから記録します。
            this.CreateAndSetNewTrack();
        }

        /// <summary>
        /// 区画の数と幅から区画の境界位置を求めます。区画制御を使わないときは作業幅全体を 1 区画とします。
        /// </summary>
        public void UpdateSectionSettings(bool useSectionControl, int numOfSections, double[] sectionWidthList, double workWidth)
        {
            // An empty width list turns section control off; the count is clamped to 1..min(list
            // length, MaxSections), so 0 sections becomes 1 and 5 sections with 3 widths becomes
            // 3.
            useSectionControl = useSectionControl && 0 < sectionWidthList.Length;
            var num = useSectionControl ? Math.Max(1, Math.Min(numOfSections, Math.Min(sectionWidthList.Length, MaxSections))) : 1;
            double total = 0;
            for (int i = 0; i < num; i++)
            {
                total += useSectionControl ? sectionWidthList[i] : workWidth;
            }
            this.SectionSettings.NumOfSections = num;
            this.SectionSettings.PositionRatio[0] = 0;
            double sum = 0;
            for (int i = 0; i < num; i++)
            {
                sum += useSectionControl ? sectionWidthList[i] : workWidth;
                // Ratios are cumulative widths over the total: widths 2, 3, 5 give 0, 0.2, 0.5,
                // 1.0. Widths summing to zero are spread evenly, and entries past NumOfSections
                // keep older values.
                this.SectionSettings.PositionRatio[i + 1] = 0 < total ? sum / total : (double)(i + 1) / num;
            }
        }

        public override void DoTasks(int elapsedTime, IPositionAndAttitudeHandler handler)
        {
            base.DoTasks(elapsedTime, handler);
            this.TotalDistance += this.MovedDistance;
            if (!this.IsWorking)
            {
                return;
            }
            // Width 6 m over 0.5 m moved adds 3 m²; a rejected jump or missing fix gives
            // MovedDistance 0 and adds nothing.
            var area = this.WorkWidth * this.MovedDistance;
            this.WorkedArea += area;
            this.TotalWorkedArea += area;
            this.TrackPointAttribute[this.HeadingInfo] = this.MobileStatus.Heading;
            this.TrackPointAttribute[this.WorkWidthInfo] = this.WorkWidth;
            // The counter rises only when a point was actually recorded, not on every working
            // step.
            if (this.AppendTrackPoint() != null)
            {
                this.WorkedAreaCounter++;
            }
        }
    }
}
