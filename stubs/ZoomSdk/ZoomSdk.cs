// Stand-in for the Windows-only Zoom Meeting SDK .NET wrapper (zoom_sdk_dotnet_wrap.dll); on Windows the
// reference is swapped for the real DLL. Where the real SDK answers through callbacks, this does each step at once.
using System;
using System.Linq;

namespace ZOOM_SDK_DOTNET_WRAP
{
    public enum SDKError { SDKERR_SUCCESS, SDKERR_UNINITIALIZE, SDKERR_INVALID_PARAMETER, SDKERR_UNAUTHENTICATION, SDKERR_WRONG_USEAGE }
    public enum SDKUserType { SDK_UT_WITHOUT_LOGIN }
    public enum LeaveMeetingCmd { LEAVE_MEETING }
    public class InitParam { public string web_domain; }
    public class AuthContext { public string jwt_token; }
    public class JoinParam { public SDKUserType userType; public JoinParam4WithoutLogin withoutloginJoin; }
    public class JoinParam4WithoutLogin { public ulong meetingNumber; public string psw; public string userName; }

    // The SDK and all its services in one.
    public class CZoomSDKeDotNetWrap
    {
        private bool initialized;
        public static CZoomSDKeDotNetWrap Instance { get; } = new CZoomSDKeDotNetWrap();
        public string Token { get; private set; }
        public JoinParam4WithoutLogin Meeting { get; private set; }
        public bool InMeeting { get; private set; }
        public string SelectedMic { get; private set; }
        public string CalloutNumber { get; private set; }
        public string CalloutName { get; private set; }

        public CZoomSDKeDotNetWrap GetAuthServiceWrap() => this;
        public CZoomSDKeDotNetWrap GetMeetingServiceWrap() => this;
        public CZoomSDKeDotNetWrap GetMeetingPhoneHelper() => this;
        public CZoomSDKeDotNetWrap GetSettingServiceWrap() => this;
        public CZoomSDKeDotNetWrap GetAudioSettings() => this;

        public SDKError Initialize(InitParam param)
        {
            this.initialized = true;
            return SDKError.SDKERR_SUCCESS;
        }

        public SDKError SDKAuth(AuthContext context)
        {
            // This stub only checks that the token has three non-empty, dot-separated parts and
            // never verifies the signature, unlike the real SDK, which has Zoom authenticate the
            // token.
            var parts = (context.jwt_token ?? "").Split('.');
            if (!this.initialized || parts.Length != 3 || parts.Any(string.IsNullOrEmpty))
            {
                return this.initialized ? SDKError.SDKERR_INVALID_PARAMETER : SDKError.SDKERR_UNINITIALIZE;
            }
            this.Token = context.jwt_token;
            return SDKError.SDKERR_SUCCESS;
        }

        public SDKError Join(JoinParam param)
        {
            if (this.Token == null)
            {
                return SDKError.SDKERR_UNAUTHENTICATION;
            }
            this.Meeting = param.withoutloginJoin;
            this.InMeeting = true;
            return Show($"joined meeting {this.Meeting.meetingNumber} with password {this.Meeting.psw} as {this.Meeting.userName}");
        }

        public SDKError Leave(LeaveMeetingCmd cmd)
        {
            this.InMeeting = false;
            return Show($"left meeting {this.Meeting?.meetingNumber}");
        }

        public SDKError InviteCallOutUser(string number, string name)
        {
            if (!this.InMeeting || string.IsNullOrEmpty(number))
            {
                return this.InMeeting ? SDKError.SDKERR_INVALID_PARAMETER : SDKError.SDKERR_WRONG_USEAGE;
            }
            this.CalloutNumber = number;
            this.CalloutName = name;
            return Show($"calling out {number} as {name}");
        }

        /// <summary>
        /// Microphones come from the ZOOM_MICS environment variable, split at semicolons, unlike
        /// the real SDK, which lists the machine's audio devices.
        /// </summary>
        public string[] GetMicList() => (Environment.GetEnvironmentVariable("ZOOM_MICS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        public SDKError SelectMic(string name)
        {
            this.SelectedMic = name;
            return Show($"microphone {name} selected");
        }

        private static SDKError Show(string line)
        {
            Console.WriteLine("zoom: " + line);
            return SDKError.SDKERR_SUCCESS;
        }
    }
}
