/*
 * Checks the text of form fields and lists of map points, returning true or false. The numeric and
 * address checks try a conversion and report any exception to App Center Crashes before returning
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Widget;
using Aid.GeoInfo;

namespace Aid.Utility
{
    public class ValidationUtils
    {
        public static bool ValidateAsEmailEditText(EditText emailEditText, int errorMessageResourceId)
        {
            bool validationResult = true;
            var textView = (TextView)emailEditText;
            string email = textView.Text;
            // Uses Android's built-in email pattern; empty text fails.
            if (!Patterns.EmailAddress.Matcher(email).Matches())
            {
                validationResult = false;
            }

            return validationResult;
        }

        public static bool ValidateAsPasswordEditText(EditText passwordEditText, int errorMessageResourceId)
        {
            bool validationResult = true;
            var textView = (TextView)passwordEditText;
            // Rejects only empty text; whitespace-only text passes.
            if (string.IsNullOrEmpty(textView.Text))
            {
                validationResult = false;
            }

            return validationResult;
        }

        public static bool ValidateAsRequiredEditText(EditText editText, int errorMessageResourceId)
        {
            bool validationResult = true;
            var textView = (TextView)editText;
            if (string.IsNullOrEmpty(textView.Text))
            {
                validationResult = false;
            }

            return validationResult;
        }

        public static bool ValidateAsFloatEditText(EditText editText, int errorMessageResourceId)
        {
            try
            {
                I18NUtility.ParseAsFloat(((TextView)editText).Text);
                return true;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return false;
            }
        }

        public static bool ValidateAsInt16EditText(EditText editText, int errorMessageResourceId)
        {
            try
            {
                // Unsigned conversion: only 0 to 65535 passes, so negative numbers, empty text and
                // text with a decimal part fail.
                Convert.ToUInt16(((TextView)editText).Text);
                return true;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return false;
            }
        }

        public static bool ValidateAsInt32EditText(EditText editText, int errorMessageResourceId)
        {
            try
            {
                // Accepts 0 to 4294967295, with the same rules as the 16-bit check.
                Convert.ToUInt32(((TextView)editText).Text);
                return true;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return false;
            }
        }

        public static bool ValidateAsIPAddressEditText(EditText editText, int errorMessageResourceId)
        {
            var ipAddress = ((TextView)editText).Text;
            // Matched exactly; any other spelling goes through IPAddress.Parse.
            if (ipAddress == "localhost")
            {
                return true;
            }
            try
            {
                // Accepts IPv4 and IPv6 literals, including the shortened IPv4 forms that
                // IPAddress.Parse allows.
                IPAddress.Parse(ipAddress);
                return true;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                return false;
            }
        }

        public static bool ValidateAsPolygon(List<LatLng> geoPoints)
        {
            // Points are compared by their string form, so at least three distinct strings are
            // needed. A null list gives false.
            return geoPoints?.Select(item => $"{item}").Distinct().ToList().Count > 2 ? true : false;
        }

        public static bool ValidateAsPolygon(List<GeoPoint> geoPoints)
        {
            // Converts each GeoPoint to a LatLng from its latitude and longitude, then reuses the
            // check above.
            return ValidateAsPolygon(geoPoints.Select(geoPoint => new LatLng(geoPoint.LatLonPoint.Lat, geoPoint.LatLonPoint.Lon)).ToList());
        }
    }
}
