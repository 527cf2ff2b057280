/*
 * Holds a rectangular grid of GeoPoints as a flat row-major list, where the point of column c and
 * row r sits at index r * ColumnSize + c, at the centre of its cell. The constructors rotate a
 * boundary polygon into the grid frame, take its bounding box and fit cells of a given size or
 * count. The reference point is the grid-frame corner with the smallest X and Y, and every point
 * position follows from it, the cell size and the direction through the matrices PresetMatrixes
 * builds. Single-point list edits throw, so only the row and column methods reshape the list.
 */
namespace Aid.GeoInfo {
    using Aid.Geometry;
    using Aid.Utility;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Text;

    /// <summary>
    /// グリッド座標点格納クラス
    /// </summary>
    [DataContract]
    public class GridPoints : Points {
        #region 列挙体
        /// <summary>
        /// 行基準位置列挙体
        /// </summary>
        public enum RowReferencePosition {
            /// <summary>
            /// These values are multipliers, not positions: the insert and remove methods cast them
            /// to int and multiply by the count. So -1 shifts the reference point by that many rows
            /// and 0 leaves it, which keeps the named edge of the grid where it was.
            /// </summary>
            Top = -1,
            Bottom = 0,
        }

        /// <summary>
        /// 列基準位置列挙体
        /// </summary>
        public enum ColumnReferencePosition {
            /// <summary>
            /// Left (0) leaves the reference point, and with it the left edge, in place; Right (-1)
            /// moves it by the column count so that the right edge stays where it was.
            /// </summary>
            Left = 0,
            Right = -1,
        }
        #endregion

        #region フィールド
        /// <summary>
        /// グリッド点名称
        /// </summary>
        public const string GridPointName = "GridPoint";

        /// <summary>
        /// 行・列挿入・除去クラス同期オブジェクト
        /// </summary>
        private object RowColumnRemovingSyncRoot {
            // Taken by RemoveColumn, RemoveRow and ResetPoints; wherever it is held together with
            // the handling lock it is taken first, so a position reset cannot overlap a removal.
            get;        // 線形リストクラスからの行・列の挿入・除去に使用
        } = new object();

        /// <summary>
        /// 行・列挿入・除去クラス同期オブジェクト
        /// </summary>
        private object RowColumnHandlingSyncRoot {
            // Taken in this class by every method that adds, removes or clears points, by ToString
            // while it reads values and by Restore while it writes them; ResetPoints does not take
            // it, which is why it checks each index against Count.
            get;        // 線形リストクラスへの行・列の挿入・除去に使用
        } = new object();

        /// <summary>
        /// グリッド座標点変更中フラグ
        /// </summary>
        private bool _IsPointChanging = false;

        /// <summary>
        /// グリッドサイズ
        /// </summary>
        private Vector3 _GridSize = new Vector3(1.0, 1.0, 0.0);                  // N, E, アップ

        /// <summary>
        /// 列数
        /// </summary>
        private int _ColumnSize;

        /// <summary>
        /// 行数
        /// </summary>
        private int _RowSize;

        /// <summary>
        /// グリッドベクトル方位角（真北方位系）、度
        /// </summary>
        private double _GridDirection;

        /// <summary>
        /// グリッド系 => 座標系変換行列
        /// </summary>
        private Matrix3 _GridToPointMatrix = Matrix3.Identity;

        /// <summary>
        /// 座標系 => グリッド系変換行列
        /// </summary>
        private Matrix3 _PointToGridMatrix = Matrix3.Identity;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GridPoints() {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="numericAttributeInfo">点属性数値値情報辞書</param>
        public GridPoints(Dictionary<string, NumericAttributeInfo> numericAttributeInfo) : base(numericAttributeInfo) {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="numericAttributeInfo">点属性数値値情報辞書</param>
        /// <param name="boundary">領域形状</param>
        /// <param name="gridDirection">グリッドベクトル方位角、度</param>
        /// <param name="gridSize">グリッドサイズベクトル</param>
        public GridPoints(Dictionary<string, NumericAttributeInfo> numericAttributeInfo, Polygon boundary, double gridDirection, Vector3 gridSize) : base(numericAttributeInfo) {
            // 防御的プログラミング
            if (boundary == null) {
                throw new ArgumentNullException();
            }
            // Only X and Y are checked; Z plays no part in cell spacing, since PresetMatrixes
            // gives the up axis a fixed scale of 1.
            if (gridSize.X <= 0.0 || gridSize.Y <= 0.0) {
                throw new ArgumentOutOfRangeException();
            }

            // グリッドベクトル方位角、度
            _GridDirection = gridDirection;

            // 領域境界の参照点の座標と領域境界の最小座標値
            double xmax, ymax;
            Matrix4 invMatrix;
            double xmin, ymin;
            // Must come after _GridDirection is assigned, since CalcMinMax rotates the boundary by
            // it; the extremes come back in the boundary's reference-point frame turned into grid
            // axes, and invMatrix maps that frame back to UTM.
            CalcMinMax(boundary, out invMatrix, out xmin, out xmax, out ymin, out ymax);

            // グリッドサイズベクトル
            _GridSize = gridSize;

            // グリッド座標数の決定
            int xstart = (int)Math.Ceiling(xmin / _GridSize.X);
            // Ceiling on the minimum and floor on the maximum snap the grid to whole multiples of
            // the cell size lying inside the bounding box, so a partial cell at either side is
            // dropped.
            int ystart = (int)Math.Ceiling(ymin / _GridSize.Y);
            int xend = (int)Math.Floor(xmax / _GridSize.X);
            int yend = (int)Math.Floor(ymax / _GridSize.Y);
            // Example: xmin -3.5, xmax 10.2 and a cell width of 2 give xstart ceil(-1.75) = -1 and
            // xend floor(5.1) = 5, so 6 columns spanning -2 to 10.
            _ColumnSize = xend - xstart;
            _RowSize = yend - ystart;

            // グリッドの参照点の設定
            Vector3 v0 = new Vector3(xstart * _GridSize.X, ystart * _GridSize.Y, 0.0);
            // The grid origin v0 is the snapped corner, taken back to UTM through invMatrix and
            // kept in the zone of the boundary's reference point.
            RefPoint.UtmPoint = new UtmPoint(invMatrix * v0, boundary.RefPoint.UtmPoint.Zone);

            // 防御的プログラミング
            if (_ColumnSize <= 0 || _RowSize <= 0) {
                // Fires when the box is narrower than one whole cell on either axis, e.g. xmin
                // 0.5, xmax 1.5 and width 2 give xstart 1 and xend 0, so -1 columns.
                // PresetMatrixes then has to run before CreateNewPoints, which places points
                // through the grid matrix.
                throw new InvalidOperationException();
            }

            // 座標変換行列の初期化
            PresetMatrixes();

            // グリッド内の点の作成
            CreateNewPoints();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="numericAttributeInfo">数値属性値情報辞書</param>
        /// <param name="boundary">領域形状</param>
        /// <param name="gridDirection">グリッドベクトル方位角、度</param>
        /// <param name="numOfElementX">グリッド分割数X</param>
        /// <param name="numOfElementY">グリッド分割数Y</param>
        public GridPoints(Dictionary<string, NumericAttributeInfo> numericAttributeInfo, Polygon boundary, double gridDirection, int numOfElementX, int numOfElementY) : base(numericAttributeInfo) {
            // 防御的プログラミング
            if (boundary == null) {
                throw new ArgumentNullException();
            }
            // At least one cell per axis; the counts become ColumnSize and RowSize unchanged.
            if (numOfElementX < 1) {
                throw new ArgumentOutOfRangeException();
            }
            if (numOfElementY < 1) {
                throw new ArgumentOutOfRangeException();
            }

            // グリッドベクトル方位角、度
            _GridDirection = gridDirection;

            // グリッドの参照点の設定
            double xmax, ymax;
            Matrix4 invMatrix;
            double xmin, ymin;
            // As in the other constructor, the direction is already set here because CalcMinMax
            // rotates by it.
            CalcMinMax(boundary, out invMatrix, out xmin, out xmax, out ymin, out ymax);
            // Here the reference point is the unsnapped corner (xmin, ymin), so the grid covers
            // the rotated bounding box exactly.
            RefPoint.UtmPoint = new UtmPoint(invMatrix * new Vector3(xmin, ymin, 0.0), boundary.RefPoint.UtmPoint.Zone);

            // グリッドサイズベクトル
            double deltaX = xmax - xmin;
            double deltaY = ymax - ymin;
            // A boundary with no extent along one grid axis, such as a single vertex or points on
            // a line parallel to that axis, would give a zero cell size and infinite entries in
            // the inverse scale of PresetMatrixes.
            if (deltaX <= 0.0 || deltaY <= 0.0) {
                throw new InvalidOperationException();
            }
            _ColumnSize = numOfElementX;
            _RowSize = numOfElementY;
            // Cells are stretched to fit: a box 100 wide and 60 high with 4 by 3 elements gives
            // cells of 25 by 20.
            _GridSize = new Vector3(deltaX / _ColumnSize, deltaY / _RowSize, 0.0);
            // 座標変換行列の初期化
            PresetMatrixes();

            // グリッド内の点の作成
            CreateNewPoints();
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// グリッド座標列数
        /// </summary>
        public int ColumnSize {
            get {
                return _ColumnSize;
            }
        }

        /// <summary>
        /// グリッド座標行数
        /// </summary>
        public int RowSize {
            get {
                return _RowSize;
            }
        }

        /// <summary>
        /// グリッドサイズ、E方向（Right）はX軸、上（UP）はY軸に対応する。
        /// </summary>
        public Vector3 GridSize {
            get {
                return _GridSize;
            }
            // The points keep their count and order and only their positions are recomputed, so
            // the grid grows or shrinks away from the reference corner, which stays put;
            // PresetMatrixes must precede ResetPoints because ResetPoints places points through
            // the new matrix.
            set {
                // 防御的プログラミング
                if (value.X <= 0.0 || value.Y <= 0.0) {
                    throw new ArgumentOutOfRangeException();
                }

                // グリッドサイズベクトル、設定
                _GridSize = value;

                // 形状変更フラグ
                SetIsModified();

                // 行列初期化
                PresetMatrixes();

                // グリッド座標点リセット
                ResetPoints();
            }
        }

        /// <summary>
        /// グリッドベクトル方位角、真北方位系（時計回りが正）、度
        /// </summary>
        public double GridDirection {
            get {
                return _GridDirection;
            }
            // Rotates the whole grid about its reference corner; the matrices are rebuilt before
            // ResetPoints moves each existing point. No range check is made, so any angle in
            // degrees is taken as is.
            set {
                // グリッドベクトル方位角、設定
                _GridDirection = value;

                // 形状変更フラグ
                SetIsModified();

                // 行列初期化
                PresetMatrixes();

                // グリッド座標点リセット
                ResetPoints();
            }
        }

        /// <summary>
        /// インデックスプロパティ（列、行）
        /// </summary>
        /// <param name="column">列</param>
        /// <param name="row">行</param>
        /// <returns>グリッド座標点</returns>
        public new GeoPoint this[int column, int row] {
            get {
                // 防御的プログラミング
                if (column < 0 || _ColumnSize <= column || row < 0 || _RowSize <= row) {
                    // Both indices are checked against the grid shape, not just the flat index
                    // against Count.
                    throw new ArgumentOutOfRangeException();
                }

                // Example: with 4 columns, column 1 of row 2 is element 2 * 4 + 1 = 9.
                return this[row * _ColumnSize + column];        // 行優先
            }
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// 列の挿入
        /// </summary>
        /// <param name="position">挿入開始位置</param>
        /// <param name="size">挿入サイズ</param>
        /// <param name="refPosition">参照位置、内部参照点の位置は動いた座標の位置に相当</param>
        public void InsertColumn(int position, int size, ColumnReferencePosition refPosition) {
            // 防御的プログラミング
            if (position < 0 || _ColumnSize < position) {
                // position may equal ColumnSize, which appends the new columns at the right edge;
                // size 0 adds no points but still marks the shape modified.
                throw new ArgumentOutOfRangeException();
            }
            if (size < 0) {
                throw new ArgumentOutOfRangeException();
            }

            // Points go in through base.Insert, because this class's Insert override throws.
            lock (RowColumnHandlingSyncRoot) {
                for (int i = 0; i < size; i++) {
                    // Rows are visited from last to first so that an insertion into a later row
                    // never shifts the flat index of an earlier row still to be handled.
                    for (int j = _RowSize - 1; j >= 0; j--) {                   // 行優先
                        GeoPoint gp = CreateNewPoint();
                        // Example: 2 rows of 3 with position 1 insert at index 4 (row 1) and then
                        // at index 1 (row 0), leaving rows of 4 with a new point in column 1 of
                        // each.
                        int n = j * _ColumnSize + position;
                        base.Insert(n, gp);
                    }
                    // The width grows after each inserted column so the next pass computes indices
                    // against the widened rows. Afterwards the reference point shifts by
                    // (int)refPosition * size columns, e.g. Right with size 2 moves it two cells
                    // back so the right edge stays fixed.
                    _ColumnSize++;
                }
            }

            // 内部参照点の位置を移動
            MoveRefPoint((int)refPosition * size, 0);

            // 形状変更フラグ
            SetIsModified();
        }

        /// <summary>
        /// 列の除去
        /// </summary>
        /// <param name="position">挿入開始位置</param>
        /// <param name="size">挿入サイズ</param>
        /// <param name="refPosition">参照位置、内部参照点の位置は動いた座標の位置に相当</param>
        public void RemoveColumn(int position, int size, ColumnReferencePosition refPosition) {
            // 防御的プログラミング
            if (position < 0 || _ColumnSize < position) {
                throw new ArgumentOutOfRangeException();
            }
            if (size < 0) {
                throw new ArgumentOutOfRangeException();
            }
            // The removed block must end inside the grid: with 5 columns, position 3 and size 3
            // are rejected.
            if (_ColumnSize < position + size) {
                throw new ArgumentOutOfRangeException();
            }

            // 全グリッド座標点を除去する場合
            if (position == 0 && _ColumnSize == size) {
                // Removing every column goes through Clear, which also zeroes both sizes; this
                // path returns before the reference point is moved or the modified flag is set.
                Clear();
                return;
            }

            // The removing lock comes first and then the handling lock, the same order RemoveRow
            // uses.
            lock (RowColumnRemovingSyncRoot) {
                lock (RowColumnHandlingSyncRoot) {
                    // Last row first, so removals never shift the start of rows not yet handled,
                    // and the old width stays valid for all of them until it is reduced below.
                    for (int j = _RowSize - 1; j >= 0; j--) {                   // 行優先
                        for (int i = 0; i < size; i++) {
                            // Each RemoveAt at the same n pulls the next column in, so size calls
                            // take out a contiguous run; e.g. 2 rows of 3, position 1 and size 1
                            // remove index 4 and then index 1.
                            int n = position + j * _ColumnSize;
                            base.RemoveAt(n);
                        }
                    }
                    // After this the reference point moves by -(int)refPosition * size columns:
                    // Right with size 2 moves it forward two cells so the right edge stays put,
                    // while Left leaves it.
                    _ColumnSize -= size;
                }
            }

            // 内部参照点の位置を移動
            MoveRefPoint(-1 * (int)refPosition * size, 0);

            // 形状変更フラグ
            SetIsModified();
        }

        /// <summary>
        /// 行の挿入
        /// </summary>
        /// <param name="position">挿入開始位置</param>
        /// <param name="size">挿入サイズ</param>
        /// <param name="refPosition">参照位置、内部参照点の位置は動いた座標の位置に相当</param>
        public void InsertRow(int position, int size, RowReferencePosition refPosition) {
            // 防御的プログラミング
            if (position < 0 || _RowSize < position) {
                // position may equal RowSize, which adds the new rows above the top row.
                throw new ArgumentOutOfRangeException();
            }
            if (size < 0) {
                throw new ArgumentOutOfRangeException();
            }

            // A whole row is ColumnSize consecutive elements, so size rows are size * ColumnSize
            // new points inserted where row position starts.
            lock (RowColumnHandlingSyncRoot) {
                // 追加行の開始地点の添字
                int add_start_index = position * _ColumnSize;
                // 挿入数
                int add_count = size * _ColumnSize;

                for (int i = 0; i < add_count; i++) {
                    GeoPoint gp = CreateNewPoint();
                    // Every point is inserted at the same index, pushing earlier inserts forward;
                    // e.g. 3 columns, position 2 and size 1 put 3 points at indices 6 to 8.
                    base.Insert(add_start_index, gp);
                }

                // Then the reference point moves by (int)refPosition * size rows, so Top shifts it
                // down by size cells and keeps the top edge in place, while Bottom leaves it.
                _RowSize += size;
            }

            // 内部参照点の位置を移動
            MoveRefPoint(0, (int)refPosition * size);

            // 形状変更フラグ
            SetIsModified();
        }

        /// <summary>
        /// 行の除去
        /// </summary>
        /// <param name="position">挿入開始位置</param>
        /// <param name="size">挿入サイズ</param>
        /// <param name="refPosition">参照位置、内部参照点の位置は動いた座標の位置に相当</param>
        public void RemoveRow(int position, int size, RowReferencePosition refPosition) {
            // 防御的プログラミング
            if (position < 0 || _RowSize < position) {
                throw new ArgumentOutOfRangeException();
            }
            if (size < 0) {
                throw new ArgumentOutOfRangeException();
            }
            // The removed rows must end inside the grid: with 4 rows, position 2 and size 3 are
            // rejected.
            if (_RowSize < position + size) {
                throw new ArgumentException();
            }

            // 全グリッド座標点を除去する場合
            if (position == 0 && _RowSize == size) {
                // As with columns, removing all rows clears the grid and returns without moving
                // the reference point.
                Clear();
                return;
            }

            lock (RowColumnRemovingSyncRoot) {
                lock (RowColumnHandlingSyncRoot) {
                    // 削除行の開始地点の添字
                    int remove_start_index = position * _ColumnSize;
                    // 削除数
                    int remove_count = size * _ColumnSize;

                    // Repeated RemoveAt at one index removes the whole block of rows; e.g. 4
                    // columns, position 1 and size 2 remove 8 points starting at index 4.
                    for (int i = 0; i < remove_count; i++) {
                        base.RemoveAt(remove_start_index);
                    }
                    // The reference point then moves by -(int)refPosition * size rows, so Top
                    // moves it up and keeps the top edge fixed.
                    _RowSize -= size;
                }
            }

            // 内部参照点の位置を移動
            MoveRefPoint(0, -1 * (int)refPosition * size);

            // 形状変更フラグ
            SetIsModified();
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 内部参照点位置移動
        /// </summary>
        /// <param name="column">移動列数</param>
        /// <param name="row">移動行数</param>
        private void MoveRefPoint(int column, int row) {
            // PtoR
            Vector3 moveVector = new Vector3(_GridSize.X * column, _GridSize.Y * row, 0.0);          // NEULRD
            // The shift is built in cells scaled by the cell size along the grid axes, then
            // rotated by the same angle _GridToPointMatrix uses, so it runs along the grid's own
            // columns and rows; e.g. column -2 with a cell width of 5 is (-10, 0) before rotation.
            moveVector = Matrix3.RotateAroundAxisZ(_GridDirection * Calc.DegreeToRadian) * moveVector;    // NEUR

            // 新しい参照点（基準点）の座標
            RefPoint.UtmPoint += moveVector;
        }

        /// <summary>
        /// 移動・回転変換行列取得
        /// </summary>
        /// <param name="moveVector">移動量ベクトル</param>
        /// <param name="rotation">回転量、度</param>
        /// <returns>移動・回転変換行列</returns>
        private Matrix4 GetMoveAndRotateMatrix4(Vector3 moveVector, double rotation) {
            Matrix4 moveMatrix = new Matrix4(Matrix3.Identity, moveVector);
            Matrix4 rotateMatrix = new Matrix4(Matrix3.RotateAroundAxisZ(rotation * Calc.DegreeToRadian), Vector3.Zero);
            // Applied to a vector, this product translates first and rotates second, because
            // rotateMatrix stands on the left.
            return rotateMatrix * moveMatrix;
        }

        /// <summary>
        /// 回転・移動変換行列取得
        /// </summary>
        /// <param name="rotation">回転量、度</param>
        /// <param name="moveVector">移動量ベクトル</param>
        /// <returns>回転・移動変換行列</returns>
        private Matrix4 GetRotateAndMoveMatrix4(double rotation, Vector3 moveVector) {
            Matrix4 rotateMatrix = new Matrix4(Matrix3.RotateAroundAxisZ(rotation * Calc.DegreeToRadian), Vector3.Zero);
            Matrix4 moveMatrix = new Matrix4(Matrix3.Identity, moveVector);
            // The order here is reversed, rotate then translate, so with negated arguments this
            // matrix undoes GetMoveAndRotateMatrix4, which is how CalcMinMax gets invMatrix.
            return moveMatrix * rotateMatrix;
        }

        /// <summary>
        /// 座標・グリッド変換行列計算
        /// </summary>
        /// <param name="boundary">領域境界</param>
        /// <param name="invMatrix">逆変換行列</param>
        /// <param name="xMin">X最小値</param>
        /// <param name="xMax">X最大値</param>
        /// <param name="yMin">Y最小値</param>
        /// <param name="yMax">Y最大値</param>
        private void CalcMinMax(Polygon boundary, out Matrix4 invMatrix, out double xMin, out double xMax, out double yMin, out double yMax) {
            // 回転・移動行列
            Matrix4 mat = GetMoveAndRotateMatrix4(-1 * (Vector3)boundary.RefPoint.UtmPoint, -1 * _GridDirection);
            // 移動・回転逆行列
            invMatrix = GetRotateAndMoveMatrix4(_GridDirection, (Vector3)boundary.RefPoint.UtmPoint);

            // 最初の座標値で初期化
            UtmZone zone = boundary.RefPoint.UtmPoint.Zone;
            // The first vertex seeds all four extremes, so the boundary needs at least one point;
            // each vertex is moved into the zone of the boundary's reference point first so that
            // all coordinates share one UTM zone.
            var v0 = mat * (Vector3)boundary[0].UtmPoint.ChangeZone(zone);
            xMin = xMax = v0.X;
            yMin = yMax = v0.Y;

            // 領域境界の参照点の座標と領域境界の最小座標値
            lock (boundary) {
                // The boundary object itself serves as the lock while its vertices are read; the
                // first vertex is visited again, which changes nothing.
                for (int i = 0; i < boundary.Count; i++) {
                    GeoPoint gp = boundary[i];
                    var v = mat * (Vector3)gp.UtmPoint.ChangeZone(zone);

                    // The extremes are taken in the frame centred on the boundary's reference
                    // point with axes turned by -_GridDirection, the frame that invMatrix maps
                    // back.
                    xMin = Math.Min(xMin, v.X);
                    xMax = Math.Max(xMax, v.X);
                    yMin = Math.Min(yMin, v.Y);
                    yMax = Math.Max(yMax, v.Y);
                }
            }
        }

        /// <summary>
        /// 座標変換行列初期化
        /// </summary>
        private void PresetMatrixes() {
            // グリッド系 => PO系（回転なし）
            Matrix3 gridScaleMat = new Matrix3(
                _GridSize.X, 0.0, 0.0,                                                      // N方向単位ベクトルのE, N, アップ成分
                0.0, _GridSize.Y, 0.0,                                                      // E方向単位ベクトルのE, N, アップ成分
                0.0, 0.0, 1.0);                                                             // アップ方向単位ベクトルのE, N, アップ成分

            // グリッド系 => 座標系変換行列
            _GridToPointMatrix = Matrix3.RotateAroundAxisZ(_GridDirection * Calc.DegreeToRadian) * gridScaleMat;

            // 座標系 => PO系（回転なし）
            gridScaleMat = new Matrix3(
                1.0 / _GridSize.X, 0.0, 0.0,                                                // N方向単位ベクトルのE, N, アップ成分
                0.0, 1.0 / _GridSize.Y, 0.0,                                                // E方向単位ベクトルのE, N, アップ成分
                0.0, 0.0, 1.0);                                                             // アップ方向単位ベクトルのE, N, アップ成分

            // 座標系 => グリッド系変換行列
            _PointToGridMatrix = gridScaleMat * Matrix3.RotateAroundAxisZ(-1.0 * _GridDirection * Calc.DegreeToRadian);
        }

        /// <summary>
        /// グリッド上に点を作成
        /// </summary>
        private void CreateNewPoints() {
            // セルの中心を点とする場合はgridLocationOffset.X, Yに0.5を与えればよい
            Vector3 gridLocationOffset = new Vector3(0.5, 0.5, 0.0);

            // Appends RowSize * ColumnSize points with rows outer and columns inner, so the append
            // order matches the row-major index used throughout.
            lock (RowColumnHandlingSyncRoot) {
                for (int i = 0; i < _RowSize; i++) {
                    for (int j = 0; j < _ColumnSize; j++) {
                        // Adding 0.5 to both cell indices puts each point at its cell centre: with
                        // 10 by 20 cells and direction 0, column 2 of row 1 lands at (25, 30) from
                        // the reference point.
                        Vector3 gridVector = new Vector3(j, i, 0.0) + gridLocationOffset;

                        UtmPoint point = GetGridLocation(gridVector);
                        base.AddNew(point);                     // AddNew()を使わず、新規にGeoPointを生成してbase.Add()を呼ぶと、多重登録のリスクが生じる
                    }
                }
            }
        }

        /// <summary>
        /// グリッド上の座標値を更新する
        /// </summary>
        private void ResetPoints() {
            // While this flag is set, OnPointChanged lets the position changes below through
            // instead of throwing.
            _IsPointChanging = true;

            // グリッド位置補正、セルの中心に点を配置する
            var gridLocationOffset = new Vector3(0.5, 0.5, 0.0);

            // Only the removing lock is held, so removals cannot shrink the list during the walk.
            lock (RowColumnRemovingSyncRoot) {
                for (int i = 0; i < _RowSize; i++) {
                    for (int j = 0; j < _ColumnSize; j++) {
                        Vector3 gridVector = new Vector3(j, i, 0.0) + gridLocationOffset;

                        UtmPoint point = GetGridLocation(gridVector);
                        int ind = (j + i * _ColumnSize);
                        // Indices past Count are skipped, which covers a list shorter than RowSize
                        // * ColumnSize.
                        if (ind < Count) {
                            this[ind].UtmPoint = point;
                        }
                    }
                }
            }

            // The flag is cleared here, after every reachable point has been moved.
            _IsPointChanging = false;
        }

        /// <summary>
        /// グリッドベクトル => 座標値変換
        /// </summary>
        /// <param name="gridVector">グリッドベクトル</param>
        /// <returns>座標値</returns>
        public UtmPoint GetGridLocation(Vector3 gridVector) {
            // GtoP
            Vector3 moveVector = _GridToPointMatrix * gridVector;

            // gridVector is in cell units, with whole numbers at cell corners; the matrix scales
            // by the cell size and rotates by the direction, e.g. 10 by 20 cells, direction 0 and
            // (1.5, 0.5) give an offset of (15, 10) from the reference point.
            return RefPoint.UtmPoint + moveVector;
        }

        /// <summary>
        /// 座標値 => グリッドベクトル（内部参照点原点）
        /// </summary>
        /// <param name="gridPoint">座標値</param>
        /// <returns>グリッドベクトル</returns>
        public Vector3 GetGridIndex(UtmPoint gridPoint) {
            UtmPoint utmPointOnGrid = RefPoint.UtmPoint;
            // The input is converted into the reference point's UTM zone first, so the difference
            // is taken within one zone.
            Vector3 moveVector = gridPoint.ChangeZone(utmPointOnGrid.Zone) - utmPointOnGrid;

            // _PointToGridMatrix undoes the rotation and divides by the cell size, giving
            // fractional cell units; with 10-wide cells and direction 0, a point offset 25 along X
            // falls at 2.5, inside column 2.
            return _PointToGridMatrix * moveVector;
        }

        /// <summary>
        /// グリッドの外側の輪郭を取得
        /// </summary>
        /// <returns>グリッドの外側の輪郭</returns>
        public Polygon GetGridArea() {
            // The corners are in cell units, 0 to ColumnSize and 0 to RowSize, so the outline
            // follows the outer cell edges rather than the point centres.
            Vector3 v0 = new Vector3(0.0, 0.0, 0.0);
            Vector3 v1 = new Vector3(0.0, RowSize, 0.0);
            Vector3 v2 = new Vector3(ColumnSize, 0.0, 0.0);
            Vector3 v3 = new Vector3(ColumnSize, RowSize, 0.0);

            var p0 = GetGridLocation(v0);
            var p1 = GetGridLocation(v1);
            var p2 = GetGridLocation(v2);
            var p3 = GetGridLocation(v3);

            // The outline's reference point is its first corner.
            Polygon ret = new Polygon {
                RefPoint = { UtmPoint = p0 }
            };
            // The corners go in the order (0,0), (C,0), (C,R), (0,R), so the ring runs around the
            // rectangle without crossing itself.
            ret.AddNew(p0);
            ret.AddNew(p2);
            ret.AddNew(p3);
            ret.AddNew(p1);

            return ret;
        }

        /// <summary>
        /// グリッドの指定した部分の輪郭を取得
        /// </summary>
        /// <param name="x">x座標値</param>
        /// <param name="y">y座標値</param>
        /// <returns>グリッドの指定した部分の輪郭</returns>
        public Polygon GetGridArea(int x, int y) {
            // 防御的プログラミング
            if (x < 0 || _ColumnSize <= x) {
                // x is a column and y a row, each checked against the grid shape.
                throw new ArgumentOutOfRangeException();
            }
            if (y < 0 || _RowSize <= y) {
                throw new ArgumentOutOfRangeException();
            }

            // These are the four corners of that one cell, one cell unit apart; they are added
            // below in the same non-crossing order as the whole-grid outline.
            Vector3 v0 = new Vector3(x, y, 0.0);
            Vector3 v1 = new Vector3(x, y + 1, 0.0);
            Vector3 v2 = new Vector3(x + 1, y, 0.0);
            Vector3 v3 = new Vector3(x + 1, y + 1, 0.0);

            var p0 = GetGridLocation(v0);
            var p1 = GetGridLocation(v1);
            var p2 = GetGridLocation(v2);
            var p3 = GetGridLocation(v3);

            Polygon ret = new Polygon() {
                RefPoint = { UtmPoint = p0 }
            };
            ret.AddNew(p0);
            ret.AddNew(p2);
            ret.AddNew(p3);
            ret.AddNew(p1);

            return ret;
        }

        /// <summary>
        /// 指定したGeoPointを追加する、グリッド用には使用不可
        /// </summary>
        /// <param name="point">指定したGeoPoint</param>
        public override void Add(GeoPoint point) {
            // 防御的プログラミング
            throw new InvalidOperationException();
        }

        /// <summary>
        /// 新規のGeoPointを追加する、グリッド用には使用不可
        /// </summary>
        /// <param name="llPoint">経緯度座標値</param>
        public override GeoPoint AddNew(LatLonPoint llPoint) {
            // 防御的プログラミング
            throw new InvalidOperationException();
        }

        /// <summary>
        /// 新規のGeoPointを追加する、グリッド用には使用不可
        /// </summary>
        /// <param name="utmPoint">UTM座標値</param>
        public override GeoPoint AddNew(UtmPoint utmPoint) {
            // 防御的プログラミング
            throw new InvalidOperationException();
        }

        /// <summary>
        /// 内容を挿入する、グリッド用には使用不可
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="point">指定したGeoPoint</param>
        public override void Insert(int index, GeoPoint point) {
            // 防御的プログラミング
            throw new InvalidOperationException();
        }

        /// <summary>
        /// 内容を取り除く、グリッド用には使用不可
        /// </summary>
        /// <param name="point">指定したGeoPoint</param>
        public override void Remove(GeoPoint point) {
            // 防御的プログラミング
            throw new InvalidOperationException();
        }

        /// <summary>
        /// 指定したインデックスの内容を取り除く、グリッド用には使用不可
        /// </summary>
        /// <param name="index">指定したインデックス</param>
        public override void RemoveAt(int index) {
            // 防御的プログラミング
            throw new InvalidOperationException();
        }

        /// <summary>
        /// 全てのGeoPointを取り除く
        /// </summary>
        public override void Clear() {
            // Both sizes are zeroed together with the list under the handling lock, so shape and
            // count stay consistent; the remove methods use this for their remove-everything case.
            lock (RowColumnHandlingSyncRoot) {
                _RowSize = 0;
                _ColumnSize = 0;

                base.Clear();
            }
        }

        /// <summary>
        /// 参照点変更時イベントハンドラ
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        protected override void OnRefPointChanged(object sender, GeoPointPositionChangedMessagingEventArgs e) {
            // Every point position is RefPoint plus a matrix offset, so a moved reference point
            // needs all points repositioned.
            base.OnRefPointChanged(sender, e);

            // 座標変換行列の初期化
            PresetMatrixes();

            // グリッド座標点リセット
            ResetPoints();
        }

        /// <summary>
        /// 座標値変更時イベントハンドラ、変更させないためスロー
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベントオブジェクト</param>
        protected override void OnPointChanged(object sender, GeoPointPositionChangedMessagingEventArgs e) {
            // Position changes to grid points are refused unless ResetPoints is running, so a
            // point cannot be moved off its cell centre by any other path.
            if (!_IsPointChanging) {
                throw new InvalidOperationException();
            }

            base.OnPointChanged(sender, e);
        }

        /// <summary>
        /// 指定した座標に最も近い部分（グリッドのため）と、その点を取得
        /// </summary>
        /// <param name="utmPoint">UTM座標</param>
        /// <param name="transformingMatrix">3次元空間変換行列</param>
        /// <param name="nearestShape">最近接形状</param>
        /// <param name="index">格納インデックス</param>
        /// <returns>最近傍点、3次元空間変換行列を適用しない場合の座標基準からの距離</returns>
        public override GeoPoint GetNearestPoint(UtmPoint utmPoint, Matrix3 transformingMatrix, out Shape nearestShape, out int index) {
            // 事前準備
            nearestShape = this;        // グリッドやから
            // An empty grid returns null with index 0, while nearestShape is still set to this
            // grid.
            if (Count == 0) {
                index = 0;
                return null;
            }

            // グリッドベクトル
            Vector3 v = GetGridIndex(utmPoint);

            // ベクトルからグリッドのインデックスへ変換
            int inX = (int)Math.Floor(v.X);     // 切り捨て
            // Floor, unlike a plain cast, sends negative values such as -0.3 to -1, so they count
            // as outside the grid before clamping.
            int inY = (int)Math.Floor(v.Y);

            // グリッドの外の場合はグリッドの中に来るように座標値を矯正する
            inX = Math.Max(inX, 0);
            // Clamping maps points outside the grid to the nearest edge cell: with 5 columns, -1
            // becomes 0 and 7 becomes 4. The point returned is that cell's centre point, at the
            // same row-major index that is set in index.
            inX = Math.Min(inX, _ColumnSize - 1);
            inY = Math.Max(inY, 0);
            inY = Math.Min(inY, _RowSize - 1);

            // インデックス取得
            index = inY * _ColumnSize + inX;

            // グリッドの内部の場合は、グリッドの座標点で最も近い座標点を探す
            return this[inX, inY];
        }

        /// <summary>
        /// 文字列化
        /// </summary>
        /// <param name="includeRefPoint">参照点文字列を含む場合はtrue、含まない場合はfalse</param>
        /// <param name="header">ヘッダー文字列</param>
        /// <returns>文字列</returns>
        public override string ToString(string header, bool includeRefPoint) {
            var sb = new StringBuilder(header + GetType().FullName + CrlfString);
            // 参照点文字列
            if (includeRefPoint) {
                AppendRefPoint(header, sb);
            }
            sb.Append(header + "\tGeneral\r\n");
            // These field names are the keys Restore reads from its General table, apart from the
            // two date columns.
            sb.Append(header + "\t\tCreatedDateTime\tModifiedDateTime\tDirection\tGridSizeX\tGridSizeY\tNumOfElementX\tNumOfElementY\r\n");
            // Floating-point values use the invariant culture, matching the invariant parsing in
            // Restore.
            sb.Append(header + "\t\t" + UTCDateTime.ToUTCString(ModifiedDateTime) + "\t" + UTCDateTime.ToUTCString(ModifiedDateTime) + "\t" + _GridDirection.ToString(CultureInfo.InvariantCulture) + "\t" + _GridSize.X.ToString(CultureInfo.InvariantCulture) + "\t" + _GridSize.Y.ToString(CultureInfo.InvariantCulture) + "\t" + _ColumnSize.ToString(CultureInfo.InvariantCulture) + "\t" + _RowSize.ToString(CultureInfo.InvariantCulture) + CrlfString);
            // 形状の基本情報文字列
            AppendPointStats(header, sb);

            // 数値属性値情報の文字列
            lock (RowColumnHandlingSyncRoot) {
                // The handling lock keeps rows and columns from being added or removed while the
                // table is written.
                var sorted = SortedNumericAttributeInfo;
                AppendNumericAttributeInfo(header, sb, sorted);

                // グリッド
                if (Count > 0 && NumericAttributeInfo != null && NumericAttributeInfo.Count > 0) {
                    // One table per numeric attribute in sorted order: a header row labelled XY
                    // with the column indices, then one line per row.
                    sb.Append(header + "\tGridValue\r\n");
                    foreach (NumericAttributeInfo info in SortedNumericAttributeInfo) {
                        sb.Append(header + "\t\t" + info.Name + CrlfString);

                        sb.Append(header + "\t\t\tXY");
                        for (int j = 0; j < _ColumnSize; j++) {
                            sb.Append("\t" + j.ToString(CultureInfo.InvariantCulture));
                        }
                        sb.Append(CrlfString);

                        // Rows are written from the highest index down, so the top of the grid
                        // comes first in the text; each line starts with its row index, which is
                        // how Restore finds y regardless of line order.
                        for (int i = _RowSize - 1; i >= 0; i--) {
                            sb.Append(header + "\t\t\t" + i.ToString(CultureInfo.InvariantCulture));
                            for (int j = 0; j < _ColumnSize; j++) {
                                GeoPoint gp = this[j, i];      // 行優先
                                sb.Append("\t" + GetNumericAttributeValue(gp, info).ToString(CultureInfo.InvariantCulture));
                            }
                            sb.Append(CrlfString);
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 指定した辞書からデータを復元する
        /// </summary>
        /// <param name="srcTable">元データの辞書</param>
        public override void Restore(Dictionary<string, object> srcTable) {
            // グリッドのみの辞書を特定
            Dictionary<string, object> destTable = null;
            // The grid's own table is taken to be the first value of srcTable that is a nested
            // dictionary; other entries are ignored.
            foreach (object obj in srcTable.Values) {
                destTable = obj as Dictionary<string, object>;
                if (destTable != null) {
                    break;
                }
            }

            // 参照点
            string key = "RefPoint";
            // Each section is a dictionary holding a list under the section's own name, whose
            // first two items are parallel arrays of keys and values.
            if (destTable != null && destTable.ContainsKey(key)) {
                Dictionary<string, object> localDic = destTable[key] as Dictionary<string, object>;
                List<object> list = null;
                if (localDic.ContainsKey(key)) {
                    list = localDic[key] as List<object>;
                }
                // With fewer than two items the reference point is left as it is.
                if (list != null && list.Count >= 2) {
                    string[] attrKeys = (string[])list[0];
                    string[] attrValues = (string[])list[1];
                    RefPoint.Restore(attrKeys, attrValues);
                }
            }

            // 全般
            key = "General";
            // Both sizes start at 0.0, so a missing or non-positive size is caught below.
            double gridSizeX = 0.0;
            double gridSizeY = 0.0;
            if (destTable != null && destTable.ContainsKey(key)) {
                Dictionary<string, object> localDic = destTable[key] as Dictionary<string, object>;
                List<object> list = null;
                if (localDic.ContainsKey(key)) {
                    list = localDic[key] as List<object>;
                }
                if (list != null && list.Count >= 2) {
                    string[] attrKeys = (string[])list[0];
                    string[] attrValues = (string[])list[1];
                    // Keys and values are paired only up to the shorter array.
                    int min = Math.Min(attrKeys.Length, attrValues.Length);
                    for (int i = 0; i < min; i++) {
                        string attrKey = attrKeys[i];
                        string attrValue = attrValues[i];
                        switch (attrKey) {
                            // Both spellings set the direction; ToString writes the Direction
                            // form.
                            case "Direction":        // 互換プロパティ
                            case "GridDirection":
                                _GridDirection = Convert.ToDouble(attrValue, CultureInfo.InvariantCulture);
                                break;
                            case "GridSizeX":
                                gridSizeX = Convert.ToDouble(attrValue, CultureInfo.InvariantCulture);
                                break;
                            case "GridSizeY":
                                gridSizeY = Convert.ToDouble(attrValue, CultureInfo.InvariantCulture);
                                break;
                            case "NumOfElementX":
                                _ColumnSize = Convert.ToInt32(attrValue);
                                break;
                            case "NumOfElementY":
                                _RowSize = Convert.ToInt32(attrValue);
                                break;
                        }
                    }
                    // Both sizes must be positive; otherwise Restore stops here, before any points
                    // are created, with the direction and counts already assigned.
                    if (gridSizeX > 0.0 && gridSizeY > 0.0) {
                        _GridSize = new Vector3(gridSizeX, gridSizeY, 0.0);
                    } else {
                        return;
                    }
                }
            } else {
                // Without a General section nothing beyond the reference point is restored.
                return;
            }
            // 数値属性値情報
            RestoreNumericAttributeInfo(destTable);

            // The matrices are rebuilt from the restored size and direction before CreateNewPoints
            // places RowSize * ColumnSize points at the cell centres.
            PresetMatrixes();
            CreateNewPoints();

            // グリッド
            key = "GridValue";
            // Grid values are optional; without them no attribute values are written to the new
            // points.
            if (destTable != null && destTable.ContainsKey(key)) {
                // Updating is suspended while values are set and resumed once every attribute
                // table has been read.
                SuspendUpdating();
                Dictionary<string, object> localDic = destTable[key] as Dictionary<string, object>;
                lock (RowColumnHandlingSyncRoot) {
                    foreach (KeyValuePair<string, object> pair in localDic) {
                        Dictionary<string, object> gridTable = pair.Value as Dictionary<string, object>;

                        // 属性値テーブル
                        if (gridTable != null) {
                            // 属性値
                            string strAttrKey = pair.Key;
                            NumericAttributeInfo attrKey;
                            // Empty attribute names and names not found in NumericAttributeInfo
                            // are skipped.
                            if (!string.IsNullOrEmpty(strAttrKey)) {
                                if (!NumericAttributeInfo.TryGetValue(strAttrKey, out attrKey)) {       // 特定の属性ならばNGで次のキーを探す
                                    // 該当なし
                                } else {
                                    List<object> objList = null;
                                    if (gridTable.ContainsKey(attrKey.Name)) {
                                        objList = gridTable[attrKey.Name] as List<object>;
                                    }
                                    // objList[0] is the header row whose entries after the first
                                    // are column indices; each later item is one row starting with
                                    // its row index, the layout ToString writes.
                                    if (objList != null && objList.Count >= 2) {
                                        string[] xAttrKeys = (string[])objList[0];
                                        for (int i = 1; i < objList.Count; i++) {
                                            string[] yAttrValues = (string[])objList[i];
                                            int y = Convert.ToInt32(yAttrValues[0]);
                                            int min = Math.Min(xAttrKeys.Length, yAttrValues.Length);
                                            for (int j = 1; j < min; j++) {
                                                int x = Convert.ToInt32(xAttrKeys[j]);
                                                var v = Convert.ToSingle(yAttrValues[j], CultureInfo.InvariantCulture);
                                                // A column index outside the grid skips just that
                                                // value, while a row index outside the grid stops
                                                // reading that row at its first in-range column.
                                                if (0 <= x && x <= _ColumnSize - 1) {
                                                    if (0 <= y && y <= _RowSize - 1) {
                                                        GeoPoint gp = this[x, y];
                                                        SetNumericAttributeValue(gp, attrKey, v);
                                                    } else {
                                                        break;      // y値エラー
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                ResumeUpdating();
            }
            // 形状変更フラグ
            SetIsModified();
        }
        #endregion
    }
}
