/*
 * Builds and draws a flat rectangle in an OpenGL ES 1.1 view that marks an implement's working
 * width. Vertex positions and RGBA colours live in two float arrays. InitializeImplementVertexes
 * allocates them once, and UpdateImplementVertexes rewrites them in place whenever LeftWorkWidth,
 * RightWorkWidth or IsWorking changes value. Render passes both arrays to GL as client-side arrays
 * and draws them as a four-vertex triangle fan. It applies no transform of its own, so the
 * caller's current matrix decides where the rectangle lands. IsWorking chooses between an opaque
 * colour pair and a pair with alpha 80.
 */
using Aid.GeoInfo;
using OpenTK.Graphics.ES11;

namespace Aid.AgriBusNavi.Views
{
    /// <summary>
    /// GLViewにて用いられるImplementの描画制御に関する情報を表現するクラスです。
    /// </summary>
    public class ImplementGeometry
    {
        /// <summary>
        /// 座標頂点配列のインデックスオフセットを表す定数です。
        /// </summary>
        public const int SizeOfVertex = 3; // ImplementVertexについては、3要素（X、Y、Z）のみ使用

        /// <summary>
        /// 座標色配列のインデックスオフセットを表す定数です。
        /// </summary>
        public const int SizeOfVertexColor = 4;

        /// <summary>
        /// Implement描画に関する座標色配列の要素数を表す定数です。
        /// </summary>
        public const int NumOfImplementVertexes = 4;

        /// <summary>
        /// デフォルトの作業幅を表す定数です。
        /// </summary>
        public const float DefaultWorkWidth = 10f;

        /// <summary>
        /// デフォルトのImplement位置の床面からのオフセットを表す定数です。
        /// </summary>
        public const float DefaultImplementBottom = 0.1f;

        /// <summary>
        /// 作業中フラグプロパティの背景フィールド
        /// </summary>
        private bool _IsWorking;

        /// <summary>
        /// GLViewにおけるImplement描画の座標（ワールド座標系）を保持するバッファを表すフィールドです。
        /// </summary>
        private float[] _ImplementVertexBuffer;

        /// <summary>
        /// GLViewにおけるImplement描画の座標色（RGBA）を保持するバッファを表すフィールドです。
        /// </summary>
        private float[] _ImplementVertexColorBuffer;

        /// <summary>
        /// 機体本体座標系とImplement装着点のオフセットを保持するフィールドです。
        /// </summary>
        private Geometry.Vector3 _ImplmentOffset;

        /// <summary>
        /// ワールド軸回りの回転の姿勢を取得または設定します。
        /// </summary>
        public float Heading { get; set; }

        /// <summary>
        /// Implementの左側の作業幅（ワールド座標系における機体前方向から見る）を取得または設定します。
        /// </summary>
        private float _LeftWorkWidth = 5.0f;
        public float LeftWorkWidth
        {
            get
            {
                return _LeftWorkWidth;
            }

            set
            {
                // Equal values return early, so assigning the same width again does not rebuild
                // both arrays.
                if (_LeftWorkWidth == value)
                {
                    return;
                }

                _LeftWorkWidth = value;

                // Rebuilds at once. The buffers already exist by then, because the constructor
                // allocates them before any caller can reach this setter.
                UpdateImplementVertexes();
            }
        }

        /// <summary>
        ///  RightWorkWidthプロパティのバックフィールド
        /// </summary>
        private float _RightWorkWidth = 5.0f;

        /// <summary>
        /// Implementの右側の作業幅（ワールド座標系における機体前方向から見る）を取得または設定します。
        /// </summary>
        public float RightWorkWidth
        {
            get
            {
                return _RightWorkWidth;
            }

            set
            {
                if (_RightWorkWidth == value)
                {
                    return;
                }

                _RightWorkWidth = value;

                // Same rule as LeftWorkWidth: a new value recomputes the right-hand corners,
                // vertices 2 and 3.
                UpdateImplementVertexes();
            }
        }

        /// <summary>
        /// 作業中（トラック記録中）であるかどうかを示すフラグを取得または設定します。
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return _IsWorking;
            }

            set
            {
                // Only a real change recolours the vertices. The constructor assigns false while
                // _IsWorking is already false, so this check stops UpdateImplementVertexes from
                // running before the buffers exist.
                if (_IsWorking != value)
                {
                    _IsWorking = value;

                    UpdateImplementVertexes();
                }
            }
        }

        /// <summary>
        /// Implementの表示（作業中）色 1を取得または設定するプロパティのバックフィールド
        /// </summary>
        private Android.Graphics.Color _ImplementOnColor1 = Android.Graphics.Color.Argb(255, 255, 241, 116);

        /// <summary>
        /// Implementの表示（作業中）色 2を取得または設定するプロパティのバックフィールド
        /// </summary>
        private Android.Graphics.Color _ImplementOnColor2 = Android.Graphics.Color.Argb(255, 234, 210, 0);

        /// <summary>
        /// Implementの表示（非作業中）色 1を取得または設定するプロパティのバックフィールド
        /// </summary>
        private Android.Graphics.Color _ImplementOffColor1 = Android.Graphics.Color.Argb(80, 0, 0, 0);

        /// <summary>
        /// Implementの表示（非作業中）色 2を取得または設定するプロパティのバックフィールド
        /// </summary>
        private Android.Graphics.Color _ImplementOffColor2 = Android.Graphics.Color.Argb(80, 0, 0, 0);

        /// <summary>
        /// 描画表示状態を取得または設定します。
        /// </summary>
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Implement装着位置を取得または設定します。
        /// </summary>
        public UtmPoint Position { get; set; } = UtmPoint.Zero;

        /// <summary>
        /// オブジェクトを初期化します。
        /// </summary>
        public ImplementGeometry()
        {
            // Implement機能初期化
            IsWorking = false;

            // Implement描画初期化
            InitializeImplementVertexes();
        }
        /// <summary>
        /// Implement描画の座標と色情報を初期化します。
        /// </summary>
        public void InitializeImplementVertexes()
        {
            // Four vertices of three floats each give a 12-element position array, laid out
            // X0,Y0,Z0,X1,... as SetVertex writes it.
            _ImplementVertexBuffer = new float[NumOfImplementVertexes * SizeOfVertex];
            // Four RGBA colours give 16 floats. Calling this again replaces both arrays, and
            // Render reads the fields again on every call, so it always draws the current ones.
            _ImplementVertexColorBuffer = new float[NumOfImplementVertexes * SizeOfVertexColor];

            // Fills the newly allocated arrays at once, so Render has real corner data from
            // construction on.
            UpdateImplementVertexes();
        }

        /// <summary>
        /// Implement描画の座標と色情報を更新します。
        /// </summary>
        public void UpdateImplementVertexes()
        {

            // 4角形の作業機
            int idx = 0;
            // Vertex 0 is the left corner on the +0.25 edge. With the default widths of 5, the
            // rectangle spans X from -5 to +5 and Y from -0.25 to +0.25: a 10 by 0.5 strip at Z =
            // DefaultImplementBottom (0.1). The +0.25 corners take colour 1 and the -0.25 corners
            // take colour 2, so GL's per-vertex interpolation shades the strip across its depth.
            SetVertex(_ImplementVertexBuffer, idx, new OpenTK.Vector3(-1.0f * LeftWorkWidth, +0.25f, DefaultImplementBottom));
            SetVertexColor(_ImplementVertexColorBuffer, idx, ImplementColor1);

            idx = 1;
            SetVertex(_ImplementVertexBuffer, idx, new OpenTK.Vector3(-1.0f * LeftWorkWidth, -0.25f, DefaultImplementBottom));
            SetVertexColor(_ImplementVertexColorBuffer, idx, ImplementColor2);

            idx = 2;
            // The right side uses +RightWorkWidth, so unequal widths make the strip off-centre:
            // left 3 and right 7 give X from -3 to +7.
            SetVertex(_ImplementVertexBuffer, idx, new OpenTK.Vector3(+1.0f * RightWorkWidth, -0.25f, DefaultImplementBottom));
            SetVertexColor(_ImplementVertexColorBuffer, idx, ImplementColor2);

            idx = 3;
            // Vertex order 0,1,2,3 walks around the rectangle, which the triangle fan in Render
            // depends on: it draws triangles 0-1-2 and 0-2-3.
            SetVertex(_ImplementVertexBuffer, idx, new OpenTK.Vector3(+1.0f * RightWorkWidth, +0.25f, DefaultImplementBottom));
            SetVertexColor(_ImplementVertexColorBuffer, idx, ImplementColor1);
        }

        /// <summary>
        /// Implement作業中または非作業中に応じて設定された色を取得します。
        /// </summary>
        public Android.Graphics.Color ImplementColor1
        {
            get
            {
                // IsWorking picks the colour returned here. The colour array changes only when
                // UpdateImplementVertexes runs, which the IsWorking setter triggers.
                if (IsWorking == true)
                {
                    return _ImplementOnColor1;
                }
                else
                {
                    return _ImplementOffColor1;
                }
            }
        }

        /// <summary>
        /// Implement作業中または非作業中に応じて設定された色を取得します。
        /// </summary>
        public Android.Graphics.Color ImplementColor2
        {
            get
            {
                if (IsWorking == true)
                {
                    return _ImplementOnColor2;
                }
                else
                {
                    return _ImplementOffColor2;
                }
            }
        }

        /// <summary>
        /// Implement描画の座標情報を、座標配列の指定されたインデックスに設定します。
        /// </summary>
        /// <param name="vertexBuffer">座標を設定する座標配列。</param>
        /// <param name="vertexIndex">座標の設定を開始するインデックス。</param>
        /// <param name="pos">設定する座標。</param>
        private void SetVertex(float[] vertexBuffer, int vertexIndex, OpenTK.Vector3 pos)
        {
            // Each vertex occupies SizeOfVertex consecutive floats, so vertex 2 writes indexes 6,
            // 7 and 8. Valid vertex indexes are 0 to 3.
            vertexBuffer[vertexIndex * SizeOfVertex + 0] = pos.X;
            vertexBuffer[vertexIndex * SizeOfVertex + 1] = pos.Y;
            vertexBuffer[vertexIndex * SizeOfVertex + 2] = pos.Z;
        }

        /// <summary>
        /// Implement描画の座標色（RGBA）情報を、
        /// 座標色配列の指定されたインデックスに設定します。
        /// </summary>
        /// <param name="vertexColorBuffer">座標色（RGBA）を設定する座標色配列。</param>
        /// <param name="vertexIndex">座標色（RGBA）の設定を開始するインデックス。</param>
        /// <param name="color">設定する座標色（RGBA）。</param>
        private void SetVertexColor(float[] vertexColorBuffer, int vertexIndex, Android.Graphics.Color color)
        {
            // Byte channels are scaled to GL's 0..1 range: a green of 210 becomes about 0.824, and
            // the off colours' alpha of 80 becomes about 0.314. The R,G,B,A order matches the
            // four-component float colour pointer in Render.
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 0] = color.R / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 1] = color.G / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 2] = color.B / 255.0f;
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 3] = color.A / 255.0f;
        }

        /// <summary>
        /// Implement描画を行います。
        /// </summary>
        public void Render()
        {
            //================
            // GL初期化
            //================
            GL.EnableClientState(All.VertexArray);
            // Both client arrays must be enabled before DrawArrays reads them.
            GL.EnableClientState(All.ColorArray);

            //================
            // トラック機体Implement
            //================
            GL.VertexPointer(SizeOfVertex, All.Float, 0, _ImplementVertexBuffer);
            // Stride 0 tells GL the data is tightly packed, which matches the 3-float and 4-float
            // layouts the setters write.
            GL.ColorPointer(SizeOfVertexColor, All.Float, 0, _ImplementVertexColorBuffer);
            // TriangleFan with four vertices fills the rectangle as two triangles that share
            // vertex 0.
            GL.DrawArrays(All.TriangleFan, 0, NumOfImplementVertexes);

            //================
            // GL後始末
            //================
            GL.DisableClientState(All.VertexArray);
            // Disabling both arrays afterwards keeps this client-array state out of any drawing
            // done later with the same GL context.
            GL.DisableClientState(All.ColorArray);
        }
    }
}
