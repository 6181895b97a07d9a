/*
 * Checks the generator's token format, claims and HMAC-SHA256 signature by decoding the token
 * independently, and checks which tokens validation accepts.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace SOZoomLib.Tests
{
    public class ZoomJWTGeneratorSDKTests
    {
        [Fact]
        public void GetTokenSignsHeaderAndPayload()
        {
            var generator = new ZoomJWTGeneratorSDK("key", "secret");
            var token = generator.GetToken();
            Assert.Matches(@"^[\w-]+\.[\w-]+\.[\w-]+$", token);
            var parts = token.Split('.');
            Assert.Equal("{\"alg\":\"HS256\",\"typ\":\"JWT\"}", Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[0])));
            var payload = JObject.Parse(Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[1])));
            var iat = (long)payload["iat"];
            // iat is the generation time in Unix seconds, which may be up to five seconds behind
            // now.
            Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - iat, 0, 5);
            // Both exp and tokenExp fall two hours (7200 seconds) after iat; mn is empty and role
            // is "0".
            var expected = new { appKey = "key", sdkKey = "key", mn = "", role = "0", iat, exp = iat + 7200, tokenExp = iat + 7200 };
            Assert.True(JToken.DeepEquals(JObject.FromObject(expected), payload));
            // Recomputes the signature over the first two sections joined by a dot, keyed with the
            // UTF-8 bytes of the secret.
            var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes("secret"), Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]));
            Assert.Equal(Base64Url.EncodeToString(signature), parts[2]);
            Assert.Equal(token, generator.GetToken());
        }

        [Fact]
        public void IsValidTokenChecksTheSignature()
        {
            var validator = new ZoomJWTGeneratorSDK("key", "secret");
            // Made with a different key but the same secret, yet it is expected to pass, while a
            // token with a different secret fails.
            var token = new ZoomJWTGeneratorSDK("other key", "secret").GetToken();
            var parts = token.Split('.');
            Assert.True(validator.IsValidToken(token));
            Assert.False(validator.IsValidToken(new ZoomJWTGeneratorSDK("key", "other secret").GetToken()));
            // A token missing its signature part, and a null token, both give false rather than
            // throwing.
            Assert.False(validator.IsValidToken($"{parts[0]}.{parts[1]}"));
            Assert.False(validator.IsValidToken(null));
        }
    }
}
