/*
 * Exercises SDK against the stub wrapper, checking the join parameters, the microphone choice, the
 * callout and leaving through the state the stub records. The wrapper is one static instance, so
 * its recorded state carries over from call to call and from test to test.
 */
using System;
using Xunit;
using ZOOM_SDK_DOTNET_WRAP;

namespace SOZoomLib.Tests
{
    public class SDKTests
    {
        /// <summary>
        /// The password is percent-encoded: %2B decodes to +, so the join should see abc+123.
        /// </summary>
        private const string Url = "https://zoom.us/j/85012345678?pwd=abc%2B123";
        private readonly ISDK sdk = new SDK();
        private readonly CZoomSDKeDotNetWrap zoom = CZoomSDKeDotNetWrap.Instance;

        [Fact]
        public void JoinMeetingJoinsWithTheLinksNumberAndPassword()
        {
            Assert.True(this.sdk.JoinMeeting("key", "secret", Url));
            Assert.Equal(85012345678UL, this.zoom.Meeting.meetingNumber);
            Assert.Equal("abc+123", this.zoom.Meeting.psw);
            Assert.Equal(Environment.MachineName, this.zoom.Meeting.userName);
            // The stored token must verify with the same key and secret, which shows that Join
            // authenticates with a generated JWT.
            Assert.True(new ZoomJWTGeneratorSDK("key", "secret").IsValidToken(this.zoom.Token));
        }

        [Fact]
        public void JoinMeetingAndDontSelectMicPortSelectsAnotherMicrophone()
        {
            // The stub reads microphones from this variable, and excluding USB leaves Line In.
            Environment.SetEnvironmentVariable("ZOOM_MICS", "USB;Line In");
            Assert.True(this.sdk.JoinMeetingAndDontSelectMicPort("key", "secret", Url, "USB"));
            Assert.Equal("Line In", this.zoom.SelectedMic);
        }

        [Fact]
        public void JoinMeetingWithCalloutCallsTheNumberOut()
        {
            Assert.True(this.sdk.JoinMeetingWithCallout("key", "secret", Url, "5551234", "boss@example.com", "Desk"));
            Assert.Equal("boss@example.com", this.zoom.Meeting.userName);
            Assert.Equal("5551234", this.zoom.CalloutNumber);
            Assert.Equal("Desk", this.zoom.CalloutName);
        }

        [Fact]
        public void CloseMeetingLeavesAndALaterJoinJoinsAgain()
        {
            Assert.True(this.sdk.JoinMeeting("key", "secret", Url));
            this.sdk.CloseMeeting();
            Assert.False(this.zoom.InMeeting);
            Assert.True(this.sdk.JoinMeeting("key", "secret", Url));
            Assert.True(this.zoom.InMeeting);
        }

        [Fact]
        public void JoinsFailOnBadInput()
        {
            var meeting = this.zoom.Meeting;
            Assert.False(this.sdk.JoinMeeting("key", "secret", "https://zoom.us/j/"));
            // A link without a meeting number is rejected before joining, so the recorded meeting
            // stays the same object.
            Assert.Same(meeting, this.zoom.Meeting);
            Environment.SetEnvironmentVariable("ZOOM_MICS", "USB");
            // The only microphone is the excluded one, so no other can be picked.
            Assert.False(this.sdk.JoinMeetingAndDontSelectMicPort("key", "secret", Url, "USB"));
            // The join succeeds, but the stub refuses an empty callout number.
            Assert.False(this.sdk.JoinMeetingWithCallout("key", "secret", Url, "", "boss@example.com", "Desk"));
        }
    }
}
