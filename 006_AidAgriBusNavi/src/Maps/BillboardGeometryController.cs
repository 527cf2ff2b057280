/*
 * Turns an Android bitmap into an OpenGL ES 1.1 texture and draws textured rectangles from it.
 * BillboardGeometryController keeps the bitmap and its texture name. Reset needs a current GL
 * context; it creates a fresh texture and uploads the bitmap's pixels after reordering each from
 * ARGB to RGBA byte order. BillboardGeometryElement holds the vertex, normal and texture
 * coordinate arrays of one quad with a texture name, and Render draws it from client-side arrays.
 */
using OpenTK.Graphics.ES11;

namespace Aid.AgriBusNavi.Maps
{
    using Android.Graphics;


    public class BillboardGeometryController
    {
        #region Public properties

        public Bitmap Bitmap
        {
            get;
            private set;
        }

        public int TextureID
        {
            get;
            private set;
        }


        #endregion

        #region Private fields

        private System.Collections.Generic.List<BillboardGeometryElement> _Geometries = new System.Collections.Generic.List<BillboardGeometryElement>();


        #endregion


        #region Constructor

        /// <summary>
        /// The texture name is stored as given; Reset replaces it with a newly generated one.
        /// </summary>
        public BillboardGeometryController(Android.Graphics.Bitmap bitmap, int textureID)
        {
            this.Bitmap = bitmap;
            this.TextureID = textureID;
        }


        #endregion


        #region Public methods

        /// <summary>
        /// Each call generates a new texture name and overwrites TextureID with it before uploading
        /// the bitmap again.
        /// </summary>
        public void Reset()
        {
            int[] textureIDs = new int[1];
            // Rows are uploaded at 4 bytes per pixel, so an alignment of 4 never pads a row.
            OpenTK.Graphics.ES11.GL.PixelStore(All.UnpackAlignment, 4);
            OpenTK.Graphics.ES11.GL.GenTextures(1, textureIDs);
            if (textureIDs == null || textureIDs.Length != 1)
            {
                throw new OpenTK.GraphicsException();
            }
            this.TextureID = textureIDs[0];
            OpenTK.Graphics.ES11.GL.BindTexture(All.Texture2D, this.TextureID);
            // Linear filtering without mipmaps matters because only level 0 is uploaded. The
            // default minification filter uses mipmaps and would leave such a texture incomplete.
            // Clamping keeps edge texels from wrapping around.
            OpenTK.Graphics.ES11.GL.TexParameterx(All.Texture2D, All.TextureMagFilter, (int)All.Linear);
            OpenTK.Graphics.ES11.GL.TexParameterx(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
            OpenTK.Graphics.ES11.GL.TexParameterx(All.Texture2D, All.TextureWrapS, (int)All.ClampToEdge);
            OpenTK.Graphics.ES11.GL.TexParameterx(All.Texture2D, All.TextureWrapT, (int)All.ClampToEdge);
            // GetPixels fills one ARGB int per pixel, row by row with a stride of the bitmap
            // width; a 64x32 bitmap yields 2048 ints.
            int[] pixels = new int[this.Bitmap.Width * this.Bitmap.Height];
            this.Bitmap.GetPixels(pixels, 0, this.Bitmap.Width, 0, 0, this.Bitmap.Width, this.Bitmap.Height);
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = this.ArgbToRgba(pixels[i]);
            }
            // TexImage2D with Rgba and UnsignedByte reads each int as four bytes in memory order,
            // which is why every pixel was converted first.
            OpenTK.Graphics.ES11.GL.TexImage2D(All.Texture2D, 0, (int)All.Rgba, this.Bitmap.Width, this.Bitmap.Height, 0, All.Rgba, All.UnsignedByte, pixels);
        }

        /// <summary>
        /// Reorders ARGB so the int's bytes in memory read R, G, B, A: on little-endian hosts
        /// 0x80112233 becomes 0x80332211, on big-endian hosts it becomes 0x11223380.
        /// </summary>
        private int ArgbToRgba(int argbColor)
        {
            uint color = (uint)argbColor;
            if (!System.BitConverter.IsLittleEndian)
            {
                // On big-endian hosts the int is rotated left by one byte, moving alpha from the
                // top byte to the bottom.
                return (int)(color << 8 & 0xFFFFFF00) |
                    (int)(color >> 24 & 0x000000FF);
            }
            // On little-endian hosts, alpha and green stay in place and the red and blue bytes
            // trade places.
            return (int)(color & 0xFF00FF00 | color >> 16 & 0x000000FF | color << 16 & 0x00FF0000);
        }


        #endregion


        #region  AddElement Method -->
        public BillboardGeometryElement AddElement(float x1, float y1, float x2, float y2, float xref, float yref)
        {

            return null;
        }
        #endregion  AddElement Method -->

    }

    /// <summary>
    /// One textured rectangle with four vertices. The constants give the floats per vertex in each
    /// array, so the position, normal and texture coordinate buffers hold 12, 12 and 8 floats.
    /// </summary>
    public class BillboardGeometryElement
    {
        #region Public constatnts

        public const int NumOfVertexes = 4;

        public const int SizeOfVertex = 3;

        public const int SizeOfNormalVector = 3;

        public const int SizeOfTextureCoord = 2;


        #endregion


        #region Public properties

        public int TextureID
        {
            get;
            internal set;
        }

        public System.Drawing.PointF RefPoint
        {
            get;
            set;
        }

        public int NumOfVertexPerAxis
        {
            get;
            private set;
        }


        #endregion


        #region Private fields
        private float[] _VertexBuffer;

        private float[] _NormalVectorBuffer;

        private float[] _TextureCoordBuffer;


        #endregion


        #region Constructor
        /// <summary>
        /// vertexRect and textureRect are mapped corner to corner, so the texture region is
        /// stretched over the rectangle. Vertices go top-left, bottom-left, bottom-right,
        /// top-right; as a triangle fan they form triangles 0-1-2 and 0-2-3, which cover it.
        /// </summary>
        public BillboardGeometryElement(System.Drawing.RectangleF vertexRect, System.Drawing.RectangleF textureRect, System.Drawing.PointF refPoint, int textureId)
        {
            this.TextureID = textureId;
            this.RefPoint = refPoint;
            this._VertexBuffer = new float[NumOfVertexes * SizeOfVertex];
            this._NormalVectorBuffer = new float[NumOfVertexes * SizeOfNormalVector];
            this._TextureCoordBuffer = new float[NumOfVertexes * SizeOfTextureCoord];

            // Set for Top-Left

            this.SetVertexAndTex(
                vertexRect.Left, vertexRect.Top,
                textureRect.Left, textureRect.Top,
                0
                );

            this.SetVertexAndTex(
                vertexRect.Left, vertexRect.Bottom,
                textureRect.Left, textureRect.Bottom,
                1
                );

            this.SetVertexAndTex(
                vertexRect.Right, vertexRect.Bottom,
                textureRect.Right, textureRect.Bottom,
                2
                );

            this.SetVertexAndTex(
                vertexRect.Right, vertexRect.Top,
                textureRect.Right, textureRect.Top,
                3
                );

        }
        /// <summary>
        /// The strides 3 and 2 match SizeOfVertex, SizeOfNormalVector and SizeOfTextureCoord. Each
        /// vertex lies at z = 0 with a normal along +z. Example: index 2 fills vertex floats 6 to 8
        /// and texture floats 4 and 5.
        /// </summary>
        private void SetVertexAndTex(float vx, float vy, float tx, float ty, int vertexIndex)
        {
            this._VertexBuffer[vertexIndex * 3] = vx;
            this._VertexBuffer[vertexIndex * 3 + 1] = vy;
            this._VertexBuffer[vertexIndex * 3 + 2] = 0;

            this._NormalVectorBuffer[vertexIndex * 3] = 0;
            this._NormalVectorBuffer[vertexIndex * 3 + 1] = 0;
            this._NormalVectorBuffer[vertexIndex * 3 + 2] = 1;

            this._TextureCoordBuffer[vertexIndex * 2] = tx;
            this._TextureCoordBuffer[vertexIndex * 2 + 1] = ty;
        }

        #endregion


        #region Public methods
        /// <summary>
        /// Texturing itself must already be enabled by the caller. Stride 0 means the arrays are
        /// tightly packed. The three client arrays are disabled after the draw so later draws do
        /// not read these buffers.
        /// </summary>
        public void Render()
        {
            OpenTK.Graphics.ES11.GL.BindTexture(OpenTK.Graphics.ES11.All.Texture2D, this.TextureID);
            OpenTK.Graphics.ES11.GL.EnableClientState(OpenTK.Graphics.ES11.All.VertexArray);
            OpenTK.Graphics.ES11.GL.EnableClientState(OpenTK.Graphics.ES11.All.NormalArray);
            OpenTK.Graphics.ES11.GL.EnableClientState(OpenTK.Graphics.ES11.All.TextureCoordArray);
            OpenTK.Graphics.ES11.GL.VertexPointer(SizeOfVertex, OpenTK.Graphics.ES11.All.Float, 0, this._VertexBuffer);
            OpenTK.Graphics.ES11.GL.NormalPointer(OpenTK.Graphics.ES11.All.Float, 0, this._NormalVectorBuffer);
            OpenTK.Graphics.ES11.GL.TexCoordPointer(SizeOfTextureCoord, OpenTK.Graphics.ES11.All.Float, 0, this._TextureCoordBuffer);
            OpenTK.Graphics.ES11.GL.DrawArrays(OpenTK.Graphics.ES11.All.TriangleFan, 0, NumOfVertexes);
            OpenTK.Graphics.ES11.GL.DisableClientState(OpenTK.Graphics.ES11.All.VertexArray);
            OpenTK.Graphics.ES11.GL.DisableClientState(OpenTK.Graphics.ES11.All.NormalArray);
            OpenTK.Graphics.ES11.GL.DisableClientState(OpenTK.Graphics.ES11.All.TextureCoordArray);
        }

        #endregion

    }
}
