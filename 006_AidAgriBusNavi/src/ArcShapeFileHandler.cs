/*
 * Reads a shapefile set (.prj, .dbf, .shp) into an ArcShape and turns it into a list of
 * GeoInfoModule objects. Both LoadFrom overloads load the coordinate system, then the attribute
 * table, then the geometry, and report failure through the ImportResult out parameter instead of
 * throwing. ConvertToGeoInfoModuleListFrom pairs each geometry element with the attribute record
 * at the same index, takes a name and a caption from chosen fields, and picks a Points, Polyline
 * or Polygon shape by the element's exact type. Each part of an element becomes its own module,
 * and projected coordinates are converted to geographic latitude and longitude.
 */
using Aid.GeoInfo;
using Aid.GeoInfo.ArcShape;

using System.Collections.Generic;
using System.IO;

namespace Aid.AgriBusNavi
{
    /// <summary>
    /// ArcShapeファイルを扱う機能群。
    /// </summary>
    public static class ArcShapeFileHandler
    {
        #region 列挙型

        /// <summary>
        /// 取り扱い結果
        /// </summary>
        public enum ImportResult
        {
            /// <summary>
            /// 取り込み成功
            /// </summary>
            Success,

            /// <summary>
            /// 必要なファイルが足りません
            /// </summary>
            MissingFileError,

            /// <summary>
            /// ArcShapeファイルを読み込み中に、エラーが発生しました
            /// </summary>
            LoadError
        }

        #endregion

        #region ArcShapeクラス取り扱い

        /// <summary>
        /// ファイルシステムからArcShapeを読み込む
        /// </summary>
        /// <param name="fileName">読み込むファイル</param>
        /// <param name="result">結果</param>
        /// <returns>ArcShape</returns>
        public static ArcShape? LoadFrom(string fileName, out ImportResult result)
        {
            // The result starts as Success and is overwritten only on failure, so a non-null
            // return always comes with Success.
            result = ImportResult.Success;

            // All three paths come from fileName by swapping its extension, so any member of the
            // set finds the others; for example "fields/a.shp" gives "fields/a.prj" and
            // "fields/a.dbf".
            var prjFileInfo = new FileInfo(Path.ChangeExtension(fileName, ".prj"));
            var dbfFileInfo = new FileInfo(Path.ChangeExtension(fileName, ".dbf"));
            var shpFileInfo = new FileInfo(Path.ChangeExtension(fileName, ".shp"));
            // Every one of the three files must exist. If any is missing, the method returns
            // MissingFileError and null without opening a file.
            bool existsAll = true;
            if(false == prjFileInfo.Exists)
            {
                existsAll = false;
            }
            if(false == dbfFileInfo.Exists)
            {
                existsAll = false;
            }
            if(false == shpFileInfo.Exists)
            {
                existsAll = false;
            }
            if(false == existsAll)
            {
                result = ImportResult.MissingFileError;
                return null;
            }

            // The using blocks close each file as soon as its part is read. The load order is the
            // same as in the stream overload.
            var newArcShape = new ArcShape();
            try
            {
                using(FileStream prjFileStream = prjFileInfo.OpenRead())
                {
                    newArcShape.LoadCoordinateSystemFrom(prjFileStream);
                }

                using(FileStream dbfFileStream = dbfFileInfo.OpenRead())
                {
                    newArcShape.LoadAttributeFrom(dbfFileStream);
                }

                using(FileStream shpFileStream = shpFileInfo.OpenRead())
                {
                    newArcShape.LoadShapesFrom(shpFileStream);
                }
            }
            catch
            {
                // Any exception from opening or parsing discards the partly loaded ArcShape. The
                // caller then sees null with LoadError, and the exception itself is not passed on.
                newArcShape = null;
                result = ImportResult.LoadError;
            }

            return newArcShape;
        }

        /// <summary>
        /// Streamから読み込む
        /// </summary>
        /// <param name="shpFileStream">SHPファイル</param>
        /// <param name="prjFileStream">PRJファイル</param>
        /// <param name="dbfFileStream">DBFファイル</param>
        /// <param name="result">結果</param>
        /// <returns>ArcShape</returns>
        public static ArcShape? LoadFrom(Stream shpFileStream, Stream prjFileStream, Stream dbfFileStream, out ImportResult result)
        {
            // The caller's streams are read in place and not disposed here. There is no existence
            // check, so this overload returns only Success or LoadError.
            result = ImportResult.Success;

            var newArcShape = new ArcShape();
            try
            {
                newArcShape.LoadCoordinateSystemFrom(prjFileStream);
                newArcShape.LoadAttributeFrom(dbfFileStream);
                newArcShape.LoadShapesFrom(shpFileStream);
            }
            catch
            {
                newArcShape = null;
                result = ImportResult.LoadError;
            }

            return newArcShape;
        }

        #endregion

        #region GeoInfoListクラス取り扱い

        /// <summary>
        /// ArcShapeをGeoInfoModule(Point or Polygon or etc...)のリストに変換
        /// </summary>
        /// <param name="arcShape">ArcShape</param>
        /// <param name="nameFieldIndex">名称フィールドのインデックス</param>
        /// <param name="captionFieldIndex">表示名フィールドのインデックス</param>
        /// <returns>GeoInfoModuleリスト</returns>
        public static List<GeoInfoModule> ConvertToGeoInfoModuleListFrom(ArcShape? arcShape, int nameFieldIndex, int captionFieldIndex)
        {
            // A null ArcShape gives an empty list rather than an exception.
            var list = new List<GeoInfoModule>();
            if(null == arcShape)
            {
                return list;
            }

            // Geometry and records are paired only by position, and only up to the shorter
            // collection. With 10 shapes and 8 records, only indexes 0 to 7 are converted and the
            // rest are ignored.
            int count = System.Math.Min(arcShape.ShapeCollection.Count, arcShape.Attribute.Records.Count);
            for(int i = 0; i < count; i++)
            {
                var arcShapeElement = arcShape.ShapeCollection[i];
                var dbaseRecord = arcShape.Attribute.Records[i];

                #region Attribute

                // 名称
                string name = string.Empty;
                // The index must name one of the fields; otherwise (-1: none) the name falls back
                // to "#i", e.g. "#2".
                if(0 <= nameFieldIndex && nameFieldIndex < arcShape.Attribute.FieldDescriptor.Length)
                {
                    // A field that does not hold a string leaves the name empty. The "#i" fallback
                    // applies only when the index is out of range.
                    var nameObj = dbaseRecord.Fields![nameFieldIndex];

                    if(nameObj is string)
                    {
                        // Padding spaces and NUL characters are trimmed from both ends of the
                        // field text.
                        name = ((string)nameObj).Trim(' ', '\0');
                    }
                }
                else
                {
                    name = $"#{i}";
                }

                // 表示名
                string caption = string.Empty;
                // Unlike the name, a caption index that is out of range leaves the caption empty,
                // with no fallback.
                if(0 <= captionFieldIndex && captionFieldIndex < arcShape.Attribute.FieldDescriptor.Length)
                {
                    var captionObj = dbaseRecord.Fields![captionFieldIndex];

                    if(captionObj is string)
                    {
                        caption = ((string)captionObj).Trim(' ', '\0');
                    }
                }

                #endregion

                #region GeoInfoListに分類して取り込み

                // The shape stays null when the element's type matches none of the branches below.
                // Such an element is then skipped entirely.
                Shape shape = null!;
                // The comparisons use exact runtime types, so a subclass of any listed type would
                // match no branch.
                var arcShapeElementType = arcShapeElement.GetType();

                NumericAttributeInfo measuredValueInfo = null!;
                // Plain point, polyline, polygon and multipoint elements carry no measured value.
                // The Z, M and multipatch variants register a "MeasuredValue" numeric attribute on
                // the shape, and that info is kept so each point's M value can be stored against
                // it.
                if(arcShapeElementType == typeof(ArcPointShape))
                {
                    shape = new Points();

                }
                else if(arcShapeElementType == typeof(ArcPolyLineShape))
                {
                    shape = new Polyline();
                    
                }
                else if(arcShapeElementType == typeof(ArcPolygonShape))
                {
                    shape = new Polygon();
                    
                }
                else if(arcShapeElementType == typeof(ArcMultiPointShape))
                {
                    shape = new Points();
                    
                }
                else if(arcShapeElementType == typeof(ArcPointZShape))
                {
                    shape = new Points();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcPolyLineZShape))
                {
                    shape = new Polyline();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcPolygonZShape))
                {
                    shape = new Polygon();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcMultiPointZShape))
                {
                    shape = new Points();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcPointMShape))
                {
                    shape = new Points();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcPolyLineMShape))
                {
                    shape = new Polyline();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcPolygonMShape))
                {
                    shape = new Polygon();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcMultiPointMShape))
                {
                    shape = new Points();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                    
                }
                else if(arcShapeElementType == typeof(ArcMultiPatchShape))
                {
                    // A multipatch element is read as a plain set of points, with measured values.
                    shape = new Points();
                    measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                }

                if(null != shape)
                {
                    var attrValueDic = new Dictionary<string, NumericAttributeInfo>();
                    if(null != measuredValueInfo)
                    {
                        attrValueDic.Add(measuredValueInfo.Name, measuredValueInfo);
                    }

                    var partIndexCollection = arcShapeElement.PartIndexCollection;
                    var pointCollection = arcShapeElement.PointCollection;
                    // Each part becomes its own GeoInfoModule, so a polygon with three rings
                    // yields three modules that share one name and caption.
                    for(int j = 0; j < partIndexCollection.Count; j++)
                    {
                        if(0 < j)
                        {
                            // Every part after the first is read into a new shape of the same type.
                            shape = (Shape)System.Activator.CreateInstance(shape.GetType())!;
                            if(null != measuredValueInfo)
                            {
                                // The attribute info was registered on the previous shape, so it
                                // is registered again on the new one before any values are set.
                                measuredValueInfo = shape.AddNumericAttributeInfo("MeasuredValue", string.Empty, "0", "Measured value.");
                            }
                        }
                        // beforeFirst is this part's start index in pointCollection, and first
                        // becomes the exclusive end below.
                        int beforeFirst = partIndexCollection[j];
                        int first = beforeFirst;
                        if(j + 1 < partIndexCollection.Count)
                        {
                            // The bound is the next part's start, and the loop below runs
                            // while k < first. For the last part the bound is the point count.
                            // Example: parts [0, 5] with 12 points read points 0..4 and 5..11.
                            first = arcShapeElement.PartIndexCollection[j + 1];
                        }
                        else
                        {
                            first = pointCollection.Count;
                        }
                        if(shape is Polygon)
                        {
                            // A polygon ring ends on a copy of its first point, which is left
                            // out. With the same example, a polygon reads points 0..3 and 5..10.
                            first = first - 1;
                        }

                        for(int k = beforeFirst; k < first; k++)
                        {
                            var point = pointCollection[k];
                            ArcPointZ arcPointZ = null!;
                            // Points are added only under a geographic or projected coordinate
                            // system. With any other system, or none, arcPointZ stays null, every
                            // point is dropped and the module's shape stays empty.
                            if(arcShape.CoordinateSystem is GeographicCoordinateSystem) // 測地系ならそのまま
                            {
                                arcPointZ = new ArcPointZ(point);
                            }
                            else if(arcShape.CoordinateSystem is ProjectedCoordinateSystem) // 投影系なら測地系へ変換
                            {
                                var projcs = arcShape.CoordinateSystem as ProjectedCoordinateSystem;
                                // The point is converted from the projection to its base
                                // geographic system, so all output is in latitude and longitude.
                                arcPointZ = CoordinateSystemConverter.ProjcsToGeogcs(new ArcPointZ(point), projcs!, projcs?.GeographicCoordinateSystem);
                            }

                            if(null != arcPointZ)
                            {
                                // The height defaults to 0 for 2D points. It is taken from the
                                // source point rather than from the converted one.
                                double z = 0;
                                var pointZ = point as ArcPointZ;
                                if(null != pointZ)
                                {
                                    z = pointZ.Z;
                                }

                                var measureTmpPoint = shape.CreateNewPoint();
                                // In geographic shapefile coordinates, X holds longitude and Y
                                // holds latitude, so Y is passed first here.
                                measureTmpPoint.LatLonPoint = new LatLonPoint(arcPointZ.Y, arcPointZ.X, z);
                                shape.Add(measureTmpPoint);

                                if(null != measuredValueInfo)
                                {
                                    // The measured value comes from an ArcPointM if the point is
                                    // one, otherwise from an ArcPointZ, and otherwise stays 0. It
                                    // is cast to float before storing.
                                    float float_MeasuredValue = 0;
                                    var pointM = point as ArcPointM;
                                    if(null != pointM)
                                    {
                                        float_MeasuredValue = (float)pointM.M;
                                    }
                                    else
                                    {
                                        if(null != pointZ)
                                        {
                                            float_MeasuredValue = (float)pointZ.M;
                                        }
                                    }

                                    shape.SetNumericAttributeValue(measureTmpPoint, measuredValueInfo, float_MeasuredValue);
                                }
                            }
                        }
                        if(shape is Polygon)
                        {
                            var polygon = shape as Polygon;
                            // The reference direction is set only after all of the ring's points
                            // have been added.
                            polygon!.SetRefDirectionFromLongestLine();
                        }

                        // Each module takes the record's name and caption. The list order follows
                        // the element index first and then the part index.
                        var geoInfoModule = new GeoInfoModule(shape);
                        geoInfoModule.Name = name;
                        geoInfoModule.Caption = caption;

                        list.Add(geoInfoModule);
                    }
                }

                #endregion
            }

            return list;
        }

        #endregion
    }
}
