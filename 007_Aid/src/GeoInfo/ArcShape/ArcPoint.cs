using System;
namespace Aid.GeoInfo.ArcShape
{
  /// <summary>
  /// 平面座標列をもつ Shape
  /// </summary>
  [Serializable]
  public class ArcPoint
  {
    #region XY

    /// <summary>
    /// Double のサイズ
    /// </summary>
    protected const int DoubleSize = 8;

    /// <summary>
    /// オブジェクトのサイズ
    /// </summary>
    public const int Size = 16;

    /// <summary>
    /// XY のサイズ
    /// </summary>
    public const int XYSize = 2 * DoubleSize;

    private double m_X;
    private double m_Y;

    /// <summary>
    /// 初期化します。
    /// </summary>
    public ArcPoint() : this(0, 0)
    { }

    /// <summary>
    /// 座標を指定し初期化します。
    /// </summary>
    /// <param name="x">X</param>
    /// <param name="y">Y</param>
    public ArcPoint(double x, double y)
    {
      m_X = x;
      m_Y = y;
    }

    /// <summary>
    /// ArcPoint を指定し初期化します。
    /// </summary>
    /// <param name="p">ArcPoint</param>
    public ArcPoint(ArcPoint p)
    {
      m_X = p.m_X;
      m_Y = p.m_Y;
    }

    /// <summary>
    /// バッファーから ArcPoint を初期化します。
    /// </summary>
    /// <param name="buffer">バッファー</param>
    /// <param name="bufferCursor">バッファー開始位置</param>
    public ArcPoint(byte[] buffer, int bufferCursor)
    {
      LoadXYFromBuffer(buffer, bufferCursor);
    }

    /// <summary>
    /// X座標を取得または設定します。
    /// </summary>
    public double X
    {
      get { return m_X; }
      set { m_X = value; }
    }

    /// <summary>
    /// Y座標を取得または設定します。
    /// </summary>
    public double Y
    {
      get { return m_Y; }
      set { m_Y = value; }
    }

    /// <summary>
    /// Reads X then Y as consecutive doubles; the cursor is a local copy, so the caller must
    /// advance by XYSize itself.
    /// </summary>
    internal void LoadXYFromBuffer(byte[] buffer, int bufferCursor)
    {
      m_X = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
      m_Y = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
    }

    internal void SaveXYToBuffer(byte[] buffer, int bufferCursor)
    {
      ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, m_X);
      ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, m_Y);
    }

    #endregion XY
  }

  /// <summary>
  /// 平面座標列とオプションの計測値をもつ Shape
  /// </summary>
  [Serializable]
  public class ArcPointM : ArcPoint
  {
    #region M

    /// <summary>
    /// オブジェクトのサイズ
    /// </summary>
    public new const int Size = 24;

    /// <summary>
    /// 計測値 M のサイズ
    /// </summary>
    public const int MSize = DoubleSize;

    private double m_M = 0;

    /// <summary>
    /// 初期化します。
    /// </summary>
    public ArcPointM() : this(0, 0, 0)
    { }

    /// <summary>
    /// ArcPoint を指定し初期化します。
    /// </summary>
    /// <param name="point"></param>
    public ArcPointM(ArcPoint point) : this(point.X, point.Y, 0)
    { }

    /// <summary>
    /// 座標および M を指定し初期化します。
    /// </summary>
    /// <param name="x">X</param>
    /// <param name="y">Y</param>
    /// <param name="m">計測値</param>
    public ArcPointM(double x, double y, double m) : base(x, y)
    {
      m_M = m;
    }

    /// <summary>
    /// ArcPointM を指定し初期化します。
    /// </summary>
    /// <param name="p">ArcPointM</param>
    public ArcPointM(ArcPointM p) : base(p)
    {
      m_M = p.m_M;
    }

    /// <summary>
    /// 計測値を取得または設定します。
    /// </summary>
    public double M
    {
      get { return m_M; }
      set { m_M = value; }
    }

    /// <summary>
    /// M is read separately from XY, so its offset is chosen by the caller, not derived here.
    /// </summary>
    internal void LoadMFromBuffer(byte[] buffer, int bufferCursor)
    {
      m_M = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
    }

    internal void SaveMToBuffer(byte[] buffer, int bufferCursor)
    {
      ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, m_M);
    }

    #endregion M
  }

  /// <summary>
  /// 平面座標列、高さとオプションの計測値をもつ Shape
  /// </summary>
  [Serializable]
  public class ArcPointZ : ArcPointM
  {
    #region ZM

    /// <summary>
    /// オブジェクトのサイズ
    /// </summary>
    public new const int Size = 32;

    /// <summary>
    /// 計測値 Z のサイズ
    /// </summary>
    public const int ZSize = DoubleSize;

    private double m_Z = 0;

    /// <summary>
    /// 初期化します。
    /// </summary>
    public ArcPointZ() : this(0, 0, 0, 0)
    { }


    /// <summary>
    /// ArcPoint を指定し初期化します。
    /// </summary>
    /// <param name="point"></param>
    public ArcPointZ(ArcPoint point) : this(point.X, point.Y, 0, 0)
    { }

    /// <summary>
    /// ArcPointM を指定し初期化します。
    /// </summary>
    /// <param name="point"></param>
    public ArcPointZ(ArcPointM point) : this(point.X, point.Y, 0, point.M)
    { }

    /// <summary>
    /// 座標情報を指定し初期化します。
    /// </summary>
    /// <param name="x">X</param>
    /// <param name="y">Y</param>
    /// <param name="z">高さ</param>
    /// <param name="m">計測値</param>
    public ArcPointZ(double x, double y, double z, double m) : base(x, y, m)
    {
      m_Z = z;
    }

    /// <summary>
    /// ArcPointZ を指定し初期化します。
    /// </summary>
    /// <param name="p">ArcPointZ</param>
    public ArcPointZ(ArcPointZ p) : base(p)
    {
      m_Z = p.m_Z;
    }

    /// <summary>
    /// 高さを取得または設定します。
    /// </summary>
    public double Z
    {
      get { return m_Z; }
      set { m_Z = value; }
    }

    /// <summary>
    /// Z is read at an offset the caller supplies, apart from XY and M.
    /// </summary>
    internal void LoadZFromBuffer(byte[] buffer, int bufferCursor)
    {
      m_Z = ByteBufferHandler.ReadDouble(buffer, ref bufferCursor);
    }

    internal void SaveZToBuffer(byte[] buffer, int bufferCursor)
    {
      ByteBufferHandler.WriteDouble(buffer, ref bufferCursor, m_Z);
    }

    #endregion ZM
  }
}
