namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// The output polygon type field specifies the type of polygon being output. The following paragraphs describe the
	/// rendering method for the different types of polygons in detail (see Figure 84):
	/// 
	/// 0 = Convex polygon (see Figure 84 a))
	///		All interior angles of the polygon are greater than or equal to 180°.
	/// 1 = Non-convex polygon (see Figure 84 b)
	///		One or more of the interior angles of the polygon are less than 180°.The polygon is drawn as described in
	///		the specification "Rendering convex polygon with non-convex polygons. A polygon is convex if all of the
	///		interior angles are smaller than 180° and is otherwise considered to be non-convex. Polygons from VT ver-
	///		sion 4 onward will be drawn with the new algorithm. Older polygons will be drawn using the convex poly-
	///		gon algorithm.
	/// 2 = Complex polygon (see Figure 84 c)
	///		One or more of the interior angles of the polygon are 0°(the polygon is self - intersecting).The polygon is
	///		drawn as described in the Calgary algorithm ca. 1991(i.e.the fill colour is alternated for each concentric
	///		shape the polygon crosses).
	/// 3 = Open polygon (see Figure 84 d)
	///		The polygon is not closed.Two additional point coordinates (relative to the first point coordinate) are
	///		added to the polygon as defined in 7.2.10.5.1 to ensure an 8-point minimum.The polygon is filled as a
	///		convex or non-convex polygon, depending upon the angles of the additional coordinates. Since an
	///		open polygon by definition has lines crossing, fill attributes will not cause it to be drawn as a complex
	///		polygon.An open polygon is never considered complex for the purpose of drawing it, and the setting
	///		of output polygon type is ignored if the polygon is defined to be open.Line suppression bits are not
	///		applicable to an open polygon.
	/// 
	/// </summary>
	public enum OutputPolygonType : int
	{
		/// <summary>
		/// Not flags: exactly one value applies. Open (3) overrides the fill behaviour of the
		/// others.
		/// </summary>
		Convex = 0,
		NonConvex = 1,
		Complex = 2,
		/// <summary>
		/// Open polygons are never drawn as complex, and line suppression bits do not apply to
		/// them.
		/// </summary>
		Open = 3
	}
}
