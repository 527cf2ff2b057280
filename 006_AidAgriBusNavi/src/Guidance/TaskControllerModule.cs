/*
 * Records a work track, one point per step, each at the module's position with numeric attribute
 * values, and reports every added point to a handler. The attribute definitions given to the
 * constructor shape the Points track that CreateTrackShape builds. SetExistingTrack and
 * ClearTrackModule set or drop TrackModule. DoTasks runs the base tasks first and then appends a
 * point. It reports the point only when one was added and a handler is set.
 */
using Aid.GeoInfo;

namespace Aid.AgriBusNavi.Guidance
{
    /// <summary>
    /// 作業記録のモジュールです。親（作業機）の位置に、与えられた数値属性の値を付けて軌跡点を記録します。
    /// </summary>
    public class TaskControllerModule : MobileModule
    {
        /// <summary>
        /// 作業中の圃場
        /// </summary>
        public GeoInfoModule FieldModule { get; set; }

        /// <summary>
        /// 軌跡点が加わるたびに知らせる先
        /// </summary>
        public ITrackPointHandler TrackPointHandler { get; set; }

        /// <summary>
        /// Each definition is added in array order; an empty array adds none.
        /// </summary>
        public TaskControllerModule(NumericAttributeInfo[] trackPointAttributeInfo)
        {
            foreach (var info in trackPointAttributeInfo)
            {
                this.AddTrackPointAttributeInfo(info);
            }
        }

        /// <summary>
        /// 作業記録の軌跡はすべての点を残します。
        /// </summary>
        protected override Shape CreateTrackShape()
        {
            return new Points(this.TrackPointAttributeInfo);
        }

        /// <summary>
        /// 記録済みの軌跡に続けて記録します。
        /// </summary>
        public void SetExistingTrack(GeoInfoModule trackModule)
        {
            this.TrackModule = trackModule;
        }

        /// <summary>
        /// 軌跡の記録をやめます。
        /// </summary>
        public void ClearTrackModule()
        {
            this.TrackModule = null;
        }

        public override void DoTasks(int elapsedTime, IPositionAndAttitudeHandler handler)
        {
            base.DoTasks(elapsedTime, handler);
            var point = this.AppendTrackPoint();
            if (point != null && this.TrackPointHandler != null)
            {
                // A new element is built for every point and filled in the order of
                // TrackPointAttribute.Values, so reported points never share one element object.
                var element = new NumericAttributeElement();
                foreach (var value in this.TrackPointAttribute.Values)
                {
                    element.AddNumericAttribute(value);
                }
                this.TrackPointHandler.OnAppendTrackPoint(this, new TrackPointAddedEventArgs(point, element));
            }
        }
    }
}
