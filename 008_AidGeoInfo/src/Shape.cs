/*
 * Keeps three structures for the points. An ordered list holds the points themselves, a parallel
 * list holds each point's attribute row, and a dictionary maps each point to its row, so values
 * can be found by point and statistics can walk the rows in order. Each insert or removal updates
 * all three under GeoPointRemovingSyncRoot, marks statistics stale and sets the modified flag and
 * time. Statistics are computed lazily: marking only records which infos are stale, and
 * RefreshStatInfo, set as each info's reading callback, recomputes one on read unless updating is
 * suspended. ToString writes sections that Restore reads back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Aid.Geometry;
using Aid.Utility;
using Aid.Utility.Common;

namespace Aid.GeoInfo
{
    /// <summary>
    /// 形状の基底クラス。点列、参照点、参照方位と、点ごとの数値属性値を持つ。
    /// 文字列化（ToString）はタブ字下げの表で、TabSeparatedValuesHandler で辞書にしたものを Restore で復元する。
    /// </summary>
    [DataContract]
    public abstract class Shape
    {
        #region フィールド
        public const string CrlfString = "\r\n";

        private const string TabString = "\t";

        /// <summary>
        /// The order of this list defines the shape, and _Elements must keep the same indices.
        /// </summary>
        [DataMember]
        private List<GeoPoint> _GeoPoints = new List<GeoPoint>();

        /// <summary>
        /// Keyed by point, so a point added twice shares one row: after Add(p) twice this holds one
        /// entry while both lists hold two.
        /// </summary>
        [DataMember]
        private Dictionary<GeoPoint, NumericAttributeElement> _NumericAttributeElements = new Dictionary<GeoPoint, NumericAttributeElement>();

        /// <summary>
        /// 点列と同じ順の属性値の要素（統計の計算用）
        /// </summary>
        private List<NumericAttributeElement> _Elements = new List<NumericAttributeElement>();

        /// <summary>
        /// Always assigned through RefPoint, so the change handler is attached.
        /// </summary>
        [DataMember]
        private GeoPoint _RefPoint;

        [DataMember]
        private DateTime _CreatedDateTime = DateTimeProxy.Now;

        [DataMember]
        private DateTime _ModifiedDateTime = DateTimeProxy.Now;

        /// <summary>
        /// 統計情報の更新停止の入れ子の深さ
        /// </summary>
        private int _SuspendCount;

        /// <summary>
        /// 統計情報が古くなった数値属性値情報（読まれるときに計算し直す）
        /// </summary>
        private readonly HashSet<NumericAttributeInfo> _OutdatedStatInfo = new HashSet<NumericAttributeInfo>();
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="numericAttributeInfo">点属性数値値情報辞書、nullなら空</param>
        protected Shape(Dictionary<string, NumericAttributeInfo> numericAttributeInfo)
        {
            // Each given info is rebuilt as a new NumericAttributeInfo, and that new object is the
            // one that gets this shape's index and callback.
            NumericAttributeInfo = new Dictionary<string, NumericAttributeInfo>();
            if (numericAttributeInfo != null)
            {
                // Sorting by AttributeIndex keeps the relative storage order while renumbering;
                // given indices 3 and 5 become 0 and 1.
                foreach (var info in numericAttributeInfo.Values.OrderBy(i => i.AttributeIndex))
                {
                    AddNumericAttributeInfoCore(new NumericAttributeInfo(info));
                }
            }
            // Set last; InsertCore moves it onto the first point added while it still equals
            // LatLonPoint.Zero.
            RefPoint = new GeoPoint();
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 点の除去中に点列を読まないための同期オブジェクト
        /// </summary>
        public object GeoPointRemovingSyncRoot { get; } = new object();

        /// <summary>
        /// 点属性数値値情報辞書（名前がキー）
        /// </summary>
        public Dictionary<string, NumericAttributeInfo> NumericAttributeInfo { get; private set; }

        /// <summary>
        /// SortIndex順の点属性数値値情報
        /// </summary>
        public List<NumericAttributeInfo> SortedNumericAttributeInfo
        {
            // Builds a new list on each read. SortIndex sets the display and output order;
            // AttributeIndex is the separate storage position.
            get { return NumericAttributeInfo.Values.OrderBy(i => i.SortIndex).ToList(); }
        }

        /// <summary>
        /// 参照点。ベクトル化の原点で、空の形状に最初の点を加えるとき既定値のままならその点に移る。
        /// </summary>
        public GeoPoint RefPoint
        {
            get { return _RefPoint; }
            set
            {
                // The old ref point is unhooked so that its later moves no longer mark this shape
                // modified.
                if (_RefPoint != null)
                {
                    _RefPoint.PointChanged -= OnRefPointChanged;
                }
                // Null is replaced with a new point, so _RefPoint is never null; GetMinMax and
                // InsertCore rely on this.
                _RefPoint = value ?? new GeoPoint();
                _RefPoint.PointChanged += OnRefPointChanged;
                SetIsModified();
            }
        }

        /// <summary>
        /// 参照方位、度
        /// </summary>
        [DataMember]
        public double RefDirection { get; set; }

        public DateTime CreatedDateTime { get { return _CreatedDateTime; } }

        public DateTime ModifiedDateTime { get { return _ModifiedDateTime; } }

        /// <summary>
        /// 形状が変更されたか
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// 点の数
        /// </summary>
        public virtual int Count { get { return _GeoPoints.Count; } }

        /// <summary>
        /// インデックスプロパティ
        /// </summary>
        public virtual GeoPoint this[int index] { get { return _GeoPoints[index]; } }

        /// <summary>
        /// 最初の点のゾーンでの最小座標（点がなければ参照点）
        /// </summary>
        public UtmPoint MinUtmPoint
        {
            // Each of these four properties runs GetMinMax again, a full pass over the points
            // under the lock.
            get
            {
                GetMinMax(out UtmPoint min, out UtmPoint max);
                return min;
            }
        }

        /// <summary>
        /// 最初の点のゾーンでの最大座標（点がなければ参照点）
        /// </summary>
        public UtmPoint MaxUtmPoint
        {
            get
            {
                GetMinMax(out UtmPoint min, out UtmPoint max);
                return max;
            }
        }

        /// <summary>
        /// 最小座標から最大座標までの大きさ
        /// </summary>
        public Vector3 Size
        {
            get
            {
                GetMinMax(out UtmPoint min, out UtmPoint max);
                return max - min;
            }
        }

        /// <summary>
        /// 最小座標と最大座標の中点
        /// </summary>
        public UtmPoint CenterUtmPoint
        {
            get
            {
                GetMinMax(out UtmPoint min, out UtmPoint max);
                // With min (0, 0, 0) and max (10, 20, 2) the centre is (5, 10, 1).
                return min + (max - min) * 0.5;
            }
        }
        #endregion

        #region 点の操作
        /// <summary>
        /// 新しい点を作る。点列には加えず、属性値は加えたときに持つ。
        /// </summary>
        public GeoPoint CreateNewPoint()
        {
            return new GeoPoint();
        }

        /// <summary>
        /// 指定したGeoPointを追加する
        /// </summary>
        public virtual void Add(GeoPoint point)
        {
            // Every way of adding a point goes through InsertCore.
            InsertCore(_GeoPoints.Count, point);
        }

        /// <summary>
        /// 新規のGeoPointを追加する
        /// </summary>
        public virtual GeoPoint AddNew(LatLonPoint llPoint)
        {
            var point = CreateNewPoint();
            point.LatLonPoint = llPoint;
            InsertCore(_GeoPoints.Count, point);
            return point;
        }

        /// <summary>
        /// 新規のGeoPointを追加する
        /// </summary>
        public virtual GeoPoint AddNew(UtmPoint utmPoint)
        {
            var point = CreateNewPoint();
            point.UtmPoint = utmPoint;
            InsertCore(_GeoPoints.Count, point);
            return point;
        }

        /// <summary>
        /// 内容を挿入する
        /// </summary>
        public virtual void Insert(int index, GeoPoint point)
        {
            InsertCore(index, point);
        }

        /// <summary>
        /// 内容を取り除く
        /// </summary>
        public virtual void Remove(GeoPoint point)
        {
            // IndexOf finds the first occurrence; a point not in the shape is ignored.
            int index = _GeoPoints.IndexOf(point);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// 指定したインデックスの内容を取り除く
        /// </summary>
        public virtual void RemoveAt(int index)
        {
            // Points and rows are removed at the same index under the lock, so readers taking the
            // lock never see the two lists out of step.
            lock (GeoPointRemovingSyncRoot)
            {
                var point = _GeoPoints[index];
                _GeoPoints.RemoveAt(index);
                _Elements.RemoveAt(index);
                point.PointChanged -= OnPointChanged;
                _NumericAttributeElements.Remove(point);
            }
            // SetStatInfoOutdated takes the same lock itself, so it is called after this block.
            SetStatInfoOutdated(null);
            SetIsModified();
        }

        /// <summary>
        /// 全てのGeoPointを取り除く
        /// </summary>
        public virtual void Clear()
        {
            lock (GeoPointRemovingSyncRoot)
            {
                // Handlers are detached before clearing, so the removed points no longer mark this
                // shape modified.
                foreach (var point in _GeoPoints)
                {
                    point.PointChanged -= OnPointChanged;
                }
                _GeoPoints.Clear();
                _Elements.Clear();
                _NumericAttributeElements.Clear();
            }
            SetStatInfoOutdated(null);
            SetIsModified();
        }

        private void InsertCore(int index, GeoPoint point)
        {
            if (point == null)
            {
                // Throws before anything is changed.
                throw new ArgumentNullException(nameof(point));
            }
            // Only the first point into an empty shape can move a ref point still at
            // LatLonPoint.Zero; a ref point set elsewhere stays, and later inserts never move it.
            if (_GeoPoints.Count == 0 && RefPoint.LatLonPoint == LatLonPoint.Zero)
            {
                RefPoint.UtmPoint = point.UtmPoint;
            }
            lock (GeoPointRemovingSyncRoot)
            {
                // The row is registered inside the lock and before the lookup below, which would
                // otherwise throw for a new point.
                RegisterElement(point);
                _GeoPoints.Insert(index, point);
                _Elements.Insert(index, _NumericAttributeElements[point]);
            }
            // Later moves of the point only set the modified flag; statistics wait for Update.
            point.PointChanged += OnPointChanged;
            SetStatInfoOutdated(null);
            SetIsModified();
        }

        private void RegisterElement(GeoPoint point)
        {
            // An existing row is kept; Restore fills a row this way before calling InsertCore.
            if (!_NumericAttributeElements.ContainsKey(point))
            {
                var element = new NumericAttributeElement();
                // One zero per attribute, so the row length matches the number of infos.
                for (int i = 0; i < NumericAttributeInfo.Count; i++)
                {
                    element.AddNumericAttribute(0f);
                }
                _NumericAttributeElements.Add(point, element);
            }
        }

        private void GetMinMax(out UtmPoint min, out UtmPoint max)
        {
            min = max = RefPoint.UtmPoint;
            lock (GeoPointRemovingSyncRoot)
            {
                // All points are converted to the first point's zone, so coordinates across a zone
                // boundary are compared in one frame.
                UtmZone zone = (_GeoPoints.Count > 0) ? _GeoPoints[0].UtmPoint.Zone : min.Zone;
                for (int i = 0; i < _GeoPoints.Count; i++)
                {
                    UtmPoint p = _GeoPoints[i].UtmPoint.ChangeZone(zone);
                    if (i == 0)
                    {
                        min = max = p;
                    }
                    else
                    {
                        // Taken per axis, so min need not be an actual point: (1, 5) and (3, 2)
                        // give min (1, 2) and max (3, 5).
                        min = new UtmPoint(Math.Min(min.X, p.X), Math.Min(min.Y, p.Y), Math.Min(min.Z, p.Z), zone);
                        max = new UtmPoint(Math.Max(max.X, p.X), Math.Max(max.Y, p.Y), Math.Max(max.Z, p.Z), zone);
                    }
                }
            }
        }

        /// <summary>
        /// 形状変更フラグを立て、更新日時を記録する
        /// </summary>
        protected void SetIsModified()
        {
            IsModified = true;
            // Each change stamps the time, so ModifiedDateTime tracks the latest change.
            _ModifiedDateTime = DateTimeProxy.Now;
        }

        /// <summary>
        /// 参照点変更時イベントハンドラ
        /// </summary>
        protected virtual void OnRefPointChanged(object sender, GeoPointPositionChangedMessagingEventArgs e)
        {
            SetIsModified();
        }

        /// <summary>
        /// 座標値変更時イベントハンドラ
        /// </summary>
        protected virtual void OnPointChanged(object sender, GeoPointPositionChangedMessagingEventArgs e)
        {
            SetIsModified();
        }
        #endregion

        #region 数値属性値
        /// <summary>
        /// 数値属性値情報を追加する。同じ名前があればそれを返す。
        /// </summary>
        public NumericAttributeInfo AddNumericAttributeInfo(string name, string unit, string format, string caption)
        {
            NumericAttributeInfo info;
            // For a name already present, the existing info is returned and the other arguments
            // are ignored.
            if (!NumericAttributeInfo.TryGetValue(name, out info))
            {
                info = new NumericAttributeInfo(name, unit, format, caption, 0, NumericAttributeInfo.Count);
                AddNumericAttributeInfoCore(info);
            }
            return info;
        }

        private void AddNumericAttributeInfoCore(NumericAttributeInfo info)
        {
            // 値の格納位置は追加順
            info.AttributeIndex = NumericAttributeInfo.Count;
            // Reading this info's statistics now calls back into this shape.
            info.StatInfoReading = RefreshStatInfo;
            NumericAttributeInfo[info.Name] = info;
            // Existing rows each gain a zero for the new column: three points with two attributes
            // get rows of three values, the third being 0.
            foreach (var element in _NumericAttributeElements.Values)
            {
                element.AddNumericAttribute(0f);
            }
            // Only the new info is marked stale.
            SetStatInfoOutdated(info);
        }

        /// <summary>
        /// 名前から数値属性値情報を取得する、なければnull
        /// </summary>
        public NumericAttributeInfo GetNumericAttributeInfo(string name)
        {
            NumericAttributeInfo info;
            // A null name gives null here, where TryGetValue would throw on a null key.
            return (name != null && NumericAttributeInfo.TryGetValue(name, out info)) ? info : null;
        }

        public float GetNumericAttributeValue(GeoPoint point, NumericAttributeInfo info)
        {
            // Unlike TryGetNumericAttributeValue, this and the name overload throw for an unknown
            // point or name.
            return _NumericAttributeElements[point][info.AttributeIndex];
        }

        public float GetNumericAttributeValueFromName(GeoPoint point, string name)
        {
            return GetNumericAttributeValue(point, NumericAttributeInfo[name]);
        }

        public bool TryGetNumericAttributeValue(GeoPoint point, string name, out float value)
        {
            // On failure the out value is 0.
            value = 0f;
            NumericAttributeElement element;
            var info = GetNumericAttributeInfo(name);
            if (info == null || point == null || !_NumericAttributeElements.TryGetValue(point, out element))
            {
                return false;
            }
            value = element[info.AttributeIndex];
            return true;
        }

        public void SetNumericAttributeValue(GeoPoint point, NumericAttributeInfo info, float value)
        {
            _NumericAttributeElements[point].SetNumericAttribute(info.AttributeIndex, value);
            // Only this attribute's statistics are marked stale.
            SetStatInfoOutdated(info);
        }

        public void SetNumericAttributeValue(GeoPoint point, string name, float value)
        {
            SetNumericAttributeValue(point, NumericAttributeInfo[name], value);
        }

        /// <summary>
        /// 点を動かした後に統計情報を計算し直す
        /// </summary>
        public void Update()
        {
            // Moving a point only sets the modified flag, so callers mark all statistics stale
            // here.
            SetStatInfoOutdated(null);
        }

        /// <summary>
        /// 統計情報の更新を止める（ResumeUpdatingと対で使う）、止めている間は統計情報は前の値のまま
        /// </summary>
        public void SuspendUpdating()
        {
            // Calls nest: two suspends need two resumes before reads recompute again.
            _SuspendCount++;
        }

        /// <summary>
        /// 統計情報の更新を再開し、全ての属性の統計を計算し直す
        /// </summary>
        public void ResumeUpdating()
        {
            // The count is never decremented below zero, so an extra resume has no effect on it.
            if (_SuspendCount > 0)
            {
                _SuspendCount--;
            }
            // Marks every info stale even if still suspended; the recompute happens on the first
            // read once the count is zero.
            SetStatInfoOutdated(null);
        }

        /// <summary>
        /// 統計情報を古いとする、infoがnullなら全ての属性
        /// </summary>
        private void SetStatInfoOutdated(NumericAttributeInfo info)
        {
            lock (GeoPointRemovingSyncRoot)
            {
                if (info != null)
                {
                    _OutdatedStatInfo.Add(info);
                }
                else
                {
                    // With no infos, nothing is marked.
                    _OutdatedStatInfo.UnionWith(NumericAttributeInfo.Values);
                }
            }
        }

        /// <summary>
        /// 統計情報が読まれるとき、古ければ計算し直す
        /// </summary>
        private void RefreshStatInfo(NumericAttributeInfo info)
        {
            // Stale marks stay in place while suspended, so the first read after resuming
            // recomputes.
            if (_SuspendCount > 0)
            {
                return;
            }
            lock (GeoPointRemovingSyncRoot)
            {
                // Remove is true only for a stale info, so each staleness causes one recompute.
                if (_OutdatedStatInfo.Remove(info))
                {
                    UpdateStatInfo(info);
                }
            }
        }

        private void UpdateStatInfo(NumericAttributeInfo info)
        {
            var stat = new NumericAttributeStatInfo();
            double sum = 0.0, sqSum = 0.0;
            // The lock is already held when called from RefreshStatInfo; C# locks are reentrant on
            // the same thread.
            lock (GeoPointRemovingSyncRoot)
            {
                foreach (var element in _Elements)
                {
                    float v = element[info.AttributeIndex];
                    // The first value seeds both min and max.
                    stat.MinValue = (stat.Count == 0) ? v : Math.Min(stat.MinValue, v);
                    stat.MaxValue = (stat.Count == 0) ? v : Math.Max(stat.MaxValue, v);
                    stat.Count++;
                    sum += v;
                    // Sums are kept in double to limit rounding over many points.
                    sqSum += (double)v * v;
                }
            }
            if (stat.Count > 0)
            {
                stat.Average = (float)(sum / stat.Count);
                stat.SQAverage = (float)(sqSum / stat.Count);
                // Population deviation from the mean of squares minus the squared mean, with
                // rounding below zero clamped: values 1, 2, 3 give 14/3 - 4 ≈ 0.667 and a stdev of
                // about 0.816.
                stat.Stdev = (float)Math.Sqrt(Math.Max(0.0, sqSum / stat.Count - (sum / stat.Count) * (sum / stat.Count)));
            }
            // With no points, the stat has Count 0 and default values for the rest.
            info.StatInfo = stat;
        }
        #endregion

        #region 幾何
        /// <summary>
        /// 指定した座標に最も近い点を取得
        /// </summary>
        public GeoPoint GetNearestPoint(UtmPoint utmPoint)
        {
            Shape nearestShape;
            int index;
            // The identity matrix compares the untransformed offsets.
            return GetNearestPoint(utmPoint, Matrix3.Identity, out nearestShape, out index);
        }

        /// <summary>
        /// 変換後の距離で指定した座標に最も近い点と、そのインデックスを取得、点がなければnull
        /// </summary>
        public virtual GeoPoint GetNearestPoint(UtmPoint utmPoint, Matrix3 transformingMatrix, out Shape nearestShape, out int index)
        {
            nearestShape = this;
            index = 0;
            GeoPoint nearest = null;
            double min = double.MaxValue;
            lock (GeoPointRemovingSyncRoot)
            {
                for (int i = 0; i < _GeoPoints.Count; i++)
                {
                    // Compares the L of each transformed offset; the strict < keeps the first of
                    // equal candidates.
                    double d = (transformingMatrix * (_GeoPoints[i].UtmPoint - utmPoint)).L;
                    if (d < min)
                    {
                        min = d;
                        index = i;
                        nearest = _GeoPoints[i];
                    }
                }
            }
            // With no points the result is null and the index is 0.
            return nearest;
        }

        /// <summary>
        /// 多角形と重なるか（いずれかの点が含まれる）
        /// </summary>
        public virtual bool IsIncludedIn(Polygon polygon, Matrix3 transformingMatrix)
        {
            // Both shapes are vectorised from this shape's ref point, so they share one origin.
            return new VectorizedPolyline(this, RefPoint.UtmPoint, transformingMatrix, true).IsIncludedIn(new VectorizedPolygon(polygon, RefPoint.UtmPoint, transformingMatrix));
        }

        /// <summary>
        /// 多角形に含まれるか（全ての点が含まれる）
        /// </summary>
        public virtual bool IsContainedIn(Polygon polygon, Matrix3 transformingMatrix)
        {
            return new VectorizedPolyline(this, RefPoint.UtmPoint, transformingMatrix, true).IsContainedIn(new VectorizedPolygon(polygon, RefPoint.UtmPoint, transformingMatrix));
        }
        #endregion

        #region 文字列化と復元
        public override string ToString()
        {
            return ToString(string.Empty, true);
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <param name="header">ヘッダー文字列（行頭の字下げ）</param>
        /// <param name="includeRefPoint">参照点文字列を含む場合はtrue</param>
        public virtual string ToString(string header, bool includeRefPoint)
        {
            // The header prefixes every line, so a caller passing "\t" indents the whole table.
            var sb = new StringBuilder(header + GetType().FullName + CrlfString);
            if (includeRefPoint)
            {
                AppendRefPoint(header, sb);
            }
            sb.Append(header + "\tGeneral" + CrlfString);
            sb.Append(header + "\t\tCreatedDateTime\tModifiedDateTime\tDirection" + CrlfString);
            // InvariantCulture keeps a "." decimal point whatever the locale, matching the parse
            // in Restore.
            sb.Append(header + "\t\t" + UTCDateTime.ToUTCString(_CreatedDateTime) + TabString + UTCDateTime.ToUTCString(_ModifiedDateTime) + TabString + RefDirection.ToString(CultureInfo.InvariantCulture) + CrlfString);
            AppendPointStats(header, sb);
            var sorted = SortedNumericAttributeInfo;
            AppendNumericAttributeInfo(header, sb, sorted);
            // Points and their rows are read under the lock so a removal cannot split them.
            lock (GeoPointRemovingSyncRoot)
            {
                if (_GeoPoints.Count > 0)
                {
                    sb.Append(header + "\tPoints" + CrlfString);
                    // Attribute names follow the point columns in SortIndex order, and each row's
                    // values use the same order, so Restore can match columns by name.
                    sb.Append(header + "\t\t" + GeoPoint.HeaderString);
                    foreach (var info in sorted)
                    {
                        sb.Append(TabString + info.Name);
                    }
                    sb.Append(CrlfString);
                    foreach (var point in _GeoPoints)
                    {
                        sb.Append(header + "\t\t" + point.ToString());
                        // Rows get attribute values only when attributes exist.
                        if (sorted.Count > 0)
                        {
                            sb.Append(TabString + _NumericAttributeElements[point].ToString(sorted));
                        }
                        sb.Append(CrlfString);
                    }
                }
            }
            // Subclasses add their sections after the points.
            AppendAddtionalInfo(header, sb);
            return sb.ToString();
        }

        protected void AppendRefPoint(string header, StringBuilder sb)
        {
            sb.Append(header + "\tRefPoint" + CrlfString);
            sb.Append(header + "\t\t" + GeoPoint.HeaderString + CrlfString);
            sb.Append(header + "\t\t" + RefPoint.ToString() + CrlfString);
        }

        protected void AppendPointStats(string header, StringBuilder sb)
        {
            GetMinMax(out UtmPoint min, out UtmPoint max);
            sb.Append(header + "\tPointStats" + CrlfString);
            sb.Append(header + "\t\tCount\tMinUtmX\tMinUtmY\tMaxUtmX\tMaxUtmY\tUtmZone" + CrlfString);
            // The zone is the first point's zone, the one GetMinMax compared in.
            sb.Append(header + "\t\t" + string.Join(TabString, Count.ToString(CultureInfo.InvariantCulture), min.X.ToString(CultureInfo.InvariantCulture), min.Y.ToString(CultureInfo.InvariantCulture),
                max.X.ToString(CultureInfo.InvariantCulture), max.Y.ToString(CultureInfo.InvariantCulture), min.Zone.ZoneString) + CrlfString);
        }

        protected void AppendNumericAttributeInfo(string header, StringBuilder sb, List<NumericAttributeInfo> sorted)
        {
            // No section is written when there are no attributes, and Restore then finds none.
            if (sorted.Count == 0)
            {
                return;
            }
            sb.Append(header + "\tNumericAttributeInfo" + CrlfString);
            sb.Append(header + "\t\t" + GeoInfo.NumericAttributeInfo.HeaderString + CrlfString);
            foreach (var info in sorted)
            {
                sb.Append(header + "\t\t" + info.ToString() + CrlfString);
            }
        }

        /// <summary>
        /// 追加情報文字列を追加
        /// </summary>
        protected virtual void AppendAddtionalInfo(string header, StringBuilder strb)
        {
        }

        /// <summary>
        /// TabSeparatedValuesHandler.DecodeTsvStringToRestore で得た辞書から復元する
        /// </summary>
        /// <param name="srcTable">元データの辞書</param>
        public virtual void Restore(Dictionary<string, object> srcTable)
        {
            Dictionary<string, object> destTable = null;
            // Takes the first dictionary value that is a table, without checking its key against
            // this type.
            foreach (object obj in srcTable.Values)
            {
                destTable = obj as Dictionary<string, object>;
                if (destTable != null)
                {
                    break;
                }
            }
            // With no table, nothing changes, not even the modified flag.
            if (destTable == null)
            {
                return;
            }

            var rows = GetRows(destTable, "RefPoint");
            if (rows != null && rows.Count >= 2)
            {
                // The first row holds the column names and the second the values.
                RefPoint.Restore((string[])rows[0], (string[])rows[1]);
            }
            rows = GetRows(destTable, "General");
            if (rows != null && rows.Count >= 2)
            {
                var names = (string[])rows[0];
                var vals = (string[])rows[1];
                // Only the Direction column is read from General.
                int index = Array.IndexOf(names, "Direction");
                if (0 <= index && index < vals.Length)
                {
                    RefDirection = Convert.ToDouble(vals[index], CultureInfo.InvariantCulture);
                }
            }
            // Infos are restored before the points, so attribute columns in the point rows can be
            // matched by name.
            RestoreNumericAttributeInfo(destTable);

            rows = GetRows(destTable, "Points");
            if (rows != null && rows.Count >= 2)
            {
                // Statistics reads during the load do not recompute; ResumeUpdating marks
                // everything stale at the end.
                SuspendUpdating();
                var names = (string[])rows[0];
                // Row 0 is the header, so the data rows start at 1.
                for (int i = 1; i < rows.Count; i++)
                {
                    var vals = (string[])rows[i];
                    var point = CreateNewPoint();
                    point.Restore(names, vals);
                    // Registered before the values are set, since SetNumericAttributeValue looks
                    // the row up; InsertCore then keeps this row.
                    RegisterElement(point);
                    for (int j = 0; j < Math.Min(names.Length, vals.Length); j++)
                    {
                        // Columns that are not attribute names give null here and are skipped.
                        var info = GetNumericAttributeInfo(names[j]);
                        if (info != null)
                        {
                            // Convert.ToSingle throws FormatException for text that is not a
                            // number.
                            SetNumericAttributeValue(point, info, Convert.ToSingle(vals[j], CultureInfo.InvariantCulture));
                        }
                    }
                    InsertCore(_GeoPoints.Count, point);
                }
                ResumeUpdating();
            }
            // A restored shape is marked modified.
            SetIsModified();
        }

        /// <summary>
        /// 数値属性値情報を復元する、同じ名前の情報は上書きする
        /// </summary>
        protected void RestoreNumericAttributeInfo(Dictionary<string, object> destTable)
        {
            var rows = GetRows(destTable, "NumericAttributeInfo");
            if (rows == null)
            {
                return;
            }
            // Row 0 holds the column names; with only this row, no info is added.
            var names = (string[])rows[0];
            for (int i = 1; i < rows.Count; i++)
            {
                var info = new NumericAttributeInfo();
                info.Restore(names, (string[])rows[i]);
                NumericAttributeInfo existing;
                if (NumericAttributeInfo.TryGetValue(info.Name, out existing))
                {
                    // The existing info keeps its storage index, so values already stored stay in
                    // their column; it is updated in place and remains the registered object.
                    info.AttributeIndex = existing.AttributeIndex;
                    existing.Update(info);
                }
                else
                {
                    AddNumericAttributeInfoCore(info);
                }
            }
        }

        /// <summary>
        /// Each section is a nested table whose key repeats the section name, so rows are read from
        /// table[key][key]; a missing level or wrong type gives null.
        /// </summary>
        private static List<object> GetRows(Dictionary<string, object> table, string key)
        {
            object section;
            if (!table.TryGetValue(key, out section))
            {
                return null;
            }
            var localDic = section as Dictionary<string, object>;
            object rows = null;
            if (localDic == null || !localDic.TryGetValue(key, out rows))
            {
                return null;
            }
            return rows as List<object>;
        }
        #endregion
    }
}
