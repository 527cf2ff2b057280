/*
 * Reads and writes a dBase table laid out as a 32-byte header, one 32-byte descriptor per field, a
 * terminator byte, and then fixed-length records that each begin with a one-byte deletion flag.
 * LoadFrom pulls the whole stream into memory, parses the header, builds dBaseFieldDescriptor
 * entries and passes each record's bytes to dBaseRecord. SaveTo writes the same layout back from
 * those objects. Text goes through Encoding, which defaults to Shift_JIS when the platform
 * provides it and to UTF-8 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace Aid.GeoInfo.ArcShape
{
  /// <summary>
  /// dBase ファイルへ読み書きします。
  /// </summary>
  public class dBase
  {
    private byte Type;      //0          (1)0x03 (3)0x83 (3)0x8BBb          Fox Pro Type
    private byte Year;      //1          最終更新日(Year)
    private byte Day;       //3          最終更新日(Day)
    private byte Month;     //2          最終更新日(Month)
    private int Record_Number;    //4-7        レコード総数
    private short Header_Bytes; //8-9        ヘッダーサイズ   日付 32byte×フィールド数 13byte
    /// <summary>
    /// LoadFrom advances by this value once per record, so it is the stride of one record,
    /// including its deletion flag. SaveTo writes it back unchanged; nothing here derives it from
    /// the field lengths.
    /// </summary>
    private short Record_Bytes; //10-11      全レコード長さの合計
                                //12-27      （予約）

    /// <summary>
    /// フィールド定義情報を参照します。
    /// </summary>
    public dBaseFieldDescriptor[] FieldDescriptor
    {
      get { return m_FieldDescriptor; }
    }
    /// <summary>
    /// Only LoadFrom assigns this, so SaveTo depends on an earlier LoadFrom.
    /// </summary>
    private dBaseFieldDescriptor[] m_FieldDescriptor;

    /// <summary>
    /// レコードを参照します。
    /// </summary>
    public System.Collections.Generic.List<dBaseRecord> Records
    {
      get { return m_Records; }
    }
    /// <summary>
    /// LoadFrom appends to this list without clearing it, so loading twice keeps the records from
    /// both loads.
    /// </summary>
    private List<dBaseRecord> m_Records = new List<dBaseRecord>();

    /// <summary>
    /// 文字列のエンコーディングを取得または設定します。
    /// </summary>
    public System.Text.Encoding Encoding { get; set; } = System.Text.Encoding.UTF8;

    /// <summary>
    /// Shift_JIS などのコードページを .NET で使えるようにします。
    /// </summary>
    static dBase()
    {
      // Registering the code-page provider lets GetEncoding find shift_jis on runtimes that ship
      // only the Unicode encodings. It runs once, before the first instance is created.
      System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// 初期化します。
    /// </summary>
    public dBase()
    {
      System.Text.Encoding sjisEncoding = null;
      try
      {
        sjisEncoding = System.Text.Encoding.GetEncoding("shift_jis");
      }
      catch (ArgumentException)
      {
      }
      if (sjisEncoding != null)
      {
        this.Encoding = sjisEncoding;
      }
    }

    /// <summary>
    /// ストリームの情報を読み込みます。
    /// </summary>
    /// <param name="stream">ストリーム</param>
    public void LoadFrom(System.IO.Stream stream)
    {
      //------------------------------------
      // 全情報を読み込む
      //------------------------------------
      byte[] buffer;
      int readByte;
      List<byte> bufferList = new List<byte>();
      // ReadByte returns -1 at the end of the stream, which ends the loop, so the whole stream is
      // consumed.
      while (0 <= (readByte = stream.ReadByte()))
      {
        bufferList.Add((byte)readByte);
      }
      buffer = bufferList.ToArray();

      //------------------------------------
      // 先頭情報を読み込む
      //------------------------------------
      int bufferCursor = 0;
      Type = ByteBufferHandler.ReadByte(buffer, ref bufferCursor);
      Year = ByteBufferHandler.ReadByte(buffer, ref bufferCursor);
      Month = ByteBufferHandler.ReadByte(buffer, ref bufferCursor);
      Day = ByteBufferHandler.ReadByte(buffer, ref bufferCursor);
      Record_Number = ByteBufferHandler.ReadInt32(buffer, ref bufferCursor);
      Header_Bytes = ByteBufferHandler.ReadInt16(buffer, ref bufferCursor);
      Record_Bytes = ByteBufferHandler.ReadInt16(buffer, ref bufferCursor);
      // Together these skips move the cursor from 12 to 32, the end of the header. The descriptors
      // are read from offset 32 whatever Header_Bytes says.
      bufferCursor += 2;
      bufferCursor += 1;  /* Byte[14] */
      bufferCursor += 1;  /* Byte[15] */
      bufferCursor += 12; /* Byte[16] */
      bufferCursor += 1;  /* Byte[28] */
      bufferCursor += 1;  /* Byte[29] */
      bufferCursor += 2;  /* Byte[30] */

      //------------------------------------
      // フィールド定義を作成する
      //------------------------------------
      int fieldDescriptorCount = (Header_Bytes - 32 - 1) / dBaseFieldDescriptor.Size;
      // The count is Header_Bytes minus 33, for the header and the terminator, divided by 32: 129
      // gives 96 / 32 = 3. Integer division truncates toward zero, so 20 gives 0 fields. Only
      // values of 1 or less, including a negative short, give a negative count and throw.
      if (fieldDescriptorCount < 0 ||
          (fieldDescriptorCount > 0 && bufferCursor + (fieldDescriptorCount * dBaseFieldDescriptor.Size) > buffer.Length))
      {
        throw new InvalidDataException("Header_Bytes");
      }
      m_FieldDescriptor = new dBaseFieldDescriptor[fieldDescriptorCount];
      // One decoder serves every descriptor and every record, so Encoding must be set before
      // LoadFrom is called.
      System.Text.Decoder decoder = Encoding.GetDecoder();
      for (int i = 0; i < fieldDescriptorCount; i++)
      {
        m_FieldDescriptor[i] = new dBaseFieldDescriptor(buffer, bufferCursor, decoder);
        bufferCursor += dBaseFieldDescriptor.Size;
      }

      //------------------------------------
      // レコード定義を作成する
      //------------------------------------
      bufferCursor += 1;
      // Skips the terminator after the descriptors and then the first record's deletion flag, so
      // the cursor lands on that record's first field.
      bufferCursor += 1;
      // This sums only the field lengths, without the flag byte. It is the number of bytes
      // dBaseRecord reads at each cursor.
      int recordDataLength = 0;
      foreach (dBaseFieldDescriptor fd in m_FieldDescriptor)
      {
        recordDataLength += fd.Length;
      }
      if (Record_Number < 0 || (Record_Number > 0 && Record_Bytes <= 0))
      {
        throw new InvalidDataException("Record_Number");
      }
      for (int i = 0; i < Record_Number; i++)
      {
        // Checks that a whole record fits before it is read. With a 200-byte buffer and 50 bytes
        // of fields, a cursor of 150 is read and a cursor of 151 throws.
        if (bufferCursor > buffer.Length - recordDataLength)
        {
          throw new InvalidDataException("Record_Number");
        }
        dBaseRecord record = new dBaseRecord(buffer, bufferCursor, m_FieldDescriptor, decoder);
        this.m_Records.Add(record);

        // Moving from one record's first field by Record_Bytes passes over the next record's
        // deletion flag and lands on that record's first field.
        bufferCursor += Record_Bytes;
      }
    }

    /// <summary>
    /// 現在のオブジェクトの情報をストリームへ書き込みます。
    /// </summary>
    /// <param name="stream">保存先ストリーム</param>
    public void SaveTo(System.IO.Stream stream)
    {
      // Disposing the writer at the end of this block also closes the caller's stream.
      using (StreamWriter writer = new StreamWriter(stream))
      {
        int bufferCursor = 0;
        byte[] headerBuffer = new byte[32];
        ByteBufferHandler.WriteByte(headerBuffer, ref bufferCursor, Type);
        ByteBufferHandler.WriteByte(headerBuffer, ref bufferCursor, Year);
        ByteBufferHandler.WriteByte(headerBuffer, ref bufferCursor, Month);
        ByteBufferHandler.WriteByte(headerBuffer, ref bufferCursor, Day);
        // The record count is taken from the list at save time, not from the last load.
        Record_Number = m_Records.Count;
        ByteBufferHandler.WriteInt32(headerBuffer, ref bufferCursor, Record_Number);
        // The header length is computed here: 32, plus 32 per field, plus 1. Three fields give
        // 129, which LoadFrom turns back into 3.
        Header_Bytes = (short)(headerBuffer.Length + (m_FieldDescriptor.Length * dBaseFieldDescriptor.Size) + 1);
        ByteBufferHandler.WriteInt16(headerBuffer, ref bufferCursor, Header_Bytes);
        ByteBufferHandler.WriteInt16(headerBuffer, ref bufferCursor, Record_Bytes);
        // The writer buffers characters, so it is flushed before every direct BaseStream write to
        // keep the bytes in file order. The descriptors and records follow the same pattern.
        writer.Flush();
        writer.BaseStream.Write(headerBuffer, 0, headerBuffer.Length);

        System.Text.Encoder encoder = Encoding.GetEncoder();
        foreach (dBaseFieldDescriptor fd in m_FieldDescriptor)
        {
          fd.Write(writer, encoder);
        }
        // The terminator here and the first record's deletion flag are the two bytes the reader
        // skips before the first record.
        writer.Write('\r');

        foreach (dBaseRecord record in this.m_Records)
        {
          // Each record starts with its deletion flag, a space for a record in use, which
          // Record_Bytes counts.
          writer.Write(' ');
          record.Write(writer, m_FieldDescriptor, encoder);
        }
      }
    }
  }
}
