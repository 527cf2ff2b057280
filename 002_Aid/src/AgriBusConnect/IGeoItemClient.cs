using System.Collections.Generic;
using Connect.Manager.Client.Model;

namespace Aid.AgriBusConnect
{
    /// <summary>
    /// Nearby geo item searches around a point; AgriBusNaviApiClient supplies a default radius of
    /// 3000 meters before calling these methods.
    /// </summary>
    public interface IGeoItemClient
    {
        /// <summary>
        /// Retrieves <see cref="AgriBusNaviField"/> around the specified position.
        /// </summary>
        /// <param name="accessToken">Access token for authentication.</param>
        /// <param name="lat">Latitude of the target location.</param>
        /// <param name="lon">Longitude of the target location.</param>
        /// <param name="radius">Search radius in meters.</param>
        /// <param name="includeFollowee">Indicates whether nearby followee's <see cref="AgriBusNaviField"/> metadata should be included.</param>
        /// <returns>List of <see cref="AgriBusNaviField"/> around the specified position.</returns>
        List<AgriBusNaviField> GetAroundFields(string accessToken, double lat, double lon, int radius, bool includeFollowee);

        /// <summary>
        /// Retrieves <see cref="AgriBusNaviRefLine"/> around the specified position.
        /// </summary>
        /// <param name="accessToken">Access token for authentication.</param>
        /// <param name="lat">Latitude of the target location.</param>
        /// <param name="lon">Longitude of the target location.</param>
        /// <param name="radius">Search radius in meters.</param>
        /// <param name="includeFollowee">Indicates whether nearby followee's <see cref="AgriBusNaviRefLine"/> metadata should be included.</param>
        /// <returns>List of <see cref="AgriBusNaviRefLine"/> around the specified position.</returns>
        List<AgriBusNaviRefLine> GetAroundRefLines(string accessToken, double lat, double lon, int radius, bool includeFollowee);
    }
}
