/*
 * Builds an arrow marker from four colored triangles and draws it with OpenGL ES 1.1 client-side
 * vertex and color arrays. The constructor allocates the two float arrays through
 * InitializeVertexes, which fills them via UpdateVertexes. Render only reads the arrays, so Zoom
 * or Alpha changes show only after UpdateVertexes runs again. The vertices sit around the model
 * origin, so the arrow's place and turn come from the GL matrix current when Render is called.
 */
using Android.Graphics;
using OpenTK;
using OpenTK.Graphics.ES11;

using Aid.GeoInfo;
using Aid.Navigation;


namespace Aid.AgriBusNavi.Views
{
    public class SpecificPointArrowGeometry
    {
        public bool Visible { get; set; } = true;

        public UtmPoint Position { get; set; } = UtmPoint.Zero;
        public MobileStatus.DirectionEnum Direction { get; set; } = MobileStatus.DirectionEnum.Forward;
        public float Heading { get; set; }

        public float Zoom { get; set; } = 1.0f;
        public byte Alpha { get; set; } = 255;

        public const int SizeOfVertex = 3; // 1個の頂点あたりの座標成分数
        public const int SizeOfVertexColor = 4; // 1個の頂点あたりの色成分数
        public const int NumOfArrowVertexes = 12; // 矢印の頂点数 (D3DPT_TRIANGLELIST指定, 4面, 3頂点/面)

        public const float DefaultArrowWidth = 2.5f; // 矢印の幅
        public const float DefaultArrowRearEnd = -2.0f; // 矢印の後端
        public const float DefaultArrowTop = 0.5f; // 矢印の矢先の上端
        public const float DefaultArrowBottom = 0.15f; // 矢印の矢先の下端
        public const float DefaultCenterEndTop = -1.5f; // 矢印のくり抜き後端の上端
        public const float DefaultCenterEndBottom = -1.25f; // 矢印のくり抜き後端の下端

        public const float DefaultArrowZoom = 1.0f;
        public const byte DefaultArrowAlpha = 255;

        /// <summary>
        /// Twelve xyz triples and twelve RGBA quadruples. Slot n in one array matches slot n in the
        /// other, and each run of three slots is one triangle.
        /// </summary>
        float[] _ArrowVertexBuffer;
        float[] _ArrowVertexColorBuffer;


        public SpecificPointArrowGeometry()
        {
            InitializeVertexes();
        }


        public void InitializeVertexes()
        {
            _ArrowVertexBuffer = new float[SizeOfVertex * NumOfArrowVertexes];
            _ArrowVertexColorBuffer = new float[SizeOfVertexColor * NumOfArrowVertexes];

            UpdateVertexes();
        }


        public void UpdateVertexes()
        {
            // Scales the footprint by Zoom. At Zoom 1 the half width is 1.25, the rear corners sit
            // at y -2.0, the raised point at y -1.5, the notch at y -1.25 and the tip at the
            // origin.
            float w = DefaultArrowWidth * Zoom;
            int i = 0;
            Color color;

            // x で座標生成
            float lsnx = w / 2 * -1;
            float rsnx = w / 2;
            float ren = -2.0f * Zoom;

            float ts = DefaultCenterEndTop * Zoom; // 中央抉りの上端
            float bs = DefaultCenterEndBottom * Zoom; // 中央抉りの下端

            // Only the raised height grows with Zoom, while the base plane b stays at 0.15: Zoom 1
            // gives t 0.65 and Zoom 2 gives t 1.15.
            float t = 0.5f * Zoom + DefaultArrowBottom;
            float b = DefaultArrowBottom;


            // 上側
            i = 0;
            // All four triangles share the raised vertex (0, ts, t). Slots 0-2 and 3-5 join it to
            // the tip and one rear corner each, and slots 6-8 and 9-11 join it to one rear corner
            // and the notch point.
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, ts, t));

            i = 1;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(rsnx, ren, b));

            i = 2;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, 0, b));

            i = 3;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, ts, t));

            i = 4;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, 0, b));

            i = 5;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(lsnx, ren, b));

            i = 6;
            // Slot 6 belongs to the third triangle even though it is written in this block; the
            // slot number, not the block, decides which triangle a vertex joins.
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, ts, t));

            // 下側
            i = 8;
            // The slots here are written in the order 8, 7, 9, 11, 10; only their final positions
            // count.
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(rsnx, ren, b));

            i = 7;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, bs, b));

            i = 9;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, ts, t));

            i = 11;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(0, bs, b));

            i = 10;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_ArrowVertexColorBuffer, i, color);
            SetVertex(_ArrowVertexBuffer, i, new Vector3(lsnx, ren, b));
        }


        /// <summary>
        /// Writes one vertex at offset vertexIndex*3, so slot 5 fills elements 15-17.
        /// </summary>
        private void SetVertex(float[] vertexBuffer, int vertexIndex, Vector3 pos)
        {
            vertexBuffer[vertexIndex * SizeOfVertex + 0] = pos.X;
            vertexBuffer[vertexIndex * SizeOfVertex + 1] = pos.Y;
            vertexBuffer[vertexIndex * SizeOfVertex + 2] = pos.Z;
        }


        /// <summary>
        /// Scales each 0-255 channel into the 0-1 range of a float color array, so Alpha 128
        /// becomes about 0.502.
        /// </summary>
        private void SetVertexColor(float[] vertexColorBuffer, int vertexIndex, Color color)
        {
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 0] = color.R / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 1] = color.G / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 2] = color.B / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 3] = color.A / 255.0f;
        }


        /// <summary>
        /// Points GL at the managed arrays and draws twelve vertices as four independent triangles.
        /// It then disables both client arrays, so later draws do not read these pointers.
        /// </summary>
        public void Render()
        {
            GL.EnableClientState(All.VertexArray);
            GL.EnableClientState(All.ColorArray);

            GL.VertexPointer<float>(SizeOfVertex, All.Float, 0, _ArrowVertexBuffer);
            GL.ColorPointer<float>(SizeOfVertexColor, All.Float, 0, _ArrowVertexColorBuffer);
            GL.DrawArrays(All.Triangles, 0, NumOfArrowVertexes);

            GL.DisableClientState(All.VertexArray);
            GL.DisableClientState(All.ColorArray);
        }
    }
}
