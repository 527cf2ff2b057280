/*
 * Helpers for the Connect layer: a credential hash built from an email plus the app id and secret,
 * the retention cutoff time for a plan, the Android device id, and checks on form fields that put
 * an error message on the field when its input fails. Each method is static and keeps no state.
 * The cutoff method is what the task record sync calls to decide which records are in range.
 */
using Android.Content;
using Android.Content.Res;
using Android.Provider;
using Android.Util;
using Android.Widget;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

using Aid.AgriBusNavi;
using Aid.AgriBusNavi.Sync;

namespace Aid.AgriBusConnect
{
    public class ConnectUtils
    {
        /// <summary>
        /// Joins the email, AppId and AppSecret, lowercases the result and sorts its characters
        /// before hashing, so only which characters occur and how often they occur counts, not
        /// their order. For example, "Ba" and "ab" both become "ab" and give the same hash.
        /// </summary>
        public static string GetSecretHash(string email)
        {
            string secretText = email + ConnectSettings.AppId + ConnectSettings.AppSecret;
            secretText = secretText.ToLower();
            char[] charArray = secretText.ToCharArray();
            Array.Sort(charArray);
            string secretString = new string(charArray);
            return MD5Hex(secretString);
        }

        public static string MD5Hex(string seed)
        {
            MD5 md5 = MD5.Create();
            byte[] bytes = Encoding.UTF8.GetBytes(seed);
            byte[] hash = md5.ComputeHash(bytes);
            md5.Clear();
            // BitConverter gives uppercase pairs joined by dashes, such as "0A-1B-…". Lowercasing
            // it and dropping the dashes leaves 32 lowercase hex characters.
            return BitConverter.ToString(hash).ToLower().Replace("-", "");
        }

        /// <summary>
        /// Any plan other than Free uses the standard period. Free is 2*24 = 48 hours and the rest
        /// are 1.5*365*24 = 13140 hours, counted back from local DateTime.Now. For example, a Free
        /// plan at 10:00 on day 3 gives 10:00 on day 1.
        /// </summary>
        public static DateTime GetStartTimeForTaskRecordRetentionBy(PlanEnum plan)
        {
            int hoursForPlan = ConnectSettings.HoursForTaskRecordRetentionPeriodForFreePlan;
            if (plan != PlanEnum.Free) hoursForPlan = ConnectSettings.HoursForTaskRecordRetentionPeriodForStandardPlan;
            return DateTime.Now.AddHours(hoursForPlan * -1);
        }

        internal static string GetDeviceId(Context context)
        {
            return Settings.Secure.GetString(context.ApplicationContext.ContentResolver, Settings.Secure.AndroidId);
        }

        public static bool ValidateAsEmailEditText(EditText emailEditText)
        {
            bool result = true;
            string text = emailEditText.Text;
            // Uses Android's built-in email pattern. On failure the method returns false and also
            // sets the field's Error text, which the password and required checks below do in the
            // same way.
            if (!Patterns.EmailAddress.Matcher(text).Matches())
            {
                result = false;
                emailEditText.Error = emailEditText.Resources.GetText(Resource.String.ValidationBadEmail);
            }
            return result;
        }

        public static bool ValidateAsPasswordEditText(EditText passwordEditText)
        {
            bool result = true;
            string text = passwordEditText.Text;
            if (string.IsNullOrEmpty(text))
            {
                result = false;
                passwordEditText.Error = passwordEditText.Resources.GetText(Resource.String.ValidationInvalidPassword);
            }
            return result;
        }

        public static bool ValidateAsStrongPasswordEditText(EditText passwordEditText)
        {
            bool result = true;
            string text = passwordEditText.Text;
            if (string.IsNullOrEmpty(text))
            {
                result = false;
                passwordEditText.Error = passwordEditText.Resources.GetText(Resource.String.ValidationInvalidPassword);
            }
            else
            {
                // 1文字以上の英大文字 1文字以上の英小文字 1文字以上の数字を含む8文字以上の半角文字列
                string pattern = @"^(?=.*?[a-z])(?=.*?[A-Z])(?=.*?\d)[a-zA-Z!-/:-@\[-~\d]{8,}$";
                result = Regex.IsMatch(text, pattern);
                if (result == false)
                {
                    passwordEditText.Error = passwordEditText.Resources.GetText(Resource.String.ValidationIncorrectPassword);
                }
            }
            return result;
        }

        /// <summary>
        /// errorMessageResourcePointer is the string resource id shown when the field is empty.
        /// </summary>
        public static bool ValidateAsRequiredEditText(EditText editText, int errorMessageResourcePointer)
        {
            bool result = true;
            string text = editText.Text;
            if (string.IsNullOrEmpty(text))
            {
                result = false;
                editText.Error = editText.Resources.GetText(errorMessageResourcePointer);
            }
            return result;
        }

    }

    // Cognitoのアカウント種別と表示名の変換
    public static class PlanName
    {
        /// <summary>
        /// Only Free and Standard have display names. Any other value returns an empty string.
        /// </summary>
        public static string GetFrom(PlanEnum plan , Context context)
        {
            switch (plan)
            {
                case PlanEnum.Free:
                    return context.GetString(Resource.String.FreePlanDisplayName);

                case PlanEnum.Standard:
                    return context.GetString(Resource.String.StandardPlanDisplayName);
            }
            return "";
        }
    }
}
