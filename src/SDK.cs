/*
 * Implements the COM interface by turning a meeting link into SDK join parameters, authenticating
 * with a freshly generated JWT and joining under a chosen user name. All three public join methods
 * go through Join, then may go on to pick a microphone or invite a callout, and CloseMeeting
 * leaves. SDK initialization is tracked in a static flag, so every instance shares it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ZOOM_SDK_DOTNET_WRAP;

namespace SOZoomLib
{
    /// <summary>
    /// The COM class behind ISDK; drives the Zoom Meeting SDK.
    /// </summary>
    [ComVisible(true)]
    [Guid("10398AB6-29D0-4ECB-B317-5BCF99E47838")]
    [ClassInterface(ClassInterfaceType.None)]
    public class SDK : ISDK
    {
        /// <summary>
        /// Shared by every instance; once true, Initialize is skipped, and after a failed
        /// Initialize it is tried again on the next join.
        /// </summary>
        private static bool initialized;
        private CZoomSDKeDotNetWrap zoom => CZoomSDKeDotNetWrap.Instance;

        /// <summary>Joins as this machine.</summary>
        public bool JoinMeeting(string sdkKey, string sdkSecret, string url)
        {
            return this.Join(sdkKey, sdkSecret, url, Environment.MachineName);
        }

        /// <summary>Joins, then selects a microphone other than micPort.</summary>
        public bool JoinMeetingAndDontSelectMicPort(string sdkKey, string sdkSecret, string url, string micPort)
        {
            if (!this.Join(sdkKey, sdkSecret, url, Environment.MachineName))
            {
                return false;
            }
            var audio = this.zoom.GetSettingServiceWrap().GetAudioSettings();
            // Picks the first mic whose name differs from micPort: with mics USB and Line In and
            // micPort USB this gives Line In, while a list holding only micPort gives null, so the
            // method returns false.
            var mic = audio.GetMicList().FirstOrDefault(name => name != micPort);
            return mic != null && audio.SelectMic(mic) == SDKError.SDKERR_SUCCESS;
        }

        /// <summary>Joins as calloutManagerUserEmail, then calls callout in as referer.</summary>
        public bool JoinMeetingWithCallout(string sdkKey, string sdkSecret, string url, string callout, string calloutManagerUserEmail, string referer)
        {
            return this.Join(sdkKey, sdkSecret, url, calloutManagerUserEmail)
                && this.zoom.GetMeetingServiceWrap().GetMeetingPhoneHelper().InviteCallOutUser(callout, referer) == SDKError.SDKERR_SUCCESS;
        }

        /// <summary>Leaves the meeting.</summary>
        public void CloseMeeting()
        {
            this.zoom.GetMeetingServiceWrap().Leave(LeaveMeetingCmd.LEAVE_MEETING);
        }

        private bool Join(string sdkKey, string sdkSecret, string url, string userName)
        {
            // The meeting number is the last path segment: a link ending /j/85012345678 gives
            // 85012345678, while one ending /j/ leaves "j", which fails before anything is
            // initialized.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !ulong.TryParse(uri.Segments.Last().Trim('/'), out var number))
            {
                return false;
            }
            // Takes the first pwd= query pair, percent-decoded, so pwd=abc%2B123 gives abc+123;
            // without one, the join uses an empty password.
            var password = uri.Query.TrimStart('?').Split('&').Where(pair => pair.StartsWith("pwd=")).Select(pair => Uri.UnescapeDataString(pair.Substring(4))).FirstOrDefault();
            initialized = initialized || this.zoom.Initialize(new InitParam { web_domain = "https://zoom.us" }) == SDKError.SDKERR_SUCCESS;
            var join = new JoinParam4WithoutLogin { meetingNumber = number, psw = password ?? "", userName = userName };
            return initialized
                && this.zoom.GetAuthServiceWrap().SDKAuth(new AuthContext { jwt_token = new ZoomJWTGeneratorSDK(sdkKey, sdkSecret).GetToken() }) == SDKError.SDKERR_SUCCESS
                && this.zoom.GetMeetingServiceWrap().Join(new JoinParam { userType = SDKUserType.SDK_UT_WITHOUT_LOGIN, withoutloginJoin = join }) == SDKError.SDKERR_SUCCESS;
        }
    }
}
