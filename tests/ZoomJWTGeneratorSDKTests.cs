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
            var parts = token.Split('.');
            Assert.Equal(3, parts.Length);
            Assert.All(parts, part => Assert.Matches("^[A-Za-z0-9_-]+$", part));
            var header = JObject.Parse(Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[0])));
            Assert.Equal("HS256", (string)header["alg"]);
            Assert.Equal("JWT", (string)header["typ"]);
            var payload = JObject.Parse(Encoding.UTF8.GetString(Base64Url.DecodeFromChars(parts[1])));
            Assert.Equal("key", (string)payload["appKey"]);
            Assert.Equal("key", (string)payload["sdkKey"]);
            Assert.Equal("0", (string)payload["role"]);
            Assert.Equal("", (string)payload["mn"]);
            var iat = (long)payload["iat"];
            Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - iat, 0, 5);
            Assert.Equal(iat + 7200, (long)payload["exp"]);
            Assert.Equal(iat + 7200, (long)payload["tokenExp"]);
            var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes("secret"), Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]));
            Assert.Equal(Base64Url.EncodeToString(signature), parts[2]);
            Assert.Equal(token, generator.GetToken());
        }

        [Fact]
        public void IsValidTokenChecksTheSignature()
        {
            var validator = new ZoomJWTGeneratorSDK("key", "secret");
            var token = new ZoomJWTGeneratorSDK("other key", "secret").GetToken();
            var parts = token.Split('.');
            var changedPayload = Base64Url.EncodeToString(Encoding.UTF8.GetBytes("{\"role\":\"1\"}"));
            Assert.True(validator.IsValidToken(token));
            Assert.False(validator.IsValidToken(new ZoomJWTGeneratorSDK("key", "other secret").GetToken()));
            Assert.False(validator.IsValidToken($"{parts[0]}.{changedPayload}.{parts[2]}"));
            Assert.False(validator.IsValidToken($"{parts[0]}.{parts[1]}"));
            Assert.False(validator.IsValidToken(token + ".x"));
            Assert.False(validator.IsValidToken(null));
        }
    }
}
