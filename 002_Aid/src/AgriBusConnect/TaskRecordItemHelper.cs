/*
 * Converts a navigation task record into the Navi API save request. Scalar fields are copied one
 * for one, and each date is turned into a UTC string through UTCDateTime. The record's TSV data is
 * attached as Base64-encoded gzip produced by the record itself. The result is a new request
 * object, and the source item is not changed.
 */
using Aid.Utility;

namespace Aid.AgriBusConnect
{
	public static class TaskRecordItemHelper
	{
		public static Connect.Navi.Client.Model.SaveTaskRecordItemRequest ToSaveTaskRecordItemRequest(Aid.AgriBusNavi.TaskRecordItem item)
		{
			var request = new Connect.Navi.Client.Model.SaveTaskRecordItemRequest();

			//metadata
			request.Complete = item.Complete;
			request.CreatedDateTime = UTCDateTime.ToUTCString(item.CreatedDateTime);
			request.Description = item.Description;
			request.DeviceId = item.DeviceId;
			request.DistanceOnEnded = item.DistanceOnEnded;
			request.DistanceOnStarted = item.DistanceOnStarted;
			request.EndTime = UTCDateTime.ToUTCString(item.EndTime);
			request.FacebookUid = item.FacebookUid;
			request.FieldArea = item.FieldArea;
			request.FieldItemKey = item.FieldItemKey;
			request.FieldName = item.FieldName;
			request.ForDemo = item.ForDemo;
			request.GoogleUid = item.GoogleUid;
			request.GroupId = item.GroupId;
			// ModuleKey goes into GeoInfoKey; this is the one field copied under a different name.
			request.GeoInfoKey = item.ModuleKey;
			request.LastModifiedDateTime = UTCDateTime.ToUTCString(item.LastModifiedDateTime);
			request.OutOfFieldAreaOnEnded = item.OutOfFieldAreaOnEnded;
			request.OutOfFieldAreaOnStarted = item.OutOfFieldAreaOnStarted;
			request.OverlappedAreaOnEnded = item.OverlappedAreaOnEnded;
			request.OverlappedAreaOnStarted = item.OverlappedAreaOnStarted;
			request.StartTime = UTCDateTime.ToUTCString(item.StartTime);
			request.Status = item.Status;
			request.WorkWidthOnEnded = item.WorkWidthOnEnded;
			request.WorkedAreaOnEnded = item.WorkedAreaOnEnded;
			request.WorkWidthOnStarted = item.WorkWidthOnStarted;
			request.WorkedAreaOnStarted = item.WorkedAreaOnStarted;
			request.ShapeMinUtmPointJson = item.ShapeMinUtmPointJson;
			request.ShapeMaxUtmPointJson = item.ShapeMaxUtmPointJson;

			request.Name = item.Name;
			request.Caption = item.Caption;
			request.MetaDataUpdatedAt = UTCDateTime.ToUTCString(item.MetaDataUpdatedAt);

			// gzip
			var gzip = item.Base64EncodedGZipTSV();
			request.Base64EncordedGzipTsv = gzip;

			// When GnssSource is null, the request field is left unset rather than given a string.
			if (item.GnssSource != null)
			{
				request.GnssSource = item.GnssSource.ToString();
			}


			return request;


		}

	}
}
