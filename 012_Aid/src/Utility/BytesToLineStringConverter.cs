using System;
using System.Text;

namespace Aid.Utility
{
    /// <summary>
    /// バイナリ受信データの並びから指定単位の文字列を取り出すクラス
    /// </summary>
    public class BytesToLineStringConverter
    {
        /// <summary>
        /// 受信データの単位（行）における最大文字列
        /// この長さを超過した場合、超過分の文字列は切り捨てられる。
        /// </summary>
        public const int DefaultLineStringLength = 1024;

        /// <summary>
        /// 取り出し可能な文字列の受信データ単位（行）数のデフォルト値
        /// </summary>
        public const int DefaultNumOfBufferLine = 20;

        /// <summary>
        /// CR（： Carriage Return）文字
        /// </summary>
        public const byte CR = 0x0D;

        /// <summary>
        /// LF（： Line Feed）文字
        /// </summary>
        public const byte LF = 0x0A;

        /// <summary>
        /// Property : 行を構成する文字列の長さ
        /// </summary>
        int LineStringLength { get; set; }

        /// <summary>
        /// Property : 取り出し可能な受信データ単位（行）数
        /// </summary>
        int NumOfBufferLine { get; set; }

        /// <summary>
        /// 最後の文字が[CR][LF]のどちらか
        /// </summary>
        bool LastCharIsDelimiter { get; set; }

        /// <summary>
        /// 文字列読出カーソル
        /// </summary>
        int LineReadCursor { get; set; }

        /// <summary>
        /// 文字列書込カーソル
        /// </summary>
        int LineWriteCursor { get; set; }

        /// <summary>
        /// 行内バイト書込カーソル
        /// </summary>
        int LineByteWriteCursor { get; set; }

        /// <summary>
        /// バイト列のバッファ本体
        /// </summary>
        byte[][] LineBuffer { get; set; }

        /// <summary>
        /// 文字列の長さを記録するバッファ
        /// </summary>
        int[] LineLengthBuffer { get; set; }

        /// <summary>
        /// バッファオーバーフローイベント
        /// </summary>
        public event EventHandler<EventArgs> LineBufferOverflow;

        /// <summary>
        /// ラインオーバーフローイベント
        /// </summary>
        public event EventHandler<EventArgs> LineOverflow;

        /// <summary>
        /// Constructor
        /// </summary>
        public BytesToLineStringConverter()
            : this(DefaultLineStringLength, DefaultNumOfBufferLine)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BytesToLineStringConverter(int lineStringLength, int numOfBufferLine)
        {
            if (lineStringLength <= 0)
            {
                throw new ArgumentOutOfRangeException("lineStringLength");
            }
            if (numOfBufferLine <= 0)
            {
                throw new ArgumentOutOfRangeException("numOfBufferLine");
            }
            LineStringLength = lineStringLength;
            NumOfBufferLine = numOfBufferLine;
            // This is a ring of NumOfBufferLine fixed-size line slots; one slot always stays
            // unread so that a full ring can be told apart from an empty one.
            LineBuffer = new byte[NumOfBufferLine][];
            for (int i = 0; i < NumOfBufferLine; i++)
            {
                LineBuffer[i] = new byte[LineStringLength];
            }
            LineLengthBuffer = new int[NumOfBufferLine];
        }

        /// <summary>
        /// Method : 次行の文字列の取り出し
        /// 文字列が存在しない場合、<see cref="System.String.Empty"/>
        /// として返される。
        /// </summary>
        /// <returns></returns>
        public string GetNextLine()
        {
            byte[] lineBuffer;
            int lineLength;
            if (TryGetNextLineBuffer(out lineBuffer, out lineLength))
            {
                return Encoding.UTF8.GetString(lineBuffer, 0, lineLength);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Method : 次行の文字列の取り出しの試行
        /// 文字列が存在しない場合、第１、第２引数が<see langword="null"/>になり、
        /// 戻り値は<see langword="False"/>となる。
        /// </summary>
        /// <param name="lineBuffer">行バイトバッファ（文字列が存在しない場合<see langword="null"/>）</param>
        /// <param name="lineLength">行バイト数（文字列が存在しない場合0）</param>
        /// <returns>行バイトバッファが利用可能な場合<see langword="True"/>、利用可能ではない場合</returns>
        public bool TryGetNextLineBuffer(out byte[] lineBuffer, out int lineLength)
        {
            var flag = false;
            lineBuffer = null;
            lineLength = 0;
            if (LineReadCursor != LineWriteCursor)
            {
                // The returned array is the internal slot, which later appended bytes overwrite
                // once the ring wraps, so callers must copy or decode it before appending more
                // data.
                lineBuffer = LineBuffer[LineReadCursor];
                lineLength = LineLengthBuffer[LineReadCursor];
                IncleaseLineReadCursor();
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Method : バイナリ受信データの追加
        /// </summary>
        /// <param name="bytes">追加データ</param>
        public void AppendByteArray(byte[] bytes)
        {
            AppendByteArray(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Method : バイナリ受信データの追加
        /// </summary>
        /// <param name="bytes">追加データ</param>
        /// <param name="startIndex">開始インデックス</param>
        public void AppendByteArray(byte[] bytes, int startIndex, int length)
        {
            // The range must lie within bytes; a null array throws NullReferenceException when its
            // Length is read.
            if (bytes.Length < startIndex + length)
            {
                throw new ArgumentOutOfRangeException();
            }
            for (int i = 0; i < length; i++)
            {
                var data = bytes[startIndex + i];
                // ラ行の終端を確認する
                if (data == CR || data == LF)
                {
                    // 終端時は行末カーソルを加算する
                    if (!LastCharIsDelimiter)
                    {
                        LastCharIsDelimiter = true;
                        IncleaseLineWriteCursor();
                        LineByteWriteCursor = 0;
                    }
                    else
                    {
                        LastCharIsDelimiter = false;
                    }
                }
                else
                {
                    LastCharIsDelimiter = false;
                    // 行末でない時は文字を記録する
                    if (LineByteWriteCursor < LineStringLength)
                    {
                        LineBuffer[LineWriteCursor][LineByteWriteCursor] = data;
                        IncreaseLineByteWriteCursor();
                    }
                }
            }
        }

        /// <summary>
        /// 行末バイトカーソルを増分する
        /// </summary>
        void IncreaseLineByteWriteCursor()
        {
            // When a line reaches LineStringLength bytes the cursor stops there and later bytes
            // of the same line are discarded.
            LineByteWriteCursor = LineByteWriteCursor + 1;
            LineLengthBuffer[LineWriteCursor] = LineByteWriteCursor;
            if (LineByteWriteCursor == LineStringLength && LineBufferOverflow != null)
            {
                LineBufferOverflow(this, new EventArgs());
            }
        }

        /// <summary>
        /// 文字列読出カーソルを増分する
        /// </summary>
        void IncleaseLineReadCursor()
        {
            LineReadCursor = (LineReadCursor + 1) % NumOfBufferLine;
        }

        /// <summary>
        /// Method : バッファのクリア
        /// 受信済みの未コンバートデータの破棄を行う。
        /// </summary>
        public void Clear()
        {
            // Stored bytes are not zeroed; the first line starts empty, as a new line does.
            // LastCharIsDelimiter is not reset, so a delimiter right after Clear may be treated as
            // the second half of a pair.
            LineReadCursor = 0;
            LineWriteCursor = 0;
            LineByteWriteCursor = 0;
            LineLengthBuffer[0] = 0;
        }

        /// <summary>
        /// 文字列書込カーソルを増分する
        /// </summary>
        void IncleaseLineWriteCursor()
        {
            LineWriteCursor = (LineWriteCursor + 1) % NumOfBufferLine;
            // The new line starts empty, not at the length its slot had a round earlier.
            LineLengthBuffer[LineWriteCursor] = 0;
            // When the writer catches up with the reader, the oldest unread line is dropped so the
            // newest ones are kept.
            if (LineWriteCursor == LineReadCursor)
            {
                IncleaseLineReadCursor();
                if (LineOverflow != null)
                {
                    LineOverflow(this, new EventArgs());
                }
            }
        }
    }
}
