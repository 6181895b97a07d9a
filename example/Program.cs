// Plays the COM client: calls the library through ISDK.
using SOZoomLib;
using System;

// Runs the command named by the first argument and prints its result: a JWT, a token check, or
// whether a meeting join succeeded.
ISDK sdk = new SDK();
Console.WriteLine(args[0] switch
{
    "token" => new ZoomJWTGeneratorSDK(args[1], args[2]).GetToken(),
    "check" => new ZoomJWTGeneratorSDK(args[1], args[2]).IsValidToken(args[3]),
    "join" => sdk.JoinMeeting(args[1], args[2], args[3]),
    "join-mic" => sdk.JoinMeetingAndDontSelectMicPort(args[1], args[2], args[3], args[4]),
    _ => sdk.JoinMeetingWithCallout(args[1], args[2], args[3], args[4], args[5], args[6]),
});
// Only the meeting commands leave the meeting afterward.
if (args[0] != "token" && args[0] != "check")
{
    sdk.CloseMeeting();
}
