/*
 * Cuts a large bitmap into a square grid of equal power-of-two GL textures and draws each one on
 * its own flat mesh, so an image bigger than one texture can be shown. Reset sizes the grid from a
 * width and height and creates the textures and TiledGeometryElement objects; it must run before
 * SetBitmap. SetBitmap has each element copy its part of the bitmap and post it to a
 * caller-supplied queue. Render draws every element, and Release deletes the textures. One lock
 * object guards the element list and the texture IDs across all of these.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Android.Graphics;

using OpenTK;
using OpenTK.Graphics.ES11;

using Color = System.Drawing.Color;


namespace Aid.AgriBusNavi.Views
{
    /// <summary>
    /// OpenGL(ES1.1) でマップタイルをテクスチャマッピングで描画する機能を提供する.
    /// </summary>
    public class TiledGeometry
    {
        /// <summary>
        /// 初期化に用いた引数より求めた横方向のテクスチャ要素数。
        /// </summary>
        public int Width { get; private set; }


        /// <summary>
        /// 初期化に用いた引数より求めた縦方向のテクスチャ要素数。
        /// </summary>
        public int Height { get; private set; }


        /// <summary>
        /// サンプリングブリッツ <see cref="SetBitmap"/> で使用するためのビットマップ、描画、テクスチャ領域のサイズを返却。
        /// </summary>
        public int BackBufferSize {
            get { return m_BackBufferSize; }
        }


        /// <summary>
        /// テクスチャ要素の大きさ。
        /// </summary>
        public int TextureTileSize {
            // Returns the tile side after the constructor has rounded the requested size up to a
            // power of two, e.g. 100 becomes 128 and 200 becomes 256.
            get { return m_TextureTileSize; }
        }


        /// <summary>
        /// デフォルトテクスチャの塗りつぶし色。
        /// </summary>
        public static Color DefaultFillColor = Color.Black;


        /// <summary>
        /// テクスチャ塗りつぶし色。
        /// </summary>
        public Color FillColor
        {
            get { return m_FillColor; }
            // A new color reaches only elements created by a later Reset, because each element
            // keeps the color it was built with.
            set { m_FillColor = value; }
        }


        /// <summary>
        /// <see cref="SetBitmap"/> でビットマップにテクスチャが更新された際に発生するイベント。
        /// </summary>
        public event EventHandler<EventArgs> Updated;


        /// <summary>
        /// Textureの要素を格納するListを持つ。
        /// </summary>
        private List<TiledGeometryElement> m_TextureTiles;


        /// <summary>
        /// 横方向縦方向のテクスチャ要素数。
        /// </summary>
        private int m_NumOfXYElements;


        /// <summary>
        /// テクスチャ１要素あたりのサイズ。
        /// </summary>
        private int m_TextureTileSize;


        /// <summary>
        /// テクスチャ配列の数。
        /// </summary>
        private int m_NumOfTextureTiles;


        /// <summary>
        /// 全テクスチャのサイズ。
        /// </summary>
        private int m_BackBufferSize;


        /// <summary>
        /// テクスチャ塗りつぶし色。
        /// </summary>
        private Color m_FillColor = DefaultFillColor;


        /// <summary>
        /// テクスチャを更新する際に、使用される。
        /// </summary>
        private volatile object m_SyncRoot = new object();


        /// <summary>
        /// テクスチャのID配列。
        /// </summary>
        private int[] TextureIdArray;


        #region 定数

        /// <summary>
        /// テクスチャ１要素あたりのサイズ。
        /// </summary>
        public const int DefaultTextureTileSize = 128;


        /// <summary>
        /// サンプリングブリッツ <see cref="SetBitmap"/> の更新スキップ間隔のデフォルト値。
        /// </summary>
        public const int DefaultUpdatingWaitTime = 4;


        #endregion


        #region コンストラクタ

        /// <summary>
        /// <see cref="TiledGeometry"/> クラスのインスタンスを初期化する。
        /// </summary>
        public TiledGeometry() : this(DefaultTextureTileSize, DefaultFillColor) {  }


        /// <summary>
        /// テクスチャ要素の塗りつぶし色を指定して、<see cref="TiledGeometry"/> クラスのインスタンスを初期化する。
        /// </summary>
        public TiledGeometry(Color backgroundColor) : this(DefaultTextureTileSize, backgroundColor) { }


        /// <summary>
        /// テクスチャ１要素あたりのサイズを指定して、<see cref="TiledGeometry"/> クラスのインスタンスを初期化する。
        /// </summary>
        /// <param name="textureTileSize">テクスチャ１要素あたりのサイズ。</param>
        public TiledGeometry(int textureTileSize, Color backgroundColor)
        {
            // 初期化
            m_TextureTileSize = (int)Math.Pow(2, Math.Ceiling(Math.Log(textureTileSize, 2.0f)));
            m_FillColor = backgroundColor;
        }

        #endregion


        #region メンバ関数

        /// <summary>
        /// テクスチャ、描画オブジェクトリストの初期化を行う。
        /// </summary>
        /// <param name="width">横方向要素数。</param>
        /// <param name="height">縦方向要素数。</param>
        public void Reset(int width, int height)
        {
            // Rebuilds the grid from scratch. Old textures are deleted, the side count comes from
            // the larger dimension so the grid is always square, and every tile gets a fresh
            // texture and element. The GL calls need the GL context current on the calling thread.
            lock (m_SyncRoot)
            {
                if (TextureIdArray != null)
                {
                    GL.DeleteTextures(TextureIdArray.Length, TextureIdArray);
                }

                // 初期化
                Width = width;
                Height = height;
                double size = Math.Max(Width, Height);
                // Example: 800 by 480 with 128-pixel tiles gives 800/128 = 6.25, rounded up to 7,
                // so 49 tiles and a back buffer side of 896. A zero width and height give no
                // tiles.
                m_NumOfXYElements = (int)Math.Ceiling(size / m_TextureTileSize);
                m_NumOfTextureTiles = m_NumOfXYElements * m_NumOfXYElements;
                m_BackBufferSize = m_NumOfXYElements * m_TextureTileSize;

                if (m_TextureTiles == null)
                {
                    m_TextureTiles = new List<TiledGeometryElement>(m_NumOfTextureTiles);
                }
                else
                {
                    // Clearing drops the old elements, whose texture IDs were deleted above.
                    m_TextureTiles.Clear();
                }

                // テクスチャ領域を確保
                int numOfTextureTiles = m_NumOfTextureTiles;
                TextureIdArray = new int[numOfTextureTiles];
                // Uploads use 4-byte row alignment; an RGBA row of any width is a multiple of 4
                // bytes, so rows need no padding.
                GL.PixelStore(All.UnpackAlignment, 4);
                GL.GenTextures(numOfTextureTiles, TextureIdArray);
                // A missing or short ID array stops Reset with GraphicsException. The old textures
                // are already deleted and the list is already empty at that point.
                if (TextureIdArray == null || TextureIdArray.Length != numOfTextureTiles)
                {
                    throw new GraphicsException();
                }

                for (int i = 0; i < numOfTextureTiles; i++)
                {
                    GL.BindTexture(All.Texture2D, TextureIdArray[i]);

                    // バイリニアフィルタ設定
                    GL.TexParameterx(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
                    // Linear filtering for magnify and minify. Only level 0 is allocated below,
                    // and neither filter needs mipmaps.
                    GL.TexParameterx(All.Texture2D, All.TextureMinFilter, (int)All.Linear);

                    // ラッピングモード設定
                    GL.TexParameterx(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
                    // Clamping keeps samples at a tile border from wrapping around to the opposite
                    // edge of the same tile.
                    GL.TexParameterx(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);

                    // 初期化された空のテクスチャ領域を確保
                    int[] defaultTextureData = new int[m_TextureTileSize * m_TextureTileSize];
                    // Allocates level 0 as TextureTileSize squared RGBA texels from a zeroed int
                    // array, one int per texel. Each tile starts fully transparent black.
                    GL.TexImage2D(
                        All.Texture2D,     // テクスチャタイプ
                        0,                 // Mipmap レベル
                        (int)All.Rgba,
                        m_TextureTileSize,
                        m_TextureTileSize,
                        0,                 // ボーダー
                        All.Rgba,          // FormatType rgbaフォーマット
                        All.UnsignedByte,  // DataType 各Pixelデータ型
                        defaultTextureData // テクスチャデータ
                        );

                    TiledGeometryElement textureTile = new TiledGeometryElement(m_TextureTileSize, TextureIdArray[i], FillColor);
                    m_TextureTiles.Add(textureTile);
                }

                for (int i = 0; i < m_NumOfTextureTiles; i++)
                {
                    // The grid position comes from the list order: column i % n and row i / n, so
                    // with n = 7, tile 10 is column 3, row 1.
                    m_TextureTiles[i].Initialize(m_NumOfXYElements, i % m_NumOfXYElements, i / m_NumOfXYElements);
                }
            }
        }


        /// <summary>
        /// ビットマップをテクスチャ要素へ反映する。
        /// </summary>
        public void SetBitmap(Bitmap bitmap, Android.Graphics.Point point, Queue<TiledGeometryTextureInfo> textureUpdateQueue, object textureUpdateQueueSyncRoot)
        {
            lock (m_SyncRoot)
            {
                if (m_TextureTiles == null)
                {
                    return;
                }

                // After Release the list is empty, so no tile is updated but Updated is still
                // raised. Before any Reset the method returns early and does not raise the event.
                int count = Math.Min(m_TextureTiles.Count, m_NumOfTextureTiles);
                for (int i = 0; i < count; i++)
                {
                    UpdateTile(bitmap, point, m_TextureTiles[i], textureUpdateQueue, textureUpdateQueueSyncRoot);
                }
            }

            // Updated イベントが付与されているのであれば
            if (Updated != null)
            {
                // Raised once per call of this overload, after the lock is released; the per-tile
                // overload below never raises it.
                Updated(this, new EventArgs());
            }
        }


        /// <summary>
        /// ビットマップをテクスチャ要素へ反映する。
        /// </summary>
        public void SetBitmap(Bitmap bitmap, Android.Graphics.Point point, int xIndex, int yIndex, Queue<TiledGeometryTextureInfo> textureUpdateQueue, object textureUpdateQueueSyncRoot)
        {
            lock (m_SyncRoot)
            {
                // Picks one tile by grid coordinates in row-major order: x 2, y 3 on a 7-wide grid
                // is element 23. Reset must have run and both indices must lie inside the grid.
                UpdateTile(bitmap, point, m_TextureTiles[xIndex + yIndex * m_NumOfXYElements], textureUpdateQueue, textureUpdateQueueSyncRoot);
            }
        }


        private void UpdateTile(Bitmap bitmap, Android.Graphics.Point point, TiledGeometryElement tile, Queue<TiledGeometryTextureInfo> textureUpdateQueue, object textureUpdateQueueSyncRoot)
        {
            // The element adds its own grid offset, so every tile receives the same bitmap and
            // reference point.
            tile.TransferBitmapData(bitmap, point, textureUpdateQueue, textureUpdateQueueSyncRoot);
        }


        /// <summary>
        /// 描画実行。
        /// </summary>
        public void Render()
        {
            // Drawing holds the same lock as Reset and Release, so the list and texture IDs cannot
            // change in the middle of a frame.
            lock (m_SyncRoot)
            {
                if (m_TextureTiles != null)
                {
                    for (int i = 0; i < m_TextureTiles.Count; i++)
                    {
                        m_TextureTiles[i]?.Render();
                    }
                }
            }
        }


        /// <summary>
        /// テクスチャ要素の開放を行う。
        /// </summary>
        public void Release()
        {
            lock (m_SyncRoot)
            {
                if (TextureIdArray != null)
                {
                    // Nulling the IDs keeps the next Reset from deleting them a second time.
                    GL.DeleteTextures(TextureIdArray.Length, TextureIdArray);
                    TextureIdArray = null;
                }

                // The list is cleared but kept, so Render and the all-tiles SetBitmap see no
                // elements until Reset runs again.
                m_TextureTiles?.Clear();
            }
        }

        #endregion
    }
}
