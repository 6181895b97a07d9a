/*
 * Declares a COM-visible interface with a fixed GUID. It joins a meeting from a key, secret and
 * URL, with variants taking a mic port or callout details, and closes the meeting.
 */
using System.Runtime.InteropServices;

namespace SOZoomLib
{
    [ComVisible(true)]
    [Guid("E36BBF07-591E-4959-97AE-D439CBA392FB")]
    public interface ISDK
    {
        bool JoinMeeting(string sdkKey, string sdkSecret, string url);
        bool JoinMeetingAndDontSelectMicPort(string sdkKey, string sdkSecret, string url, string micPort);
        bool JoinMeetingWithCallout(string sdkKey, string sdkSecret, string url, string callout, string calloutManagerUserEmail, string referer);
        void CloseMeeting();
    }
}
