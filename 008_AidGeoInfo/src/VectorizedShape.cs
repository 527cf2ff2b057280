/*
 * Holds a shape's points as vectors relative to a reference UTM point, each computed as
 * TransformingMatrix times (point minus RefUtmPoint). The constructors fill this list, and Refresh
 * derives the per-axis Min/Max box from it. The polygon tests first move each point into the
 * polygon's reference frame with a transformed reference difference, then ask the polygon. Add,
 * Insert, SetUtmPointAt and the internal indexer setter leave Min/Max unchanged, so call Refresh
 * before relying on the box. PointRemovingSyncRoot is the lock used by UpdateRefUtmPoint and
 * Refresh.
 */
using Aid.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Aid.GeoInfo
{
	[DataContract]
	public abstract class VectorizedShape : IEnumerable
	{
		/// <summary>
		/// Every entry is already in this shape's frame, so the reference point and matrix must
		/// stay paired with it.
		/// </summary>
		private List<Vector3> Points { get; set; }

		public UtmPoint RefUtmPoint { get; private set; }

		public Matrix3 TransformingMatrix { get; private set; }

		/// <summary>
		/// Min and Max are set only by Refresh, and on an empty shape they keep whatever value they
		/// had before.
		/// </summary>
		public Vector3 Min { get; private set; }

		public Vector3 Max { get; private set; }

		public int Count { get { return Points.Count; } }

		/// <summary>
		/// The setter stores the vector as given and does not update Min or Max.
		/// </summary>
		public Vector3 this[int index] { get { return Points[index]; } internal set { Points[index] = value; } }

		public object PointRemovingSyncRoot { get; } = new object();

		public VectorizedShape(Shape shape, UtmPoint refUtmPoint, bool allowOverlappedPoints)
			: this(shape, refUtmPoint, Matrix3.Identity, allowOverlappedPoints)
		{

		}

		/// <summary>
		/// Consecutive equal vectors are dropped unless allowOverlappedPoints is true. For example
		/// A, A, B becomes A, B, but A, B, A keeps all three because each point is compared only
		/// with the last kept one. A null or empty shape gives an empty list, and Refresh is not
		/// called for it.
		/// </summary>
		public VectorizedShape(Shape shape, UtmPoint refUtmPoint, Matrix3 transformingMatrix, bool allowOverlappedPoints)
		{
			RefUtmPoint = refUtmPoint;
			TransformingMatrix = transformingMatrix;

			if (shape == null || shape.Count == 0)
			{
				Points = new List<Vector3>();
			}
			else
			{
				// The shape's lock is held so that the count read here stays in step with the
				// indexed reads below.
				lock (shape.GeoPointRemovingSyncRoot)
				{
					int count = shape.Count;
					Points = new List<Vector3>(count);
					Vector3? last = null;
					for (int i = 0; i < count; i++)
					{
						Vector3 newPoint = GetVectoredPointOf(shape[i % count].UtmPoint);
						if (last.HasValue)
						{
							Vector3 dt = newPoint - last.Value;
							// Only an exact zero length counts as overlapping, so nearly equal
							// points are kept.
							if (!allowOverlappedPoints && dt.L == 0)
							{
								continue;
							}
							else
							{
								last = newPoint;
							}
						}
						else
						{
							last = newPoint;
						}

						Points.Add(newPoint);
					}

					Refresh();
				}
			}
		}

		/// <summary>
		/// The points are copied as vectors without reconversion, because they already share the
		/// copied reference and matrix. The same consecutive-duplicate filtering is applied to
		/// them.
		/// </summary>
		protected VectorizedShape(VectorizedShape originalShape, bool allowOverlappedPoints)
		{
			if (originalShape == null)
			{
				throw new ArgumentNullException(nameof(originalShape));
			}
			if (originalShape.Count == 0)
			{
				throw new ArgumentException();
			}

			RefUtmPoint = originalShape.RefUtmPoint;
			TransformingMatrix = originalShape.TransformingMatrix;

			int count = originalShape.Count;
			Points = new List<Vector3>(count);
			Vector3? last = null;
			for (int i = 0; i < count; i++)
			{
				Vector3 newPoint = originalShape[i];
				if (last.HasValue)
				{
					Vector3 dt = newPoint - last.Value;
					if (!allowOverlappedPoints && dt.L == 0)
					{
						continue;
					}
					else
					{
						last = newPoint;
					}
				}
				else
				{
					last = newPoint;
				}

				Points.Add(newPoint);
			}

			Refresh();
		}

		public void SetUtmPointAt(int index, UtmPoint p)
		{
			// An out-of-range index raises ArgumentException rather than
			// ArgumentOutOfRangeException.
			if (index < 0 || Count <= index)
			{
				throw new ArgumentException();
			}
			this[index] = GetVectoredPointOf(p);
		}

		public void UpdateRefUtmPoint(UtmPoint utmPoint)
		{
			// Each stored vector is shifted by the transformed difference between the references.
			// With the identity matrix, the old reference at (100, 200), the new one at (110, 195)
			// and a point at (15, 5), the offset is (10, -5) and the point becomes (5, 10).
			Vector3 offset = TransformingMatrix * (utmPoint - RefUtmPoint);
			lock (PointRemovingSyncRoot)
			{
				for (int i = 0, count = Count; i < count; i++)
				{
					Points[i] -= offset;
				}
			}
			// The reference is replaced only after the shift, so the vectors and RefUtmPoint agree
			// again by the time Refresh runs.
			this.RefUtmPoint = utmPoint;
			Refresh();
		}

		public virtual void Refresh()
		{
			lock (PointRemovingSyncRoot)
			{
				// The first point seeds both bounds, and later points only widen them per axis.
				int count = Count;
				bool isFirst = true;
				for (int i = 0; i < count; i++)
				{
					Vector3 point = Points[i];
					if (isFirst)
					{
						Max = Min = point;
						isFirst = false;
					}
					else
					{
						Min = new Vector3(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
						Max = new Vector3(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
					}
				}
			}
		}

		/// <summary>
		/// 引数の地点に最も近い点の点列内におけるインデックスを返します。
		/// </summary>
		/// <param name="utmPoint">地点。</param>
		/// <returns>点列内におけるインデックス。</returns>
		public int GetNearestPointIndex(UtmPoint utmPoint)
		{
			return GetNearestPointIndex(GetVectoredPointOf(utmPoint));
		}

		/// <summary>
		/// 引数の地点に最も近い点の点列内におけるインデックスを返します。
		/// </summary>
		/// <param name="point">地点。</param>
		/// <returns>点列内におけるインデックス。</returns>
		public int GetNearestPointIndex(Vector3 point)
		{
			// A linear scan using strict less-than, so a tie keeps the lowest index. An empty list
			// returns 0, which is not a valid index.
			int size = Points.Count;
			int best = 0;
			if (size > 0)
			{
				// 作業用地点です
				Vector3 d = Points[0] - point;
				double min = d.L;
				for (int i = 0; i < size; i++)
				{
					d = Points[i] - point;
					if (d.L < min)
					{
						best = i;
						min = d.L;
					}
				}
			}
			return best;
		}

		/// <summary>
		/// 引数の地点からの距離が引数の半径以内である全ての点の点列内におけるインデックスを返します。
		/// </summary>
		/// <param name="point">任意の地点。</param>
		/// <param name="r">半径</param>
		/// <returns>引数の地点からの距離が引数の半径以内である点の点列内におけるインデックス。</returns>
		public List<int> GetContainingPointIndexes(Vector3 point, double r)
		{
			List<int> indexes = new List<int>();
			for (int i = 0; i < Points.Count; i++)
			{
				// The comparison is inclusive, so a point exactly r away is included. Distance is
				// measured in this shape's transformed frame.
				if ((Points[i] - point).L <= r)
				{
					indexes.Add(i);
				}
			}
			return indexes;
		}

		/// <summary>
		/// 引数の多角形の範囲に含まれている全ての点の、このシェイプの点列内におけるインデックスを返します。
		/// </summary>
		/// <param name="polygon">多角形。</param>
		/// <returns>引数の多角形の範囲に含まれている点の当シェイプの点列内におけるインデックス。</returns>
		public List<int> GetContainingPointIndexes(VectorizedPolygon polygon)
		{
			// ref地点の差です。
			Vector3 dtRef = TransformingMatrix * (RefUtmPoint - polygon.RefUtmPoint);

			List<int> indexes = new List<int>();
			for (int i = 0; i < Points.Count; i++)
			{
				// The points are already transformed; adding dtRef moves a point into the polygon's
				// own reference frame before the test.
				Vector3 converted = Points[i];
				// For example, with the identity matrix, this reference at (110, 195) and the
				// polygon's at (100, 200), dtRef is (10, -5). The point (5, 10) is then tested as
				// (15, 5).
				if (polygon.Contains(converted + dtRef))
				{
					indexes.Add(i);
				}
			}
			return indexes;
		}

		/// <summary>
		/// このシェイプが引数の多角形に含まれるかを返します。
		/// </summary>
		/// <param name="polygon">多角形。</param>
		/// <returns>引数の多角形に含まれるか。</returns>
		public bool IsIncludedIn(VectorizedPolygon polygon)
		{
			// Returns true when at least one point lies inside the polygon. Before scanning, a
			// bounding-box test in X and Y (Z is ignored) rejects shapes that lie wholly to one
			// side, using Min and Max from the last Refresh.
			if (polygon == null)
			{
				throw new ArgumentNullException();
			}
			else if (polygon.Count == 0 || Points.Count == 0)
			{
				// どちらかが点列を含んでいない場合、戻ります。
				return false;
			}
			else
			{
				// ref地点の差です。
				Vector3 dtRef = TransformingMatrix * (RefUtmPoint - polygon.RefUtmPoint);

				// 多角形の外部にあるかを調べます。
				if ((Min - polygon.Max + dtRef).X > 0 || (Max - polygon.Min + dtRef).X < 0 ||
					(Min - polygon.Max + dtRef).Y > 0 || (Max - polygon.Min + dtRef).Y < 0)
				{
					// For example, if Min.X + dtRef.X is 50 and polygon.Max.X is 40, every point
					// is right of the polygon.
					return false;
				}
				else
				{
					// 包含される点が含まれているか
					bool include = false;
					for (int i = 0; i < Points.Count; i++)
					{
						Vector3 converted = Points[i];
						// 多角形の内部にあるか。
						if (polygon.Contains(converted + dtRef))
						{
							include = true;
							break;
						}
					}
					return include;
				}
			}
		}

		/// <summary>
		/// このシェイプが引数の多角形に完全に含まれるかを返します。
		/// </summary>
		/// <param name="polygon">多角形。</param>
		/// <returns>引数の多角形に含まれるか。</returns>
		public virtual bool IsContainedIn(VectorizedPolygon polygon)
		{
			// Returns true only when every point lies inside the polygon. It uses the same box
			// rejection and stops at the first point outside.
			if (polygon == null)
			{
				throw new ArgumentNullException();
			}
			else if (polygon.Count == 0 || Count == 0)
			{
				// どちらかが点列を含んでいない場合、戻ります。
				return false;
			}
			else
			{
				// ref地点の差です。
				Vector3 dtRef = TransformingMatrix * (RefUtmPoint - polygon.RefUtmPoint);

				// 多角形の外部にあるかを調べます。
				if ((Min - polygon.Max + dtRef).X > 0 || (Max - polygon.Min + dtRef).X < 0 ||
					(Min - polygon.Max + dtRef).Y > 0 || (Max - polygon.Min + dtRef).Y < 0)
				{
					return false;
				}
				else
				{
					// 全ての点が包含されているか
					bool include = true;
					for (int i = 0; i < Count; i++)
					{
						Vector3 converted = this[i];
						// 多角形の外部にあるか。
						if (!polygon.Contains(converted + dtRef))
						{
							include = false;
							break;
						}
					}
					return include;
				}
			}
		}

		/// <summary>
		/// 地点をこのシェイプに合わせたベクトルに変換します。
		/// </summary>
		/// <param name="utmPoint">地点。</param>
		/// <returns>地点をこのシェイプに合わせたベクトル。</returns>
		public Vector3 GetVectoredPointOf(UtmPoint utmPoint)
		{
			// Subtracting the reference comes first, and the matrix then acts on that difference.
			// GetOriginalPointOf reverses these steps in the opposite order.
			Vector3 dt = utmPoint - RefUtmPoint;
			return TransformingMatrix * dt;
		}

		/// <summary>
		/// 引数のベクトルから、このシェイプの変換規則に基づく地点を逆算します。
		/// </summary>
		/// <param name="vector">当シェイプに合わせて変換されたベクトル。</param>
		/// <returns>引数のベクトルから逆算した地点。</returns>
		public UtmPoint? GetOriginalPointOf(Vector3 vector)
		{
			// A zero determinant means there is no inverse, so the result is null instead of a
			// point.
			if (TransformingMatrix.Determinant == 0) return null;
			Vector3 transformed = TransformingMatrix.Inverse * vector;
			return RefUtmPoint + transformed;
		}

		/// <summary>
		/// 補います。
		/// </summary>
		public virtual void Add(UtmPoint utmPoint)
		{
			Add(GetVectoredPointOf(utmPoint));
		}

		/// <summary>
		/// 補います。
		/// </summary>
		public virtual void Add(Vector3 v)
		{
			// Appends without duplicate filtering or bounds refresh.
			Points.Add(v);
		}

		/// <summary>
		/// インサートします。
		/// </summary>
		public virtual void Insert(int index, UtmPoint utmPoint)
		{
			Insert(index, GetVectoredPointOf(utmPoint));
		}

		/// <summary>
		/// インサートします
		/// </summary>
		public virtual void Insert(int index, Vector3 v)
		{
			// List.Insert rules apply, so index may equal Count to append.
			Points.Insert(index, v);
		}

		/// <summary>
		/// The enumerator is non-generic, so each Vector3 is yielded boxed as an object.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return Points.GetEnumerator();
		}

	}
}
