/*
 * Builds an upside-down square pyramid marker and draws it with OpenGL ES 1.1 client-side vertex
 * and color arrays: four triangular sides meet at a point on the base plane and open upward. The
 * constructor allocates the two float arrays through InitializeVertexes, which fills them via
 * UpdateVertexes, and Render only reads them. Zoom and Alpha take effect only when UpdateVertexes
 * runs again. The shape is built around the model origin, so its placement comes from the GL
 * matrix current at Render time.
 */
using Aid.GeoInfo;

using Android.Graphics;

using OpenTK;
using OpenTK.Graphics.ES11;
using OpenTK.Graphics;


namespace Aid.AgriBusNavi.Views
{
    public class SpecificPointPyramidGeometry
    {
        public const uint DefaultRotationPeriod = 3000;


        public bool Visible { get; set; } = true;
        public UtmPoint Position { get; set; } = UtmPoint.Zero;
        public uint RotationPeriod { get; set; } = DefaultRotationPeriod;
        public float Zoom { get; set; } = 1.0f;
        public byte Alpha { get; set; } = 255;

        public const int SizeOfVertex = 3; // 1個の頂点あたりの座標成分数
        public const int SizeOfVertexColor = 4; // 1個の頂点あたりの色成分数
        public const int NumOfSpecificPointVertexes = 12; // 頂点数 (D3DPT_TRIANGLELIST指定, 4面, 3頂点/面)

        public const float DefaultSpecificPointSize = 0.5f;
        public const float DefaultSpecificPointTop = 2.0f;
        public const float DefaultSpecificPointBottom = 0.0f;

        public const float DefaultSpecificPointZoom = 1.0f;
        public const byte DefaultSpecificPointAlpha = 255;


        /// <summary>
        /// Twelve xyz triples and the matching RGBA quadruples, three slots per side face.
        /// </summary>
        float[] _SpecificPointVertexBuffer;
        float[] _SpecificPointVertexColorBuffer;


        public SpecificPointPyramidGeometry()
        {
            InitializeVertexes();
        }


        public void InitializeVertexes()
        {
            _SpecificPointVertexBuffer = new float[SizeOfVertex * NumOfSpecificPointVertexes];
            _SpecificPointVertexColorBuffer = new float[SizeOfVertexColor * NumOfSpecificPointVertexes];

            UpdateVertexes();
        }


        public void UpdateVertexes()
        {
            int i = 0;
            Color color;

            // At Zoom 1 the open top is a square from -0.5 to 0.5 in x and y at height 2.0, with
            // the point at the origin. Zoom 2 gives ±1.0 and height 4.0, while the point stays at
            // height 0.
            float x = DefaultSpecificPointSize * Zoom;
            float z = DefaultSpecificPointTop * Zoom;
            float v = DefaultSpecificPointBottom;


            // Each side is one triangle made of two adjacent top corners plus the point (0, 0, v).
            // Slots 0-2 span the +y edge, 3-5 the -x edge, 6-8 the -y edge and 9-11 the +x edge.
            // No triangle closes the top square.
            i = 0;
            // The Color value is a copy, so setting A gives this vertex the current Alpha before
            // it is converted to floats.
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(x, x, v + z));

            i = 1;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(-1.0f * x, x, v + z));

            i = 2;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(0, 0, v));

            i = 3;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(-1.0f * x, x, v + z));

            i = 4;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(-1.0f * x, -1.0f * x, v + z));

            i = 5;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(0, 0, v));

            i = 6;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(-1.0f * x, -1.0f * x, v + z));

            i = 7;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(x, -1.0f * x, v + z));

            i = 8;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(0, 0, v));

            i = 9;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(x, -1.0f * x, v + z));

            i = 10;
            color = Color.OrangeRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(x, x, v + z));

            i = 11;
            color = Color.MediumVioletRed;
            color.A = Alpha;
            SetVertexColor(_SpecificPointVertexColorBuffer, i, color);
            SetVertex(_SpecificPointVertexBuffer, i, new Vector3(0, 0, v));
        }


        /// <summary>
        /// Stores one vertex at offset vertexIndex*3, so slot 11 fills elements 33-35 of the 36.
        /// </summary>
        private void SetVertex(float[] vertexBuffer, int vertexIndex, Vector3 pos)
        {
            vertexBuffer[vertexIndex * SizeOfVertex + 0] = pos.X;
            vertexBuffer[vertexIndex * SizeOfVertex + 1] = pos.Y;
            vertexBuffer[vertexIndex * SizeOfVertex + 2] = pos.Z;
        }


        /// <summary>
        /// Scales each 0-255 channel into the 0-1 range of a float color array; 255 becomes 1.0.
        /// </summary>
        private void SetVertexColor(float[] vertexColorBuffer, int vertexIndex, Color color)
        {
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 0] = color.R / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 1] = color.G / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 2] = color.B / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 3] = color.A / 255.0f;
        }


        /// <summary>
        /// Draws the twelve slots as four separate triangles from the managed arrays. It then turns
        /// both client arrays off again, so later draws do not read these pointers.
        /// </summary>
        public void Render()
        {
            GL.EnableClientState(All.VertexArray);
            GL.EnableClientState(All.ColorArray);

            GL.VertexPointer<float>(SizeOfVertex, All.Float, 0, _SpecificPointVertexBuffer);
            GL.ColorPointer<float>(SizeOfVertexColor, All.Float, 0, _SpecificPointVertexColorBuffer);
            GL.DrawArrays(All.Triangles, 0, NumOfSpecificPointVertexes);

            GL.DisableClientState(All.VertexArray);
            GL.DisableClientState(All.ColorArray);
        }
    }
}
