/*
 * Draws one virtual terminal object onto an Android canvas at the given offset and zoom. The
 * object's own shape is drawn by the render method chosen from its runtime type. Any objects
 * placed inside it are then drawn through RenderPlacedObjectLinks. An object pointer is looked up
 * in the object pool, and its target is drawn in the pointer's place by a recursive call.
 */
using Aid.IsoNetwork.VT.Objects;
using Android.Graphics;

namespace Aid.IsoNetwork.VT.View
{
    public partial class VTObjectViewRenderer
    {
        /// <summary>
        /// 仮想端末用オブジェクトを種類に応じて描画し、配置された子オブジェクトを続けて描画します。
        /// </summary>
        /// <param name="obj">描画するオブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        public void RenderObject( VTObject obj, Point offset, float zoom, Canvas canvas )
        {
            // A hidden container draws nothing, children included.
            if ( obj is Container container && container.Hidden )
                return;

            // Creates one anti-aliased paint per call for whichever shape renderer runs, and
            // disposes it when the block ends, before the placed objects are drawn.
            using ( Paint paint = new Paint( PaintFlags.AntiAlias ) ) {
                // The first matching type pattern wins. An object that matches no case, such as a
                // visible Container, draws no shape of its own here.
                switch ( obj ) {
                    case InputNumber ino: RenderInputNumber( ino, offset, zoom, canvas, paint ); break;
                    case OutputString oso: RenderOutputString( oso, offset, zoom, canvas, paint ); break;
                    case OutputNumber ono: RenderOutputNumber( ono, offset, zoom, canvas, paint ); break;
                    case OutputLine olo: RenderLine( olo, offset, zoom, canvas, paint ); break;
                    case OutputRectangle oro: RenderRectangle( oro, offset, zoom, canvas, paint ); break;
                    case OutputEllipse oeo: RenderEllipse( oeo, offset, zoom, canvas, paint ); break;
                    case OutputPolygon opo: RenderPolygon( opo, offset, zoom, canvas, paint ); break;
                    case OutputLinearBarGraph olbgo: RenderOutputLinearBarGraph( olbgo, offset, zoom, canvas, paint ); break;
                    case PictureGraphic pgo: RenderPictureGraphic( pgo, offset, zoom, canvas ); break;
                    case ObjectPointer op:
                        // The pointed object is drawn in the pointer's place; a missing one draws nothing.
                        VTObject pointed = VTObjectPool.GetObjectFrom( op.Value );
                        if ( pointed != null )
                            RenderObject( pointed, offset, zoom, canvas );
                        break;
                }
            }

            // This runs after the switch so that children paint over their parent's shape, and it
            // also runs for objects that matched no case above.
            if ( obj is VTObjectWithPlacedObjectLinks vtopol )
                RenderPlacedObjectLinks( vtopol, offset, zoom, canvas );
        }
    }
}
