/*
 * Declares a contract that yields a double for a shape, a UTM point and numeric attribute info.
 */
namespace Aid.GeoInfo
{
  public interface IInterpolator
  {
    double Interpolate(Shape shape, UtmPoint point, NumericAttributeInfo numericAttributeInfo);
  }
}
