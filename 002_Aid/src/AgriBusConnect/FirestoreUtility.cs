using System;
using System.Collections.Generic;
using Aid.GeoInfo;
using Firebase.Firestore;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Provides utility methods for Firestore operations, including ID generation, 
    /// data conversion, and geospatial item handling.
    /// </summary>
    public class FirestoreUtility
    {
        /// <summary>
        /// Represents the length of an automatically generated Firestore document ID.
        /// </summary>
        private const int AutoIDLength = 20; 
        /// <summary>
        /// Defines the character set used when generating a Firestore auto-ID.
        /// Consists of uppercase and lowercase letters as well as digits from 0 to 9.
        /// </summary>
        private const string AutoIDAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"; 

        /// <summary>
        /// Creates an AgriBus NAVI Firestore ID that combines random characters with a timestamp.
        /// </summary>
        /// <returns>A string containing the random characters and a timestamp, separated by an underscore.</returns>
        public static string CreateAgriBusNaviFirestoreId()
        {
            // Generate random characters
            var autoId = new System.Text.StringBuilder();
            // RandomNumberGenerator.GetInt32 treats the upper bound as exclusive, so the alphabet
            // length itself gives every index from 0 to 61 with no bias toward any character.
            int maxIndex = AutoIDAlphabet.Length;

            // Twenty characters from a 62-symbol alphabet give 62^20 combinations, so two IDs
            // created in the same millisecond still differ with overwhelming likelihood.
            for (int i = 0; i < AutoIDLength; i++)
            {
                autoId.Append(AutoIDAlphabet[RandomNumberGenerator.GetInt32(0, maxIndex)]);
            }

            // Append timestamp (milliseconds since Unix epoch)
            long timestampInMilliseconds = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // The underscore is not in the alphabet, so splitting on it always separates the
            // random part from the timestamp.
            autoId.Append("_");
            // The timestamp is in UTC milliseconds whatever the device time zone, for example
            // 1700000000000, which makes the full ID 20 characters, an underscore, then 13 digits.
            autoId.Append(timestampInMilliseconds.ToString());

            return autoId.ToString();
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> instance to a <see cref="Java.Util.Date"/> instance,
        /// which can be used with Firestore Android APIs.
        /// </summary>
        /// <param name="dateTime">The <see cref="DateTime"/> instance representing the date/time to be converted.</param>
        /// <returns>A <see cref="Java.Util.Date"/> equivalent to the specified <paramref name="dateTime"/>,
        /// which can be used with Firestore Android APIs.</returns>
        public static Java.Util.Date GetJavaDate(DateTime dateTime)
        {
            // A DateTime of Kind Unspecified is read as local time here, so callers must pass UTC
            // or local values with the right Kind, or the stored instant moves by the device's UTC
            // offset.
            var dto = new DateTimeOffset(dateTime);
            var timestampMs = dto.ToUnixTimeMilliseconds();
            // Java.Util.Date takes milliseconds since the Unix epoch, the same unit
            // ToUnixTimeMilliseconds returns, so no scaling is needed.
            return new Java.Util.Date(timestampMs);
        }


        /// <summary>
        /// Converts a list of <see cref="GeoPoint"/> objects into a compressed byte array,
        /// formatted specifically as <see cref="GeoPointForFieldItem"/> data.
        /// </summary>
        /// <param name="geoPoints">The list of geo points to serialize and compress.</param>
        /// <returns>A byte array containing the JSON-serialized and gzip-compressed geo points.</returns>
        public static byte[] GetFieldItemsGeometriesBlob(List<GeoPoint> geoPoints)
        {
            // Only latitude, longitude and Z are kept; timestamps and any shape attributes on the
            // points are left out of this blob.
            var data = new List<GeoPointForFieldItem>();
            foreach (var geoPoint in geoPoints)
            {
                var d = new GeoPointForFieldItem(geoPoint.LatLonPoint.Lat, geoPoint.LatLonPoint.Lon, geoPoint.LatLonPoint.Z);
                data.Add(d);
            }
            // Formatting.None leaves out whitespace so the compressed blob stays small; an empty
            // input list still gives the JSON "[]" and a valid blob.
            var json = JsonConvert.SerializeObject(data, Formatting.None);
            return DataOperationUtility.CompressFromString(json);
        }


        /// <summary>
        /// Converts a list of <see cref="GeoPoint"/> objects into a compressed byte array,
        /// formatted as <see cref="GeoPointForTaskRecordItem"/> data.
        /// </summary>
        /// <param name="geoPoints">The list of geo points to serialize and compress.</param>
        /// <param name="shape">The shape providing numeric attribute info for each point.</param>
        /// <returns>A byte array containing the JSON-serialized and gzip-compressed geo points.</returns>
        public static byte[] GetTaskRecordItemsGeometriesBlob(List<GeoPoint> geoPoints, Shape shape)
        {
            // The list is typed as GeoPointForTaskRecordItem but filled with
            // GeoPointForTaskRecordItemSaveOnly objects, so the JSON carries the fields of the
            // runtime type.
            var data = new List<GeoPointForTaskRecordItem>();

            // Attribute lookups run once before the loop, and a null result means the shape lacks
            // that attribute, so every point gets 0 for that field.
            var isWorkingAttr = shape.GetNumericAttributeInfo("IsWorking");
            var headingAttr = shape.GetNumericAttributeInfo("Heading");
            var workWidthAttr = shape.GetNumericAttributeInfo("WorkWidth");
            var heightAttr = shape.GetNumericAttributeInfo("Height");
            var slantAttr = shape.GetNumericAttributeInfo("Slant");
            var guidanceErrorAttr = shape.GetNumericAttributeInfo("GuidanceError");
            var guidanceHeadingErrorAttr = shape.GetNumericAttributeInfo("GuidanceHeadingError");
            var gnssStatusAttr = shape.GetNumericAttributeInfo("GnssStatus");
            var gnssNumOfSatsAttr = shape.GetNumericAttributeInfo("GnssNumOfSats");
            var speedAttr = shape.GetNumericAttributeInfo("Speed");
            var refLineExistsAttr = shape.GetNumericAttributeInfo("RefLineExists");
            var indexAttr = shape.GetNumericAttributeInfo("Index");
            var singleAntennaHeadingAttr = shape.GetNumericAttributeInfo("SingleAntennaHeading");
            var multiAntennaHeadingAttr = shape.GetNumericAttributeInfo("MultiAntennaHeading");
            var directionAttr = shape.GetNumericAttributeInfo("Direction");
            var rollAttr = shape.GetNumericAttributeInfo("Roll");
            var pitchAttr = shape.GetNumericAttributeInfo("Pitch");
            var accelXAttr = shape.GetNumericAttributeInfo("AccelX");
            var accelYAttr = shape.GetNumericAttributeInfo("AccelY");
            var accelZAttr = shape.GetNumericAttributeInfo("AccelZ");
            var gyroXAttr = shape.GetNumericAttributeInfo("GyroX");
            var gyroYAttr = shape.GetNumericAttributeInfo("GyroY");
            var gyroZAttr = shape.GetNumericAttributeInfo("GyroZ");
            var autoSteerModeAttr = shape.GetNumericAttributeInfo("AutoSteerMode");
            var autoSteerCommandValueAttr = shape.GetNumericAttributeInfo("AutoSteerCommandValue");
            var autoSteerMeasuredValueAttr = shape.GetNumericAttributeInfo("AutoSteerMeasuredValue");
            var autoSteerOffsetIntegralAttr = shape.GetNumericAttributeInfo("AutoSteerOffsetIntegral");
            var autoDriveIndexOnPathAttr = shape.GetNumericAttributeInfo("AutoDriveIndexOnPath");
            var hxgnEncoderPositionFeedbackEnabled = shape.GetNumericAttributeInfo("HxgnEncoderPositionFeedbackEnabled");
            var hxgnControlStatus = shape.GetNumericAttributeInfo("HxgnControlStatus");
            var hxgnEncoderRawPosition = shape.GetNumericAttributeInfo("HxgnEncoderRawPosition");
            var hxgnEncoderCenterPosition = shape.GetNumericAttributeInfo("HxgnEncoderCenterPosition");
            var hxgnEncoderPositionLimit = shape.GetNumericAttributeInfo("HxgnEncoderPositionLimit");
            var hxgnEncoderPositionMin = shape.GetNumericAttributeInfo("HxgnEncoderPositionMin");
            var hxgnEncoderPositionMax = shape.GetNumericAttributeInfo("HxgnEncoderPositionMax");
            var hxgnEncoderCommandPosition = shape.GetNumericAttributeInfo("HxgnEncoderCommandPosition");
            var sectionStatusList0Attr = shape.GetNumericAttributeInfo("SectionStatusList0");
            var sectionStatusList1Attr = shape.GetNumericAttributeInfo("SectionStatusList1");
            var sectionStatusList2Attr = shape.GetNumericAttributeInfo("SectionStatusList2");
            var sectionStatusList3Attr = shape.GetNumericAttributeInfo("SectionStatusList3");

            foreach (var geoPoint in geoPoints)
            {
                var d = new GeoPointForTaskRecordItemSaveOnly();
                // CreatedAt is stored as a UTC string, which lets readers order points without
                // knowing the device time zone.
                d.CreatedAt = Aid.Utility.UTCDateTime.ToUTCString(geoPoint.CreatedDateTime);
                d.Lat = geoPoint.LatLonPoint.Lat;
                d.Lon = geoPoint.LatLonPoint.Lon;
                d.Z = geoPoint.LatLonPoint.Z;
                var isWorking = isWorkingAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, isWorkingAttr);
                var heading = headingAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, headingAttr);
                var workWidth = workWidthAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, workWidthAttr);
                var height = heightAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, heightAttr);
                var speed = speedAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, speedAttr);
                var slant = slantAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, slantAttr);
                var guidanceError = guidanceErrorAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, guidanceErrorAttr);
                var guidanceHeadingError = guidanceHeadingErrorAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, guidanceHeadingErrorAttr);
                var gnssStatus = gnssStatusAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, gnssStatusAttr);
                var gnssNumOfSats = gnssNumOfSatsAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, gnssNumOfSatsAttr);
                var refLineExists = refLineExistsAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, refLineExistsAttr);
                // These fields are cast to float, which holds integers exactly only up to 2^24, so
                // index-like values above 16,777,216 can lose precision.
                var index = indexAttr == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, indexAttr);
                var singleAntennaHeading = singleAntennaHeadingAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, singleAntennaHeadingAttr);
                var multiAntennaHeading = multiAntennaHeadingAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, multiAntennaHeadingAttr);
                var direction = directionAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, directionAttr);
                var roll = rollAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, rollAttr);
                var pitch = pitchAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, pitchAttr);
                var accelX = accelXAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, accelXAttr);
                var accelY = accelYAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, accelYAttr);
                var accelZ = accelZAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, accelZAttr);
                var gyroX = gyroXAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, gyroXAttr);
                var gyroY = gyroYAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, gyroYAttr);
                var gyroZ = gyroZAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, gyroZAttr);
                var autoSteerMode = autoSteerModeAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, autoSteerModeAttr);
                var autoSteerCommandValue = autoSteerCommandValueAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, autoSteerCommandValueAttr);
                var autoSteerMeasuredValue = autoSteerMeasuredValueAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, autoSteerMeasuredValueAttr);
                var autoSteerOffsetIntegral = autoSteerOffsetIntegralAttr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, autoSteerOffsetIntegralAttr);
                var autoDriveIndexOnPath = autoDriveIndexOnPathAttr == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, autoDriveIndexOnPathAttr);
                var hxgnEncoderPositionFeedbackEnabledValue = hxgnEncoderPositionFeedbackEnabled == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnEncoderPositionFeedbackEnabled);
                var hxgnControlStatusValue = hxgnControlStatus == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnControlStatus);
                var hxgnEncoderRawPositionValue = hxgnEncoderRawPosition == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnEncoderRawPosition);
                var hxgnEncoderCenterPositionValue = hxgnEncoderCenterPosition == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnEncoderCenterPosition);
                var hxgnEncoderPositionLimitValue = hxgnEncoderPositionLimit == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnEncoderPositionLimit);
                var hxgnEncoderPositionMinValue = hxgnEncoderPositionMin == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnEncoderPositionMin);
                var hxgnEncoderPositionMaxValue = hxgnEncoderPositionMax == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnEncoderPositionMax);
                var hxgnEncoderCommandPositionValue = hxgnEncoderCommandPosition == null ? 0 : (float)shape.GetNumericAttributeValue(geoPoint, hxgnEncoderCommandPosition);
                // The four section status lists are read as separate numeric attributes, so a
                // shape with more sections keeps only the first four here.
                var sectionStatusList0 = sectionStatusList0Attr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, sectionStatusList0Attr);
                var sectionStatusList1 = sectionStatusList1Attr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, sectionStatusList1Attr);
                var sectionStatusList2 = sectionStatusList2Attr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, sectionStatusList2Attr);
                var sectionStatusList3 = sectionStatusList3Attr == null ? 0 : shape.GetNumericAttributeValue(geoPoint, sectionStatusList3Attr);


                d.IsWorking = isWorking;
                d.Heading = heading;
                d.WorkWidth = workWidth;
                d.Height = height;
                d.Speed = speed;
                d.Slant = slant;
                d.GuidanceError = guidanceError;
                d.GuidanceHeadingError = guidanceHeadingError;
                d.GnssStatus = gnssStatus;
                d.GnssNumOfSats = gnssNumOfSats;
                d.RefLineExists = refLineExists;
                d.Index = index;
                d.SingleAntennaHeading = singleAntennaHeading;
                d.MultiAntennaHeading = multiAntennaHeading;
                d.Direction = direction;
                d.Roll = roll;
                d.Pitch = pitch;
                d.AccelX = accelX;
                d.AccelY = accelY;
                d.AccelZ = accelZ;
                d.GyroX = gyroX;
                d.GyroY = gyroY;
                d.GyroZ = gyroZ;
                d.AutoSteerMode = autoSteerMode;
                d.AutoSteerCommandValue = autoSteerCommandValue;
                d.AutoSteerMeasuredValue = autoSteerMeasuredValue;
                d.AutoSteerOffsetIntegral = autoSteerOffsetIntegral;
                d.AutoDriveIndexOnPath = autoDriveIndexOnPath;
                d.HxgnEncoderPositionFeedbackEnabled = hxgnEncoderPositionFeedbackEnabledValue;
                d.HxgnControlStatus = hxgnControlStatusValue;
                d.HxgnEncoderRawPosition = hxgnEncoderRawPositionValue;
                d.HxgnEncoderCenterPosition = hxgnEncoderCenterPositionValue;
                d.HxgnEncoderPositionLimit = hxgnEncoderPositionLimitValue;
                d.HxgnEncoderPositionMin = hxgnEncoderPositionMinValue;
                d.HxgnEncoderPositionMax = hxgnEncoderPositionMaxValue;
                d.HxgnEncoderCommandPosition = hxgnEncoderCommandPositionValue;
                d.SectionStatusList0 = sectionStatusList0;
                d.SectionStatusList1 = sectionStatusList1;
                d.SectionStatusList2 = sectionStatusList2;
                d.SectionStatusList3 = sectionStatusList3;

                data.Add(d);
            }
            // Field names in the JSON come from the property names of the saved type, so renaming
            // a property changes the stored format for any reader.
            var json = JsonConvert.SerializeObject(data, Formatting.None);
            return DataOperationUtility.CompressFromString(json);
        }


        /// <summary>
        /// Obtains a Firestore <see cref="DocumentReference"/> for a given task group.
        /// </summary>
        /// <param name="sessionId">The session ID under which this task resides.</param>
        /// <param name="rootTaskPropsDocumentId">The ID of the root task props document.</param>
        /// <param name="version">The version path segment for the Firestore collection.</param>
        /// <returns>
        /// A <see cref="DocumentReference"/> that points to the specified task group's Firestore document.
        /// </returns>
        public static DocumentReference GetTaskGroupDocumnetReference(string sessionId, string rootTaskPropsDocumentId, string version = "v1")
        {
            // Path structure: 
            // geo_items_task_group -> v1 -> sessions -> {sessionId} -> root_tasks -> {rootTaskPropsDocumentId}
            var taskGroup = FirebaseFirestore.Instance
                .Collection("geo_items_task_group")
                .Document(version)
                .Collection("sessions")
                .Document(sessionId)
                .Collection("root_tasks")
                .Document(rootTaskPropsDocumentId);

            // This only builds a reference; no read or write happens until the caller uses it, and
            // the document does not need to exist.
            return taskGroup;
        }

        /// <summary>
        /// Converts a list of <see cref="GeoPoint"/> objects into a compressed byte array,
        /// formatted as <see cref="GeoPointForRefLineItem"/> data.
        /// </summary>
        /// <param name="geoPoints">The list of geo points to serialize and compress.</param>
        /// <param name="shape">The shape providing numeric attribute info for each point.</param>
        /// <returns>A byte array containing the JSON-serialized and gzip-compressed geo points.</returns>
        public static byte[] GetRefLineItemsGeometriesBlob(List<GeoPoint> geoPoints, Shape shape)
        {
            // Unlike the task record blob, this method never checks the attribute lookups for
            // null, so the shape must define all five attributes.
            var data = new List<GeoPointForRefLineItem>();

            // Retrieve attribute infos for each numeric field.
            var headingAttr = shape.GetNumericAttributeInfo("Heading");
            // Each Next value sits beside the current one on the same point, which lets a reader
            // interpolate toward the next point without looking ahead in the list.
            var sideOffsetOfCurveAttr = shape.GetNumericAttributeInfo("SideOffsetOfCurve");
            var nextSideOffsetOfCurveAttr = shape.GetNumericAttributeInfo("NextSideOffsetOfCurve");
            var distanceTotalInPathAttr = shape.GetNumericAttributeInfo("DistanceTotalInPath");
            var nextDistanceTotalInPathAttr = shape.GetNumericAttributeInfo("NextDistanceTotalInPath");

            foreach (var geoPoint in geoPoints)
            {
                var d = new GeoPointForRefLineItem(geoPoint.LatLonPoint.Lat, geoPoint.LatLonPoint.Lon, geoPoint.LatLonPoint.Z);

                float heading = shape.GetNumericAttributeValue(geoPoint, headingAttr);
                float sideOffsetOfCurve = shape.GetNumericAttributeValue(geoPoint, sideOffsetOfCurveAttr);
                float nextSideOffsetOfCurve = shape.GetNumericAttributeValue(geoPoint, nextSideOffsetOfCurveAttr);
                float distanceTotalInPath = shape.GetNumericAttributeValue(geoPoint, distanceTotalInPathAttr);
                float nextDistanceTotalInPath = shape.GetNumericAttributeValue(geoPoint, nextDistanceTotalInPathAttr);

                d.Heading = heading;
                d.SideOffsetOfCurve = sideOffsetOfCurve;
                d.NextSideOffsetOfCurve = nextSideOffsetOfCurve;
                d.DistanceTotalInPath = distanceTotalInPath;
                d.NextDistanceTotalInPath = nextDistanceTotalInPath;

                data.Add(d);
            }

            // Convert the data to JSON and then compress the string to a blob.
            var json = JsonConvert.SerializeObject(data, Formatting.None);
            // The output carries the five guidance attributes in addition to the coordinates,
            // unlike the field blob.
            return DataOperationUtility.CompressFromString(json);
        }

    }
}
