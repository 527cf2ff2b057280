using System;
using System.IO;

namespace Aid.GeoInfo.ArcShape
{
  /// <summary>
  /// フィールド定義を示します。
  /// </summary>
  public class dBaseFieldDescriptor
  {
    /// <summary>
    /// 領域のサイズを参照します。
    /// </summary>
    public const int Size = 32;

    private string m_Name;
    private dBaseFieldType m_Type;
    private byte m_Length;
    private byte m_DecimalCount;
    private byte m_WorkAreaID;
    private bool m_MemoExists;

    /// <summary>
    /// 初期化します。
    /// </summary>
    public dBaseFieldDescriptor()
    {
      m_Name = string.Empty;
      m_Type = dBaseFieldType.Character;
      m_WorkAreaID = 0x01;
    }

    /// <summary>
    /// バッファーの情報から項目を読み込みます。
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="bufferCursor"></param>
    /// <param name="decoder"></param>
    public dBaseFieldDescriptor(byte[] buffer, int bufferCursor, System.Text.Decoder decoder)
    {
      LoadFromBuffer(buffer, bufferCursor, decoder);
    }

    /// <summary>
    /// 名前を取得または設定します。
    /// </summary>
    /// <remarks>最大１１文字。</remarks>
    public string Name
    {
      get { return m_Name; }
      set { m_Name = value; }
    }

    /// <summary>
    /// 型情報を取得または設定します。
    /// </summary>
    public dBaseFieldType Type
    {
      get { return m_Type; }
      set { m_Type = value; }
    }

    /// <summary>
    /// 長さを取得または設定します。
    /// </summary>
    public byte Length
    {
      get { return m_Length; }
      set { m_Length = value; }
    }

    /// <summary>
    /// 小数点の桁数を取得または設定します。
    /// </summary>
    public byte DecimalCount
    {
      get { return m_DecimalCount; }
      set { m_DecimalCount = value; }
    }

    /// <summary>
    /// 予約領域WorkAreaIDを取得または設定します。
    /// </summary>
    public byte WorkAreaID
    {
      get { return m_WorkAreaID; }
      set { m_WorkAreaID = value; }
    }

    /// <summary>
    /// Fox Pro or dBase IV データベース中のMemoフィールドを示すフラグを参照または設定します。
    /// </summary>
    public bool MemoExists
    {
      get { return m_MemoExists; }
      set { m_MemoExists = value; }
    }

    /// <summary>
    /// Decodes a 32-byte descriptor starting at bufferCursor; the caller advances by Size after
    /// each call.
    /// </summary>
    private void LoadFromBuffer(byte[] buffer, int bufferCursor, System.Text.Decoder decoder)
    {
      // Byte[ 0..10] 領域（文字列）
      char[] chars = new char[11];
      decoder.GetChars(buffer, bufferCursor, chars.Length, chars, 0);
      m_Name = new string(chars);
      // The name field is padded with NUL bytes; only those are trimmed, so any spaces in the name
      // are kept.
      m_Name = m_Name.Trim((char)0x00);
      bufferCursor += 11;

      // Byte[11] 型情報
      m_Type = (dBaseFieldType)buffer[bufferCursor++];

      // Byte[12..15] （予約）
      bufferCursor += 4;

      // Byte[16] データ長さ
      m_Length = buffer[bufferCursor++];

      // Byte[17] 小数部桁数
      m_DecimalCount = buffer[bufferCursor++];

      // Byte[18..19] （予約）
      bufferCursor += 2;

      // Byte[20] 予約領域WorkAreaID
      m_WorkAreaID = buffer[bufferCursor++];

      // Byte[21..30] （予約）
      bufferCursor += 10;

      // Byte[31] FoxProまたは高等dBaseデータベースにMemoフィールドが存在することを示すフラグ
      m_MemoExists = (buffer[bufferCursor++] == 0x00) ? false : true;

      return;
    }

    internal void Write(StreamWriter writer, System.Text.Encoder encoder)
    {
      byte[] buffer = new byte[dBaseFieldDescriptor.Size];
      int bufferCursor = 0;

      // Byte[ 0..10] 領域（文字列）
      char[] wkStringBuffer = m_Name.ToCharArray();
      // The name is encoded in full, and only the first 11 bytes are copied, so a multibyte
      // character may be cut in half at the limit.
      int byteCount = encoder.GetByteCount(wkStringBuffer, 0, wkStringBuffer.Length, false);
      byte[] byteBuffer = new byte[byteCount];
      encoder.GetBytes(wkStringBuffer, 0, wkStringBuffer.Length, byteBuffer, 0, true);
      Array.Copy(byteBuffer, 0, buffer, bufferCursor, System.Math.Min(11, byteCount));
      bufferCursor += 11;

      // Byte[11] 型情報
      buffer[bufferCursor++] = (byte)m_Type;

      // Byte[12..15] （予約）
      bufferCursor += 4;

      // Byte[16] データ長さ
      buffer[bufferCursor++] = m_Length;

      // Byte[17] 小数部桁数
      buffer[bufferCursor++] = m_DecimalCount;

      // Byte[18..19] （予約）
      bufferCursor += 2;

      // Byte[20] 予約領域WorkAreaID
      buffer[bufferCursor++] = m_WorkAreaID;

      // Byte[21..30] （予約）
      bufferCursor += 10;

      // Byte[31] FoxProまたは高等dBaseデータベースにMemoフィールドが存在することを示すフラグ
      buffer[bufferCursor++] = (byte)(m_MemoExists ? 1 : 0);

      // Flushes pending text from the writer so these raw bytes land after everything written
      // before.
      writer.Flush();
      writer.BaseStream.Write(buffer, 0, buffer.Length);
      return;
    }
  }
}
