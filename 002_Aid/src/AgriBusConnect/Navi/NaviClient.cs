/*
 * Updates task record metadata on the Navi service. Init stores the token and region. Each update
 * builds a fresh TaskRecordItemV2Api whose base URL has the region substituted, so changes to
 * BaseUrl, Region or AccessToken apply from the next call.
 */
using System;
using System.Collections.Generic;
using Connect.Navi.Client.Api;
using Connect.Navi.Client.Model;

namespace Aid.AgriBusConnect.Navi
{
    public class NaviClient
    {
        public const string OperationTypeKeyName = "operationType"; 
        public string BaseUrl { get; set; } = "https://svc-{region}.fieldservice.example/";
        public string AccessToken { get; set; }
        public string Region { get; set; }

        public void Init(string accessToken, string region)
        {
            this.AccessToken = accessToken;
            this.Region = region;
        }

        public RemoteTaskRecordItem UpdateTaskRecordMetaData
            (string geoInfoKey
            , string lastModifiedDateTime
            , string caption
            , string metaDataUpdatedAt
            , RemoteTaskRecordItem.OperationTypeEnum operationType
            , string name)
        {
            var properties = new Dictionary<string, string>();
            // The operation type is sent as its enum name under the "operationType" key, which is
            // the only entry in the map.
            properties.Add(OperationTypeKeyName, operationType.ToString());
            var itemApi = CreateItemApi2();
            var request = new UpdateMetaDataRequest(caption, metaDataUpdatedAt, properties, name);
            return itemApi.UpdateTaskRecordMetaDataUsingPUT(
                geoInfoKey, 
                lastModifiedDateTime, 
                request
            );
        }

        private TaskRecordItemV2Api CreateItemApi2()
        {
            var builder = new NaviApiBuilder<TaskRecordItemV2Api>();
            return builder.WithBaseUrl(CanonicalBaseUrl()).WithAccessToken(AccessToken).Build(); 
        }

        protected string CanonicalBaseUrl()
        {
            string canonicalBaseUrl = BaseUrl;
            // A BaseUrl containing "{region}" with Region "eu" gets "eu" in that spot, and a null
            // Region removes the placeholder. A BaseUrl without the placeholder is returned
            // unchanged.
            if (BaseUrl.Contains("{region}"))
            {
                canonicalBaseUrl = BaseUrl.Replace("{region}", Region);
            }
            return canonicalBaseUrl;
        }
    }
}
