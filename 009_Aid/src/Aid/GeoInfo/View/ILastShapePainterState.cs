namespace Aid.GeoInfo.View
{
    /// <summary>
    /// What a painter returns after drawing a shape and takes back to draw only the shape's newer
    /// points (LastShapePainterState).
    /// </summary>
    public interface ILastShapePainterState
    {
    }
}
