/*
 * Holds a small vehicle symbol as four coloured triangles in client-side float arrays and draws it
 * with OpenGL ES 1.1. The constructor allocates 12 vertex slots and fills in positions and
 * colours. UpdateVehicleVertexes recomputes both from VehicleZoom and VehicleAlpha, so it has to
 * run again after either of them changes. Render only binds the arrays and draws them in the
 * current GL transform; Position, Heading and Visible are not read by this code.
 */
using OpenTK;
using OpenTK.Graphics.ES11;
using Android.Graphics;
using Aid.GeoInfo;

namespace Aid.AgriBusNavi.Views
{
    /// <summary>
    /// OpenGLで表示する車幅線を表現するクラス
    /// </summary>
    public class VehicleGeometry
    {
        #region プロパティ
        /// <summary>
        /// 表示するかどうか
        /// </summary>
        public bool Visible { get; set; } = true;
        #region OpenGLの描画位置
        /// <summary>
        /// 現在位置(UTM座標系)
        /// </summary>
        public UtmPoint Position { get; set; } = UtmPoint.Zero;
        /// <summary>
        /// 進行方位
        /// </summary>
        public float Heading { get; set; }
        #endregion

        #region Additional Properties
        /// <summary>
        /// 車両設定です
        /// </summary>
        public float VehicleZoom { get; set; } = 1;
        /// <summary>
        /// VehicleZoom and this alpha are read only by UpdateVehicleVertexes; setting them alone
        /// changes nothing that Render draws.
        /// </summary>
        public byte VehicleAlpha { get; set; } = 255;
        #endregion
        #endregion

        #region 三次元配列バッファ
        /// <summary>
        /// 1つの頂点を表すために必要な値の数(X,Y,Z)
        /// </summary>
        public const int SizeOfVertex = 3;
        /// <summary>
        /// 1つの頂点色を表すために必要な値の数(R,G,B,A)
        /// </summary>
        public const int SizeOfVertexColor = 4;
        /// <summary>
        /// 頂点の数
        /// </summary>
        public const int NumOfVehicleVertexes = 12;
        #endregion

        #region 車両形状
        /// <summary>
        /// 作業幅
        /// </summary>
        public const float DefaultWorkWidth = 10.0f;
        /// <summary>
        /// 幅
        /// </summary>
        public const float DefaultVehicleWidth = 4f;
        /// <summary>
        /// 後端(ボンネットの後ろで6m)
        /// </summary>
        public const float DefaultVehicleRearEnd = -6;
        /// <summary>
        /// 上部の高さ
        /// </summary>
        public const float DefaultVehicleTop = 1f;
        /// <summary>
        /// 下部の高さ
        /// </summary>
        public const float DefaultVehicleBottom = 0.15f;
        /// <summary>
        /// キャビンの先端(トラクタの先端位置)
        /// </summary>
        public const float DefaultCenterEndTop = -5f;
        /// <summary>
        /// キャビンの先端(キャビン床面)
        /// </summary>
        public const float DefaultCenterEndBottom = -4.5f;
        /// <summary>
        /// 倍率
        /// </summary>
        public const float DefaultVehicleZoom = 1f;
        /// <summary>
        /// 不透明度
        /// </summary>
        public const byte DefaultVehicleAlpha = 255;
        #endregion

        #region 頂点バッファ
        /// <summary>
        /// 三角形から構成される車両形状の頂点バッファ
        /// </summary>
        private float[] _VehicleVertexBuffer;
        /// <summary>
        /// 三角形から構成される車両形状の頂点色バッファ
        /// </summary>
        private float[] _VehicleVertexColorBuffer;
        #endregion
        #region コンストラクタ
        /// <summary>
        /// OpenGLの描画用の頂点配列を初期化するコンストラクタ
        /// </summary>
        public VehicleGeometry()
        {
            // Render reads both arrays, so the constructor builds and fills them at once.
            InitializeVehicleVertexes();
        }
        #endregion

        #region バッファ設定・更新
        public void InitializeVehicleVertexes()
        {
            // 12 vertices × 3 floats gives 36 position values and 12 × 4 gives 48 colour values.
            // Sizing from the constants keeps SetVertex and SetVertexColor inside the arrays for
            // indices 0–11.
            _VehicleVertexBuffer = new float[SizeOfVertex * NumOfVehicleVertexes];
            _VehicleVertexColorBuffer = new float[SizeOfVertexColor * NumOfVehicleVertexes];
            UpdateVehicleVertexes();
        }
        /// <remarks>
        /// GL.Vertex3fはデバイスが1コアの場合タイムアウトエラー発生事例あり。
        /// 1回ごとに63個ほど処理に時間がかかる事例があり、12頂点(1016:Sat s6plus)。
        /// GLDrawArraysを使うと1回で1個(13個:SH05D)のデバイスがあった。
        /// </remarks>
        public void UpdateVehicleVertexes()
        {
            //頂点座標値
            float w = DefaultVehicleWidth * VehicleZoom;
            // Worked example at zoom 1: hw = 2, nhw = −2, v0 = −6, v1 = −5, v2 = −4.5, v3 = 1.15,
            // v4 = 0.15. At zoom 2: hw = 4, v0 = −12, v1 = −10, v2 = −9, v3 = 2.15, while v4 stays
            // 0.15.
            float hw = w / 2f;
            float nhw = hw * -1;
            float v0 = DefaultVehicleRearEnd * VehicleZoom;
            float v1 = DefaultCenterEndTop * VehicleZoom;
            float v2 = DefaultCenterEndBottom * VehicleZoom;
            // Only the top height is scaled. The bottom offset is added unscaled, so for any
            // positive zoom the apex stays above the base plane.
            float v3 = DefaultVehicleTop * VehicleZoom + DefaultVehicleBottom;
            float v4 = DefaultVehicleBottom;

            int i;

            #region 頂点色配列の設定
            // Each vertex gets its own colour, and every triangle mixes OrangeRed and DarkOrange
            // corners. The alpha of each copied colour is replaced by VehicleAlpha before it is
            // converted.
            i = 0; { //GL.Color4(color);//と同義
                Color color = Color.OrangeRed;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 1; {
                Color color = Color.DarkOrange;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 2; {
                Color color = Color.OrangeRed;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 3; {
                Color color = Color.DarkOrange;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 4; {
                Color color = Color.DarkOrange;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 5; {
                Color color = Color.OrangeRed;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 6; {
                Color color = Color.DarkOrange;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            // Indices 8 and 7, and later 11 and 10, are written out of order. Only the index
            // decides which slots are filled, so the result is the same as writing them in order.
            i = 8; {
                Color color = Color.OrangeRed;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 7; {
                Color color = Color.DarkOrange;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 9; {
                Color color = Color.OrangeRed;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 11; {
                Color color = Color.OrangeRed;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }

            i = 10; {
                Color color = Color.DarkOrange;
                color.A = VehicleAlpha;//透過度
                SetVertexColor(_VehicleVertexColorBuffer, i, color);
            }
            #endregion

            #region 頂点座標配列の設定
            // GL takes the vertices three at a time: (0,1,2) and (3,4,5) join the raised apex (0,
            // v1, v3) to the origin at base height and to the right or left rear corner; (6,7,8)
            // and (9,10,11) join the apex to the point (0, v2) and to the right or left rear
            // corner.
            i = 0; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, v1, v3));
            i = 1; SetVertex(_VehicleVertexBuffer, i, new Vector3(hw, v0, v4));
            i = 2; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, 0f, v4));
            i = 3; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, v1, v3));
            i = 4; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, 0f, v4));
            i = 5; SetVertex(_VehicleVertexBuffer, i, new Vector3(nhw, v0, v4));
            i = 6; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, v1, v3));
            i = 8; SetVertex(_VehicleVertexBuffer, i, new Vector3(hw, v0, v4));
            i = 7; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, v2, v4));
            i = 9; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, v1, v3));
            i = 11; SetVertex(_VehicleVertexBuffer, i, new Vector3(0f, v2, v4));
            i = 10; SetVertex(_VehicleVertexBuffer, i, new Vector3(nhw, v0, v4));
            #endregion
        }
        /// <summary>
        /// 頂点の座標(ワールド座標)をセットする.
        /// </summary>
        void SetVertex(float[] vertexBuffer, int vertexIndex, OpenTK.Vector3 pos)
        {
            // Vertex i occupies floats 3i to 3i+2; for example, vertex 7 fills indices 21, 22 and
            // 23.
            vertexBuffer[vertexIndex * SizeOfVertex + 0] = pos.X;
            vertexBuffer[vertexIndex * SizeOfVertex + 1] = pos.Y;
            vertexBuffer[vertexIndex * SizeOfVertex + 2] = pos.Z;
        }
        void SetVertexColor(float[] vertexColorBuffer, int vertexIndex, Color color)
        {
            // Byte channels are scaled to 0–1 for GL float colours; for example, alpha 128 becomes
            // about 0.502. Vertex i occupies floats 4i to 4i+3.
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 0] = ((float)color.R / (float)255);
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 1] = ((float)color.G / (float)255);
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 2] = ((float)color.B / (float)255);
            vertexColorBuffer[vertexIndex * SizeOfVertexColor + 3] = ((float)color.A / (float)255);
        }
        #endregion

        #region 描画
        /// <summary>
        /// Needs a current OpenGL ES 1.1 context on the calling thread. No translation or rotation
        /// is applied here, so the caller's model-view matrix decides where the symbol appears. The
        /// symbol is drawn even when Visible is false.
        /// </summary>
        public void Render()
        {
            //頂点配列、色配列は有効にする
            GL.EnableClientState(All.VertexArray);
            // Both client arrays are enabled only for this draw and disabled again afterwards, so
            // later GL drawing in the same context is not fed from these arrays.
            GL.EnableClientState(All.ColorArray);
            //配列の場所と個数を指定する
            //XYZの３個の要素で一つの頂点であること、座標はfloat配列であること指示している
            GL.VertexPointer<float>(SizeOfVertex, All.Float, 0, _VehicleVertexBuffer);
            //RGBAの４個の要素で一つの色、値はfloat配列であることを指示している
            GL.ColorPointer<float>(SizeOfVertexColor, All.Float, 0, _VehicleVertexColorBuffer);

            //描画
            GL.DrawArrays(All.Triangles, 0, NumOfVehicleVertexes);

            //使い終わったらDiable状態に戻す
            GL.DisableClientState(All.VertexArray);
            GL.DisableClientState(All.ColorArray);
        }
        #endregion
    }
}
