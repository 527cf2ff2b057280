/*
 * Keeps a bounded list of geo points that works like a ring buffer: once Size points are held,
 * adding another removes the earliest one. Count is served from a cached field that Add refreshes
 * after each insertion. The indexer defers to the base list, so index 0 is the oldest retained
 * point.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Aid.GeoInfo
{
    // リングバッファ点群
    [DataContractAttribute]
    public class RingBufferedPoints : Points
    {
        //=======================================================================
        // フィールド
        //=======================================================================
        // シェイプに属する点の数
        private int _Count;

        //=======================================================================
        // プロパティ
        //=======================================================================
        // シェイプに属する点の最大数
        public int Size { get; set;}

        // シェイプに属する点の数
        public override int Count => _Count;

        // シェイプに属する点
        public override GeoPoint this[int index] => base[index];

        //=======================================================================
        // コンストラクター
        //=======================================================================
        // リングバッファ点群クラス規定のコンストラクター
        public RingBufferedPoints(int size)
            :this(null, size)
        { }

        // リングバッファ点群クラス 
        public RingBufferedPoints(Dictionary<string, NumericAttributeInfo> numericAttributeInfo, int size)
            :base(numericAttributeInfo)
        {
            // Size must be positive; zero or a negative value raises ArgumentOutOfRangeException.
            // The public Size setter has no such check.
            if (size <= 0)
                throw new ArgumentOutOfRangeException();

            Size = size;
        }

        //=======================================================================
        // メソッド
        //=======================================================================
        // 地点を加える
        public override void Add(GeoPoint point)
        {
            // Once Size points are held, the oldest is dropped for each new one.
            if (base.Count >= Size)
                base.RemoveAt(0);
            // With Size 3, adding a, b, c and d leaves b, c and d. Each Add removes at most one
            // point, so lowering Size later shrinks the list by only one point per Add.
            base.Add(point);
            // _Count is updated only here, so Count reflects the base list as of the last Add.
            _Count = base.Count;
        }
    }
}
