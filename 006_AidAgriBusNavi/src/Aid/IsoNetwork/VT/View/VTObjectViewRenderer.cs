/*
 * Draws virtual terminal objects from a VTObjectPool onto an Android Canvas. Each render method
 * takes an object, an offset in object units, a zoom factor and the canvas, and multiplies every
 * coordinate by the zoom to get pixels. Font, line and fill settings are looked up in the pool by
 * ID, and a part whose settings are missing is skipped. The colour, style, typeface and alignment
 * helpers all change the one Paint passed in, so a draw uses whatever the latest helper call set.
 * Placed object links recurse through RenderObject with offsets added up, and picture graphics are
 * decoded once and cached on the object.
 */
using Aid.IsoNetwork.VT.Objects;
using Android.Content;
using Android.Graphics;

namespace Aid.IsoNetwork.VT.View
{
    /// <summary>
    /// 仮想通端末用オブジェクトを描画するためのクラスを扱います。
    /// </summary>
    public partial class VTObjectViewRenderer
    {
        /// <summary>
        /// 仮想端末用オブジェクトのプールを取得または設定します。
        /// </summary>
        public VTObjectPool VTObjectPool
        {
            get;
            set;
        }

        /// <summary>
        /// 仮想通端末用オブジェクトを描画するクラスのインスタンスを初期化します。
        /// </summary>
        public VTObjectViewRenderer()
        {
        }
        
        /// <summary>
        /// 仮想通端末用オブジェクトを描画するクラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="vtObjectPool">描画する仮想端末用オブジェクトを含んだ仮想端末用オブジェクトのプール</param>
        public VTObjectViewRenderer( VTObjectPool vtObjectPool )
        {
            // The parameterless constructor leaves the pool null, so the VTObjectPool property
            // must be set before rendering. Most render methods read the pool to resolve IDs.
            if ( vtObjectPool == null )
                throw new System.ArgumentNullException();

            VTObjectPool = vtObjectPool;
        }

        /// <summary>
        /// Draws every object that a container lists by ID. Each object is drawn at the container's
        /// offset plus its own placed point, and RenderObject handles the child. Nested containers
        /// therefore add their offsets level by level.
        /// </summary>
        private void RenderPlacedObjectLinks( VTObjectWithPlacedObjectLinks vtopol, Point offset, float zoom, Canvas canvas )
        {
            // The contents are copied to an array before the loop, so the loop walks a snapshot of
            // the list as it was when the loop started.
            foreach ( PlacedObjectLink pol in vtopol.ObjectList.Contents.ToArray() ) {
                VTObject obj = VTObjectPool.GetObjectFrom( pol.ObjectID );
                // An ID with no object in the pool is skipped, and the remaining links are still
                // drawn.
                if ( obj != null ) {
                    // For example, a container at (10, 20) holding a link at point (5, 3) draws
                    // its child at (15, 23). The sum is cast to short, so a total outside the
                    // 16-bit range wraps around.
                    Point localOffset = new Point( (short) ( offset.X + pol.Point.X ), (short) ( offset.Y + pol.Point.Y ) );
                    RenderObject( obj, localOffset, zoom, canvas );
                }
            }
        }

        /// <summary>
        /// 入力番号オブジェクトを描画します。
        /// </summary>
        /// <param name="ino">描画する入力番号オブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderInputNumber( InputNumber ino, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            // Without font attributes nothing is drawn, not even the background.
            FontAttributes fa = VTObjectPool.GetFontAttributesFrom( ino.FontAttributes );
            if ( fa == null )
                return;
            SetTypeface( fa, paint );
            float fontsize = GetFontSize( fa, zoom );
            paint.TextSize = fontsize;
            Paint.FontMetrics metrics = paint.GetFontMetrics();
            // Android reports Ascent as a negative value, so this result is positive and serves as
            // the baseline distance from the top of the box. For example, with Ascent -18 and
            // Leading 0 the height is 18.
            float fontheight = metrics.Leading - metrics.Ascent;
            // The box is in pixels: the object's width and height are added in object units before
            // the zoom is applied.
            RectF dest = new RectF(
                offset.X * zoom,
                offset.Y * zoom,
                ( offset.X + ino.Width ) * zoom,
                ( offset.Y + ino.Height ) * zoom );
            // The Transparent bit skips the background, whatever other option bits are set.
            if ( ( ino.Options & InputNumberOptions.Transparent ) == 0 ) {
                // The background fill sets the paint colour to the background colour. The font
                // colour is set afterwards, so the text does not take the background colour.
                GetBrushFrom( ino.BackgroundColour, paint );
                canvas.DrawRect( dest, paint );
            }
            float drawOffsetX, drawOffsetY;
            // This call also sets the paint's TextAlign. The x value is the anchor point that the
            // alignment is measured from, and the y value is the baseline.
            GetStringOffset( dest, paint, fontheight, ino.Justification, out drawOffsetX, out drawOffsetY );
            GetBrushFrom( fa, paint );
            canvas.DrawText( ino.ScaledValueString, dest.Left + drawOffsetX, dest.Top + drawOffsetY, paint );
        }

        /// <summary>
        /// 出力文字列オブジェクトを描画します。
        /// </summary>
        /// <param name="oso">描画する出力文字列オブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderOutputString( OutputString oso, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            // Uses the same steps as RenderInputNumber, with the same order of background, then
            // offset, then font colour. Here the drawn text is the string's Value.
            FontAttributes fa = VTObjectPool.GetFontAttributesFrom( oso.FontAttributes );
            if ( fa == null )
                return;
            SetTypeface( fa, paint );
            float fontsize = GetFontSize( fa, zoom );
            paint.TextSize = fontsize;
            Paint.FontMetrics metrics = paint.GetFontMetrics();
            float fontheight = metrics.Leading - metrics.Ascent;
            RectF dest = new RectF(
                offset.X * zoom,
                offset.Y * zoom,
                ( offset.X + oso.Width ) * zoom,
                ( offset.Y + oso.Height ) * zoom );
            if ( ( oso.Options & OutputStringOptions.Transparent ) == 0 ) {
                GetBrushFrom( oso.BackgroundColour, paint );
                canvas.DrawRect( dest, paint );
            }
            float drawOffsetX, drawOffsetY;
            GetStringOffset( dest, paint, fontheight, oso.Justification, out drawOffsetX, out drawOffsetY );
            GetBrushFrom( fa, paint );
            canvas.DrawText( oso.Value, dest.Left + drawOffsetX, dest.Top + drawOffsetY, paint );
        }

        /// <summary>
        /// 出力番号オブジェクトを描画します。
        /// </summary>
        /// <param name="ono">描画する出力番号オブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderOutputNumber( OutputNumber ono, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            // Uses the same steps as RenderInputNumber. The number is drawn as its
            // ScaledValueString.
            FontAttributes fa = VTObjectPool.GetFontAttributesFrom( ono.FontAttributes );
            if ( fa == null )
                return;
            SetTypeface( fa, paint );
            float fontsize = GetFontSize( fa, zoom );
            paint.TextSize = fontsize;
            Paint.FontMetrics metrics = paint.GetFontMetrics();
            float fontheight = metrics.Leading - metrics.Ascent;
            RectF dest = new RectF(
                offset.X * zoom,
                offset.Y * zoom,
                ( offset.X + ono.Width ) * zoom,
                ( offset.Y + ono.Height ) * zoom );
            if ( ( ono.Options & OutputNumberOptions.Transparent ) == 0 ) {
                GetBrushFrom( ono.BackgroundColour, paint );
                canvas.DrawRect( dest, paint );
            }
            float drawOffsetX, drawOffsetY;
            GetStringOffset( dest, paint, fontheight, ono.Justification, out drawOffsetX, out drawOffsetY );
            GetBrushFrom( fa, paint );
            canvas.DrawText( ono.ScaledValueString, dest.Left + drawOffsetX, dest.Top + drawOffsetY, paint );
        }

        /// <summary>
        /// 出力線オブジェクトを描画します。
        /// </summary>
        /// <param name="olo">描画する出力線オブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderLine( OutputLine olo, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            // Without line attributes the line is not drawn.
            LineAttributes la = VTObjectPool.GetLineAttributesFrom( olo.LineAttributes );
            if ( la == null )
                return;
            GetPenFrom( la, zoom, paint );
            // The direction picks which diagonal of the width-by-height box is drawn. A zero width
            // or height gives a vertical or horizontal line. Any other direction value draws
            // nothing.
            switch ( olo.Direction ) {
                case OutputLineDirection.FromTopLeftToBottomRight:
                    canvas.DrawLine( offset.X * zoom,
                                     offset.Y * zoom,
                                     ( offset.X + olo.Width ) * zoom,
                                     ( offset.Y + olo.Height ) * zoom,
                                     paint );
                    break;
                case OutputLineDirection.FromBottomLeftToTopRight:
                    canvas.DrawLine( offset.X * zoom,
                                     ( offset.Y + olo.Height ) * zoom,
                                     ( offset.X + olo.Width ) * zoom,
                                     offset.Y * zoom,
                                     paint );
                    break;
            }
        }

        /// <summary>
        /// 出力矩形オブジェクトを描画します。
        /// </summary>
        /// <param name="oro">描画する出力矩形オブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderRectangle( OutputRectangle oro, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            // The fill is drawn before the outline so the border lies on top of it. A missing fill
            // leaves only the outline, and missing line attributes leave only the fill.
            FillAttributes fa = VTObjectPool.GetFillAttributesFrom( oro.FillAttributes );
            if ( fa != null ) {
                GetBrushFrom( fa, paint );
                canvas.DrawRect( offset.X * zoom,
                                 offset.Y * zoom,
                                 ( offset.X + oro.Width ) * zoom,
                                 ( offset.Y + oro.Height ) * zoom,
                                 paint );
            }
            LineAttributes la = VTObjectPool.GetLineAttributesFrom( oro.LineAttributes );
            if ( la == null )
                return;
            GetPenFrom( la, zoom, paint );
            // When the value equals ClosedRectangle, the whole border is drawn as one stroked
            // rectangle. Otherwise each suppression bit hides one side. For example, with the top
            // and bottom bits set, only the left and right sides are drawn.
            if ( oro.LineSuppression == OutputRectangleLineSuppressions.ClosedRectangle ) {
                canvas.DrawRect( offset.X * zoom,
                                 offset.Y * zoom,
                                 ( offset.X + oro.Width ) * zoom,
                                 ( offset.Y + oro.Height ) * zoom,
                                 paint );
            }
            else {
                if ( ( oro.LineSuppression & OutputRectangleLineSuppressions.SupressTopLine ) == 0 ) {
                    canvas.DrawLine( offset.X * zoom,
                                     offset.Y * zoom,
                                     ( offset.X + oro.Width ) * zoom,
                                     offset.Y * zoom,
                                     paint );
                }
                if ( ( oro.LineSuppression & OutputRectangleLineSuppressions.SupressBottomLine ) == 0 ) {
                    canvas.DrawLine( offset.X * zoom,
                                     ( offset.Y + oro.Height ) * zoom,
                                     ( offset.X + oro.Width ) * zoom,
                                     ( offset.Y + oro.Height ) * zoom,
                                     paint );
                }
                if ( ( oro.LineSuppression & OutputRectangleLineSuppressions.SupressLeftSideLine ) == 0 ) {
                    canvas.DrawLine( offset.X * zoom,
                                     offset.Y * zoom,
                                     offset.X * zoom,
                                     ( offset.Y + oro.Height ) * zoom,
                                     paint );
                }
                if ( ( oro.LineSuppression & OutputRectangleLineSuppressions.SupressRightSideLine ) == 0 ) {
                    canvas.DrawLine( ( offset.X + oro.Width ) * zoom,
                                     offset.Y * zoom,
                                     ( offset.X + oro.Width ) * zoom,
                                     ( offset.Y + oro.Height ) * zoom,
                                     paint );
                }
            }
        }

        /// <summary>
        /// 出力楕円オブジェクトを描画します。
        /// </summary>
        /// <param name="oeo">描画する出力楕円オブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderEllipse( OutputEllipse oeo, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            // Both attribute sets are optional. The pen is set first, so a missing fill still
            // leaves the outline ready to stroke.
            LineAttributes la = VTObjectPool.GetLineAttributesFrom( oeo.LineAttributes );
            FillAttributes fa = VTObjectPool.GetFillAttributesFrom( oeo.FillAttributes );
            RectF rect = new RectF( offset.X * zoom,
                                    offset.Y * zoom,
                                    ( offset.X + oeo.Width ) * zoom,
                                    ( offset.Y + oeo.Height ) * zoom );
            // Without line attributes in the pool only the fill is drawn, as for the rectangle.
            // Only CompleteEllipse is drawn; other ellipse types render nothing.
            if ( la != null )
                GetPenFrom( la, zoom, paint );
            switch ( oeo.EllipseType ) {
                case OutputEllipseType.ClosedEllipse:
                    // The brush switches the paint to fill style. The pen is then set again so
                    // that the outline drawn next is a stroke and not a second fill.
                    if ( fa != null ) {
                        GetBrushFrom( fa, paint );
                        canvas.DrawOval( rect, paint );
                        if ( la != null )
                            GetPenFrom( la, zoom, paint );
                    }
                    if ( la != null )
                        canvas.DrawOval( rect, paint );
                    break;
            }
        }

        /// <summary>
        /// 出力多角形オブジェクトを描画します。
        /// </summary>
        /// <param name="opo">描画する出力多角形オブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderPolygon( OutputPolygon opo, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            // An empty point list returns before any attributes are looked up, because the path
            // needs a first point to move to.
            if ( opo.PointList.Contents.Count <= 0 )
                return;
            LineAttributes la = VTObjectPool.GetLineAttributesFrom( opo.LineAttributes );
            FillAttributes fa = VTObjectPool.GetFillAttributesFrom( opo.FillAttributes );
            // As with the ellipse, without line attributes only the fill is drawn.
            if ( la != null )
                GetPenFrom( la, zoom, paint );
            int max = opo.PointList.Contents.Count;
            using ( Path p = new Android.Graphics.Path() ) {
                // Each point is shifted by the offset and then scaled, so point (2, 4) at offset
                // (10, 10) with zoom 2 lands at (24, 28).
                p.MoveTo( ( opo.PointList.Contents[0].X + offset.X ) * zoom, ( opo.PointList.Contents[0].Y + offset.Y ) * zoom );
                for ( int i = 1; i < max; i++ ) {
                    p.LineTo( ( opo.PointList.Contents[i].X + offset.X ) * zoom, ( opo.PointList.Contents[i].Y + offset.Y ) * zoom );
                }
                // The Convex, NonConvex and Complex cases are handled in the same way: close the
                // path, fill it if fill attributes exist, then stroke it if line attributes exist.
                // The using block disposes the path after drawing.
                switch ( opo.PolygonType ) {
                    case OutputPolygonType.Convex:
                        p.Close();
                        if ( fa != null ) {
                            GetBrushFrom( fa, paint );
                            canvas.DrawPath( p, paint );
                        }
                        if ( la != null ) {
                            GetPenFrom( la, zoom, paint );
                            canvas.DrawPath( p, paint );
                        }
                        break;
                    case OutputPolygonType.NonConvex:
                        p.Close();
                        if ( fa != null ) {
                            GetBrushFrom( fa, paint );
                            canvas.DrawPath( p, paint );
                        }
                        if ( la != null ) {
                            GetPenFrom( la, zoom, paint );
                            canvas.DrawPath( p, paint );
                        }
                        break;
                    case OutputPolygonType.Complex:
                        p.Close();
                        if ( fa != null ) {
                            GetBrushFrom( fa, paint );
                            canvas.DrawPath( p, paint );
                        }
                        if ( la != null ) {
                            GetPenFrom( la, zoom, paint );
                            canvas.DrawPath( p, paint );
                        }
                        break;
                    // The Open case leaves the path open and strokes it with the pen set earlier.
                    case OutputPolygonType.Open:
                        if ( la != null )
                            canvas.DrawPath( p, paint );
                        break;
                }
            }
        }

        /// <summary>
        /// 出力直線グラフオブジェクトを描画します。
        /// </summary>
        /// <param name="olbgo">描画する出力直線グラフオブジェクト</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        /// <param name="paint">描画で使用される、色やフォントの情報を格納したオブジェクト</param>
        private void RenderOutputLinearBarGraph( OutputLinearBarGraph olbgo, Point offset, float zoom, Canvas canvas, Paint paint )
        {
            GetPenFrom( olbgo.Colour, zoom, paint );
            // Strokes the full width-by-height area of the bar graph in its Colour.
            canvas.DrawRect( offset.X * zoom,
                             offset.Y * zoom,
                             ( offset.X + olbgo.Width ) * zoom,
                             ( offset.Y + olbgo.Height ) * zoom,
                             paint );
            GetPenFrom( olbgo.TargetLineColour, zoom, paint );
            GetBrushFrom( olbgo.Colour, paint );
        }

        /// <summary>
        /// 画像グラフィックを描画します。
        /// </summary>
        /// <param name="pgo">描画する画像グラフィック</param>
        /// <param name="offset">オブジェクトを描画する位置</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="canvas">描画用のオブジェクト</param>
        private void RenderPictureGraphic( PictureGraphic pgo, Point offset, float zoom, Canvas canvas )
        {
            Bitmap bitmap = null;
            // A decoded bitmap is reused as is. Changes to the raw data after the first draw are
            // not decoded again.
            if ( pgo.CachedBitmap != null ) {
                bitmap = (Bitmap) pgo.CachedBitmap;
            }
            else {
                // The bytes needed depend on the format, and each row is rounded up to whole
                // bytes. For example, a monochrome image 10 wide and 3 high needs (10+7)/8 = 2
                // bytes per row, so 6 bytes in all. A four-bit image 5 wide needs 3 bytes per row.
                // Any other format leaves the requirement at 0.
                int reqBytes = 0;
                switch ( pgo.Format ) {
                    case GraphicsObjectFormat.Monochrome:
                        reqBytes = ( pgo.ActualWidth + 7 ) / 8 * pgo.ActualHeight;
                        break;
                    case GraphicsObjectFormat.FourBitColour:
                        reqBytes = ( pgo.ActualWidth + 1 ) / 2 * pgo.ActualHeight;
                        break;
                    case GraphicsObjectFormat.EightBitColour:
                        reqBytes = pgo.ActualWidth * pgo.ActualHeight;
                        break;
                }
                // Data shorter than the image needs is not drawn at all, and nothing is cached, so
                // the check runs again on the next draw.
                if ( pgo.NumberOfBytesInRawData < reqBytes )
                    return;
                bitmap = Bitmap.CreateBitmap( (int) pgo.ActualWidth, (int) pgo.ActualHeight, Bitmap.Config.Argb8888 );
                for ( int y = 0; y < pgo.ActualHeight; y++ ) {
                    for ( int x = 0; x < pgo.ActualWidth; x++ ) {
                        int arrayIndex, bitIndex;
                        byte colourCode = 0;
                        switch ( pgo.Format ) {
                            case GraphicsObjectFormat.Monochrome:
                                // The row stride is the rounded-up bytes per row, so each row
                                // starts on a new byte. For example, pixel (9, 1) of a 10-wide
                                // image reads byte 1*2 + 1 = 3, at bit 7 - 1 = 6.
                                arrayIndex = y * ( ( pgo.ActualWidth + 7 ) / 8 ) + ( x / 8 );
                                bitIndex = 7 - x % 8;
                                // The bit index counts from the most significant bit, so pixel
                                // x=0 comes from bit 7 of its byte.
                                colourCode = (byte) ( ( pgo.RawData[arrayIndex] >> bitIndex ) & 0x01 );
                                break;
                            case GraphicsObjectFormat.FourBitColour:
                                arrayIndex = y * ( ( pgo.ActualWidth + 1 ) / 2 ) + ( x / 2 );
                                // The even pixel takes the high nibble and the odd pixel takes the
                                // low nibble.
                                bitIndex = ( 1 - x % 2 ) * 4;
                                colourCode = (byte) ( ( pgo.RawData[arrayIndex] >> bitIndex ) & 0x0F );
                                break;
                            case GraphicsObjectFormat.EightBitColour:
                                // Eight-bit data has one byte per pixel, so the index is simply
                                // row times width plus column. The code is used directly as the
                                // colour code.
                                arrayIndex = y * pgo.ActualWidth + x;
                                colourCode = pgo.RawData[arrayIndex];
                                break;
                        }
                        Color color;
                        // A pixel becomes fully transparent only when the Transparent option is
                        // set and its code equals TransparencyColour. All other pixels get the
                        // opaque colour for their code.
                        if ( ( ( pgo.Options & PictureGraphicObjectOptions.Transparent ) != 0 ) && colourCode == pgo.TransparencyColour ) {
                            color = Color.Transparent;
                        }
                        else {
                            color = GetColorFrom( colourCode );
                        }
                        bitmap.SetPixel( x, y, color );
                    }
                }
                // The cached bitmap is stored only after every pixel has been set.
                pgo.CachedBitmap = bitmap;
            }

            if ( bitmap != null && pgo.ActualWidth != 0 ) {
                // Both dimensions use the same width ratio, so the aspect ratio is kept. For
                // example, Width 100 with ActualWidth 50 gives a scale of 2, and a 30-pixel-high
                // image is drawn 60 units high before zoom. A zero ActualWidth draws nothing,
                // which avoids dividing by zero.
                float scale2 = ( (float) pgo.Width ) / ( (float) pgo.ActualWidth );
                canvas.DrawBitmap( bitmap,
                                   null,
                                   new RectF( offset.X * zoom,
                                              offset.Y * zoom,
                                              ( offset.X + pgo.ActualWidth * scale2 ) * zoom,       // widthはスケール後のサイズ
                                              ( offset.Y + pgo.ActualHeight * scale2 ) * zoom ),    // heightはスケール後のサイズ
                                   null );
            }
        }

        /// <summary>
        /// 文字列の描画位置を取得します。
        /// </summary>
        /// <param name="rect">文字列が置かれる矩形。(比較のため元のスケールのまま)</param>
        /// <param name="paint">画面描画用のオブジェクト名</param>
        /// <param name="fontHeight">フォントの高さ。(比較のため元のスケールのまま)</param>
        /// <param name="justification">文字列のジャスティフィケーション</param>
        /// <param name="offsetX">出力X座標</param>
        /// <param name="offsetY">出力Y座標</param>
        private static void GetStringOffset( RectF rect, Paint paint, float fontHeight, Justification justification, out float offsetX, out float offsetY )
        {
            // An unmatched horizontal value leaves offsetX at 0 and keeps whatever TextAlign the
            // paint already had. An unmatched vertical value puts the baseline at the top edge.
            offsetX = 0;
            offsetY = 0;
            paint.GetFontMetrics();
            // TextAlign is stored on the shared paint, so the alignment set here stays in effect
            // for later text drawn with the same paint.
            switch ( justification.Horizontal ) {
                case Justification.HorizontalValue.PositionLeft:
                    paint.TextAlign = Paint.Align.Left;
                    offsetX = 0;
                    break;
                case Justification.HorizontalValue.PositionMiddle:
                    paint.TextAlign = Paint.Align.Center;
                    // With Center alignment, the text is anchored at half the box width and
                    // spreads both ways from there. With Right alignment it is anchored at the
                    // full width.
                    offsetX = ( rect.Right - rect.Left ) / 2;
                    break;
                case Justification.HorizontalValue.PositionRight:
                    paint.TextAlign = Paint.Align.Right;
                    offsetX = rect.Right - rect.Left;
                    break;
            }
            switch ( justification.Vertical ) {
                case Justification.VerticalValue.PositionTop:
                    // The offsets are measured from the box's top-left corner. For example, with a
                    // box 40 high and a font height of 18, Top gives a baseline at 18, Middle at
                    // 18 + 11 = 29, and Bottom at 40.
                    offsetY = fontHeight;
                    break;
                case Justification.VerticalValue.PositionMiddle:
                    // Middle and Bottom move the text down by half or all of the room left below it.
                    offsetY = fontHeight + ( rect.Bottom - rect.Top - fontHeight ) / 2;
                    break;
                case Justification.VerticalValue.PositionBottom:
                    offsetY = fontHeight + ( rect.Bottom - rect.Top - fontHeight );
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// フォントの情報をセットします。
        /// </summary>
        /// <param name="fontAttributes">フォント情報を格納するオブジェクト</param>
        /// <param name="paint">画面描画用のオブジェクト名</param>
        private static void SetTypeface( FontAttributes fontAttributes, Paint paint )
        {
            // The same 0x80 style bit also chooses how GetFontSize reads the size, so typeface and
            // size always follow the same branch.
            if ( ( (byte) fontAttributes.FontStyle & 0x80 ) == 0x80 ) {
                paint.SetTypeface( Typeface.SansSerif );
            }
            else {
                paint.SetTypeface( Typeface.Monospace );
            }
        }

        /// <summary>
        /// フォントのサイズを取得します。
        /// </summary>
        /// <param name="fontAttributes">フォント情報を格納するオブジェクト</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        static private float GetFontSize( FontAttributes fontAttributes, float zoom )
        {
            float fsz;
            // With the bit set, FontSize is taken as a size in object units and scaled by the
            // zoom. For example, 20 at zoom 1.5 gives 30.
            if ( ( (byte) fontAttributes.FontStyle & 0x80 ) == 0x80 ) {
                fsz = fontAttributes.FontSize * zoom;
            }
            else {
                // Without the bit, FontSize is a code. Dividing by 3 gives a group that doubles
                // the size, and the remainder picks a factor.
                fsz = (float) fontAttributes.FontSize;
                int fsz3 = (int) fsz / 3;
                int fsz1 = (int) fsz % 3;
                // Two to the power of one more than the group, so that halved below it gives the
                // font height: for example, size code 7 gives 7/3 = 2, then 2 << 2 = 8.
                fsz3 = 2 << fsz3;
                int fsz2;
                // Remainders 0 and 1 both use a factor of 8, so codes 3 and 4 give the same size.
                // Each gives 1, then 2 << 1 = 4, then 4*8 = 32, which halves to 16 at zoom 1.
                switch ( fsz1 ) {
                    case 0:
                        fsz2 = fsz3 * 8;
                        break;
                    case 1:
                        fsz2 = fsz3 * 8;
                        break;
                    case 2:
                        fsz2 = fsz3 * 12;
                        break;
                    default:
                        fsz2 = 0;
                        break;
                }
                // For example, code 5 gives 5/3 = 1, then 2 << 1 = 4, remainder 2, so 4*12 = 48, and
                // with zoom 1 the size is 24.
                fsz = (float) ( fsz2 * zoom / 2.0 );
            }
            return fsz;
        }

        /// <summary>
        /// 仮想通端末用オブジェクトの色指定用のコードから、描画する色に使われるColorオブジェクトを取得します。
        /// </summary>
        /// <param name="vtColourCode">仮想通端末用オブジェクトの色指定用のコード</param>
        /// <returns>描画する色に使われるColorオブジェクト</returns>
        public static Color GetColorFrom( byte vtColourCode )
        {
            // Only the first three bytes of the looked-up entry are used, as red, green and blue.
            // Color.Rgb makes the colour fully opaque.
            byte[] rgb = Aid.IsoNetwork.VT.Colour.GetColour( vtColourCode );
            return Color.Rgb( rgb[0], rgb[1], rgb[2] );
        }

        /// <summary>
        /// 仮想通端末用オブジェクトの色指定用のコードから、描画する色を取得（または設定）します。
        /// </summary>
        /// <param name="vtColourCode">仮想通端末用オブジェクトの色指定用のコード</param>
        /// <param name="paint">画面描画用のオブジェクト名</param>
        private static void GetBrushFrom( byte vtColourCode, Paint paint )
        {
            // Only the colour changes. The paint's style stays whatever an earlier call left, so
            // this draws as fill or stroke depending on what ran before.
            Color color = GetColorFrom( vtColourCode );
            paint.SetARGB( color.A, color.R, color.G, color.B );
        }

        private static void GetBrushFrom( FontAttributes fontAttributes, Paint paint )
        {
            Color color = GetColorFrom( fontAttributes.FontColour );
            paint.SetARGB( color.A, color.R, color.G, color.B );
        }

        private static void GetBrushFrom( FillAttributes fillAttributes, Paint paint )
        {
            Color fillColor = GetColorFrom( fillAttributes.FillColour );
            paint.SetARGB( fillColor.A, fillColor.R, fillColor.G, fillColor.B );
            if ( fillAttributes.FillPattern == 0xffff ) {
                paint.SetARGB( fillColor.A, fillColor.R, fillColor.G, fillColor.B );
            }
            else {
                paint.SetARGB( fillColor.A, fillColor.R, fillColor.G, fillColor.B );
            }
            // Unlike the byte and font overloads, this one also switches the paint to fill style.
            // Rectangle, ellipse and polygon rely on that before filling.
            paint.SetStyle( Paint.Style.Fill );
        }

        /// <summary>
        /// 仮想通端末用オブジェクトの色指定用のコードから、描画する線の色を取得（または設定）します。
        /// </summary>
        /// <param name="vtColourCode">仮想通端末用オブジェクトの色指定用のコード</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="paint">画面描画用のオブジェクト名</param>
        private static void GetPenFrom( byte vtColourCode, float zoom, Paint paint )
        {
            Color color = GetColorFrom( vtColourCode );
            paint.SetARGB( color.A, color.R, color.G, color.B );
            // Switching to stroke style is what makes the next DrawRect or DrawPath draw an
            // outline and not a filled shape.
            paint.SetStyle( Android.Graphics.Paint.Style.Stroke );
        }

        /// <summary>
        /// 線情報から、描画する線の色を取得（または設定）します。
        /// </summary>
        /// <param name="lineAttributes">線情報を格納するオブジェクト</param>
        /// <param name="zoom">オブジェクトを描画する倍率（１倍が１ピクセル）</param>
        /// <param name="paint">画面描画用のオブジェクト名</param>
        private static void GetPenFrom( LineAttributes lineAttributes, float zoom, Paint paint )
        {
            Color color = GetColorFrom( lineAttributes.LineColour );
            paint.SetARGB( color.A, color.R, color.G, color.B );
            ushort lineArt = lineAttributes.LineArt;
            // Only the colour and stroke style are applied from the line attributes. The stroke
            // width stays whatever the paint already had.
            paint.SetStyle( Android.Graphics.Paint.Style.Stroke );
        }
    }
}
