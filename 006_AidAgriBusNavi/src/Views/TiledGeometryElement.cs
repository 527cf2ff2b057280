/*
 * Turns one square slice of a bitmap into one GL texture, drawn on a flat grid of quads (16 by 16
 * by default). Initialize must run after construction with the grid size and this tile's column
 * and row. It builds the position, normal and texture-coordinate arrays and places the tile in a
 * shared plane where row 0 is at the top. TransferBitmapData copies this tile's slice of a bitmap
 * into a pixel buffer, pads it with the fill color and enqueues it. Render draws the mesh with the
 * currently stored texture.
 */
using System.Collections.Generic;
using System.Drawing;

using Android.Graphics;

using OpenTK;
using OpenTK.Graphics.ES11;

using Color = System.Drawing.Color;


namespace Aid.AgriBusNavi.Views
{
    /// <summary>
    /// OpenGLのフレームバッファの矩形画像を矩形ポリゴンにマッピングする機能を有する。
    /// </summary>
    public class TiledGeometryElement
    {
        /// <summary>
        /// 縦横の頂点数。
        /// </summary>
        public const int DefaultNumOfVertexPerAxis = 17;


        /// <summary>
        /// 1頂点あたりの座標成分個数。
        /// </summary>
        public const int SizeOfVertex = 3;


        /// <summary>
        /// 1法線ベクトルあたりの成分個数。
        /// </summary>
        public const int SizeOfNormalVector = 3;


        /// <summary>
        /// 1頂点あたりのテクスチャ座標成分個数。
        /// </summary>
        public const int SizeOfTextureCoord = 2;


        /// <summary>
        /// 1個のメッシュあたりの頂点数。
        /// </summary>
        public const int NumOfVertexesPerMesh = 6;


        /// <summary>
        /// The three arrays share one slot index: slot n uses 3, 3 and 2 consecutive floats
        /// starting at n times each size.
        /// </summary>
        private float[] _VertexBuffer;
        private float[] _NormalVectorBuffer;
        private float[] _TextureCoordBuffer;


        /// <summary>
        /// テクスチャ塗りつぶし色。
        /// </summary>
        public static Color DefaultFillColor = Color.Black;


        /// <summary>
        /// 画像の1辺あたりのサイズ。
        /// </summary>
        public int TextureSize { get; private set; }


        /// <summary>
        /// テクスチャID。
        /// </summary>
        public int TextureID { get; internal set; }


        /// <summary>
        /// 1軸あたりの頂点数。
        /// </summary>
        public int NumOfVertexPerAxis { get; private set; }


        /// <summary>
        /// メッシュ配置数。
        /// </summary>
        public int NumOfTilesPerAxis { get; private set; }

        /// <summary>
        /// Written into every texel of this tile that lies outside the source bitmap.
        /// </summary>
        public Color FillColor { get; private set; }

        /// <summary>
        /// ビットマップピクセルバッファ。
        /// </summary>
        int[] BitmapPixelBuffer { get; set; }

        /// <summary>
        /// ビットマップピクセルバッファ部分用。
        /// </summary>
        int[] BitmapPixelPartBuffer { get; set; }


        /// <summary>
        /// テクスチャインデックス X。
        /// </summary>
        public int XIndex { get; private set; }


        /// <summary>
        /// テクスチャインデックス Y。
        /// </summary>
        public int YIndex { get; private set; }


        /// <summary>
        /// テクスチャ情報。
        /// </summary>
        public TiledGeometryTextureInfo TextureInfo
        {
            get; private set;
        }


        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="textureSize">テクスチャのサイズ。</param>
        /// <param name="textureId">テクスチャID。</param>
        public TiledGeometryElement(int textureSize, int textureId) : this(textureSize, DefaultNumOfVertexPerAxis, DefaultFillColor, textureId) { }


        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="textureSize">テクスチャのサイズ。</param>
        /// <param name="textureId">テクスチャID。</param>
        public TiledGeometryElement(int textureSize, int textureId, Color fillColor) : this(textureSize, DefaultNumOfVertexPerAxis, fillColor, textureId) { }


        /// <summary>
        /// Stores settings only. The mesh arrays and pixel buffers are created by Initialize, so
        /// Render and TransferBitmapData need it to have run first.
        /// </summary>
        public TiledGeometryElement(int textureSize, int numOfVertexPerAxis, Color fillColor, int textureId)
        {
            this.TextureSize = textureSize;
            this.NumOfVertexPerAxis = numOfVertexPerAxis;
            this.FillColor = fillColor;
            this.TextureID = textureId;

            // Entry n of the three tables holds n moved into the low, second and third byte; entry
            // 0x12 gives 0x12, 0x1200 and 0x120000.
            for(int n = 0; n < 256; n++)
            {
                _ArgbToRgbaTableR[n] = (uint)n;
                _ArgbToRgbaTableG[n] = (uint)(n << 8);
                _ArgbToRgbaTableB[n] = (uint)(n << 16);
            }
        }


        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="numOfTilesPerAxis">テクスチャ配置数。</param>
        /// <param name="xIndex">テクスチャインデックス X。</param>
        /// <param name="yIndex">テクスチャインデックス Y。</param>
        public void Initialize(int numOfTilesPerAxis, int xIndex, int yIndex)
        {
            NumOfTilesPerAxis = numOfTilesPerAxis;
            XIndex = xIndex;
            YIndex = yIndex;

            // 配列バッファを確保する
            int numOfPrimitives = NumOfVertexPerAxis * NumOfVertexPerAxis *
                                  NumOfVertexesPerMesh;
            // Sized for NumOfVertexPerAxis squared cells of six slots (17*17*6 = 1734 by default).
            // That covers the (17-1)*(17-1)*6 = 1536 slots the loops write and Render draws.
            _VertexBuffer = new float[numOfPrimitives * SizeOfVertex];
            _NormalVectorBuffer = new float[numOfPrimitives * SizeOfNormalVector];
            _TextureCoordBuffer = new float[numOfPrimitives * SizeOfTextureCoord];

            // One int per texel, matching the TextureSize-square texture that TiledGeometry.Reset
            // allocates for this ID.
            BitmapPixelBuffer = new int[TextureSize * TextureSize];
            BitmapPixelPartBuffer = new int[TextureSize * TextureSize];

            for (int yvert = 0; yvert < NumOfVertexPerAxis - 1; yvert++)
            {
                for (int xvert = 0; xvert < NumOfVertexPerAxis - 1; xvert++)
                {
                    // Each cell owns six consecutive slots in row-major order. With 17 vertices
                    // per axis, cell (2, 1) starts at (2 + 1*16)*6 = 108.
                    int vertexIndex = (xvert + yvert * (NumOfVertexPerAxis - 1)) * NumOfVertexesPerMesh;

                    // The two triangles share the diagonal from (x, y) to (x+1, y+1). The first
                    // also covers the bottom and right edges, the second the top and left edges,
                    // and both run counterclockwise with Y pointing up.
                    SetVertexAndTex(xvert, yvert, vertexIndex + 0);
                    SetVertexAndTex(xvert + 1, yvert, vertexIndex + 1);
                    SetVertexAndTex(xvert + 1, yvert + 1, vertexIndex + 2);
                    SetVertexAndTex(xvert, yvert, vertexIndex + 3);
                    SetVertexAndTex(xvert + 1, yvert + 1, vertexIndex + 4);
                    SetVertexAndTex(xvert, yvert + 1, vertexIndex + 5);
                }
            }
        }


        /// <summary>
        /// Fills all three arrays for one slot from the same grid point, so position, normal and
        /// texture coordinate stay aligned.
        /// </summary>
        private void SetVertexAndTex(int x, int y, int vertexIndex)
        {
            Vector3 vertexPosition = GetVertexPosition(x, y);
            _VertexBuffer[vertexIndex * SizeOfVertex + 0] = vertexPosition.X;
            _VertexBuffer[vertexIndex * SizeOfVertex + 1] = vertexPosition.Y;
            _VertexBuffer[vertexIndex * SizeOfVertex + 2] = vertexPosition.Z;
            Vector3 normalVector = GetNormalVector(x, y);
            _NormalVectorBuffer[vertexIndex * SizeOfNormalVector + 0] = normalVector.X;
            _NormalVectorBuffer[vertexIndex * SizeOfNormalVector + 1] = normalVector.Y;
            _NormalVectorBuffer[vertexIndex * SizeOfNormalVector + 2] = normalVector.Z;
            Vector2 textureCoord = GetTextureCoord(x, y);
            _TextureCoordBuffer[vertexIndex * SizeOfTextureCoord + 0] = textureCoord.X;
            _TextureCoordBuffer[vertexIndex * SizeOfTextureCoord + 1] = textureCoord.Y;
        }


        private Vector3 GetVertexPosition(int x, int y)
        {
            // Positions are in texels. Tile column 3, grid point 8 and 128-texel tiles give x =
            // 3.5*128 = 448. Y counts rows from the bottom: with 7 tiles per axis, row 0 starts at
            // 6*128 = 768 and the last row starts at 0.
            float posX = (XIndex + (float)x / (NumOfVertexPerAxis - 1)) * TextureSize;
            float posY = (NumOfTilesPerAxis - 1 - YIndex + (float)y / (NumOfVertexPerAxis - 1)) * TextureSize;
            float posZ = 0;

            return new Vector3(posX, posY, posZ);
        }


        // テクスチャのアクセス順序としては左上(-1.0f,0.0f)から「ラスタースキャン(右に行って改行して左に戻って）」して右下に。
        // 画像データが保持しているバッファのシーケンスをそのまま使いつつ、テクスチャする場合には、以下の方法とセットが必要。
        // ・テクスチャ座標のＹだけ反転させる。
        // ・多角形の描画方法として向き（ＣＷ）を決める。
        // （左上からラスタースキャンＸ方向に設定するには、そのままの値）
        private Vector2 GetTextureCoord(int x, int y)
        {
            // Grid point (4, 4) maps to (0.25, 0.75). Grid row 0, at the bottom of the quad, takes
            // t = 1, which is the last row of uploaded pixels.
            float posX = (float)x / (NumOfVertexPerAxis - 1);
            float posY = 1.0f - (float)y / (NumOfVertexPerAxis - 1);

            return new Vector2(posX, posY);
        }


        private Vector3 GetNormalVector(int x, int y)
        {
            // 平らなオブジェクトなので、法線は固定
            float normX = 0.0f;
            float normY = 0.0f;
            float normZ = 1.0f;

            return new Vector3(normX, normY, normZ);
        }


        /// <summary>
        /// テクスチャを用いた描画を行う。
        /// </summary>
        public void Render()
        {
            // ステートマシンの設定
            GL.BindTexture(All.Texture2D, TextureID);
            // Each element binds its own texture ID, so tiles can be drawn in any order. Render
            // draws (17-1)*(17-1)*6 = 1536 slots by default and afterwards disables the three
            // client arrays.
            GL.EnableClientState(All.VertexArray);
            GL.EnableClientState(All.NormalArray);
            GL.EnableClientState(All.TextureCoordArray);
            // ポインタの登録
            GL.VertexPointer<float>(SizeOfVertex, All.Float, 0, _VertexBuffer);
            GL.NormalPointer<float>(All.Float, 0, _NormalVectorBuffer);
            GL.TexCoordPointer<float>(SizeOfTextureCoord, All.Float, 0, _TextureCoordBuffer);

            int arrayNum = (NumOfVertexPerAxis - 1) * (NumOfVertexPerAxis - 1) * NumOfVertexesPerMesh;
            GL.DrawArrays(All.Triangles, 0, arrayNum);

            GL.DisableClientState(All.VertexArray);
            GL.DisableClientState(All.NormalArray);
            GL.DisableClientState(All.TextureCoordArray);
        }


        /// <summary>
        /// ビットマップデータのテクスチャへの転送。
        /// </summary>
        /// <param name="bitmap">転送する元のビットマップデータ。</param>
        /// <param name="bitmapRefPoint">ビットマップの参照座標。</param>
        public void TransferBitmapData(Bitmap bitmap, Android.Graphics.Point bitmapRefPoint, Queue<TiledGeometryTextureInfo> textureUpdateQueue, object textureUpdateQueueSyncRoot)
        {
            // The slice begins at bitmapRefPoint plus the tile's column and row times TextureSize.
            // Tile (6, 0) with 128-texel tiles and point (0, 0) starts at x 768.
            int refPointX = bitmapRefPoint.X + TextureSize * XIndex;
            int refPointY = bitmapRefPoint.Y + TextureSize * YIndex;

            // Near the right or bottom edge, the copy is clipped to what is left of the bitmap;
            // pixels outside that area are set to the fill color.
            int width = bitmap.Width - refPointX;
            int height = bitmap.Height - refPointY;

            // Bitmap から現在のテクスチャの範囲内のデータを拝借してくる
            bitmap.GetPixels(BitmapPixelBuffer, 0, TextureSize, refPointX, refPointY, (TextureSize < width ? TextureSize : width), (TextureSize < height ? TextureSize : height));

            // Argb 表現と RGBA 表現で並び順が異なるのか。
            int fillColor = ArgbToRgba(FillColor.ToArgb());
            for (int y = 0; y < TextureSize; y++)
            {
                // Example: bitmap width 800 and refPointX 768 give width 32, so columns 32-127 of
                // each copied row get the fill color. Rows at or past height are filled
                // completely. A negative width is clamped to 0, so the whole row is filled.
                int fillFrom = y < height ? System.Math.Max(width, 0) : 0;
                if (fillFrom < TextureSize)
                    System.Array.Fill(BitmapPixelBuffer, fillColor, y * TextureSize + fillFrom, TextureSize - fillFrom);
            }

            // The info is created once and reused, so every entry this element enqueues refers to
            // the same BitmapPixelBuffer array. A reader sees the buffer as it is at the moment it
            // reads it.
            if (TextureInfo == null)
                TextureInfo = new TiledGeometryTextureInfo(TextureID, TextureSize, TextureSize, BitmapPixelBuffer);

            // Queue<T> is not thread-safe, so the enqueue happens under the caller's lock object,
            // and any reader of the queue must use that same lock.
            lock (textureUpdateQueueSyncRoot)
            {
                textureUpdateQueue.Enqueue(TextureInfo);
            }
        }


        // Texture - ARGB <-> RGBA 指定の違い？
        uint[] _ArgbToRgbaTableR = new uint[256];
        uint[] _ArgbToRgbaTableG = new uint[256];
        uint[] _ArgbToRgbaTableB = new uint[256];
        private int ArgbToRgba(int argbColor)
        {
            // Moves the top byte, which is alpha in a System.Drawing ARGB value, to the bottom and
            // shifts the rest up. For example, 0xFF112233 becomes 0x112233FF and opaque black
            // 0xFF000000 becomes 0x000000FF.
            uint argb = (uint)argbColor;
            return (int)((argb << 8 & 0xFFFFFF00) | ((argb >> 24 & 0xFF)));
        }
    }
}
