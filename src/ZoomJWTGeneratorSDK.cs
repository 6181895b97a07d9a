/*
 * Builds an HS256-signed JWT from a JSON header and payload carrying the SDK key and Unix-second
 * timestamps, and checks a token's signature against the same secret. Header and payload are each
 * built once per instance and cached. Each GetToken call signs "header.payload" with HMAC-SHA256
 * over the UTF-8 bytes. Every segment uses URL-safe Base64 without padding.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SOZoomLib
{
    public class ZoomJWTGeneratorSDK
    {
        private string sdkKey { get; set; }
        private string sdkSecret { get; set; }

        private string _header { get; set; }
        /// <summary>
        /// Built on first read and stored in _header, so the same encoded header is reused for the
        /// life of this instance.
        /// </summary>
        private string Header => string.IsNullOrEmpty(_header) ? _header = GetHeader() : _header;

        private string _payload { get; set; }
        /// <summary>
        /// Cached like Header, so iat and exp are set at the first GetToken call, and later tokens
        /// from this instance carry the same timestamps.
        /// </summary>
        private string Payload => string.IsNullOrEmpty(_payload) ? _payload = GetPayload() : _payload;

        private UTF8Encoding encoding = new UTF8Encoding();

        public ZoomJWTGeneratorSDK(string apiKey, string apiSecret)
        {
            this.sdkKey = apiKey;
            this.sdkSecret = apiSecret;
        }

        /// <summary>
        /// Gives signed complete JWT token
        /// </summary>
        /// <returns>JWT Token</returns>
        public string GetToken()
        {
            // The signed input is the two encoded segments joined by a dot, and the signature
            // becomes the third segment.
            var message = Header + "." + Payload;
            string signature = GetHMAC256Signature(message, this.sdkSecret);
            return $"{message}.{signature}";
        }

        /// <summary>
        /// Validates generated token, Currently doesn't support encrypted token. 
        /// </summary>
        /// <param name="token"></param>
        public bool IsValidToken(string token)
        {
            try
            {
                // Exactly three dot-separated parts are required, and any other count falls
                // through to false. A null token throws inside the try and also ends in false.
                var splitToken = token.Split('.').ToList();
                if (splitToken.Count == 3)
                {
                    var message = $"{splitToken[0]}.{splitToken[1]}";
                    var signature = splitToken[2];

                    var calculatedSignature = GetHMAC256Signature(message, this.sdkSecret);

                    // Only the signature is compared, so an expired token with a matching
                    // signature still returns true.
                    return signature == calculatedSignature;
                }
            }
            catch (Exception)
            {

                //ignore    
            }

            return false;
        }
        private string GetHMAC256Signature(string message, string secret)
        {
            byte[] keyByte = encoding.GetBytes(secret);
            byte[] stringBytes = encoding.GetBytes(message);

            using (var hmacsha256 = new HMACSHA256(keyByte))
            {

                byte[] hashmessage = hmacsha256.ComputeHash(stringBytes);
                // The raw 32-byte HMAC is encoded the same URL-safe way as the header and payload,
                // so it can be compared directly with a token's third segment.
                return ByteToBase64String(hashmessage);
            }
        }

        /// <summary>
        /// Gets the header base64 string for the token
        /// </summary>
        /// <returns>base64 string of header</returns>
        private string GetHeader()
        {
            var jwtHeader = new JWTHeader()
            {
                alg = "HS256",
                typ = "JWT"
            };

            var hrSer = JsonConvert.SerializeObject(jwtHeader);

            return StringToBase64String(hrSer);
        }



        /// <summary>
        /// Gets the payload base64 string for the token
        /// </summary>
        /// <returns>Base64 String of Payload</returns>
        private string GetPayload()
        {
            // exp and tokenExp share one value two hours ahead, while iat is the current time. For
            // example, now = 1000000 gives iat 1000000 and exp 1007200.
            var exptime = GetUnixTimeStamp(2);
            var payload = new JWTPayload()
            {
                appKey = this.sdkKey,
                sdkKey = this.sdkKey,
                exp = exptime,
                tokenExp = exptime,
                iat = GetUnixTimeStamp(0),
                role = "0",
                mn = "",
            };

            var ser = JsonConvert.SerializeObject(payload);

            return StringToBase64String(ser);
        }


        /// <summary>
        /// Gets the unix timestamp which is used in payload. 
        /// </summary>
        /// <param name="hours"></param>
        /// <returns></returns>
        private long GetUnixTimeStamp(int hours = 2)
        {
            long epochTicks;

            DateTime epoch = new DateTime(1970, 1, 1);
            epochTicks = epoch.Ticks;


            var dtNow = DateTime.UtcNow;
            dtNow = dtNow.AddHours(hours);
            // Whole seconds since 1970-01-01, and integer division drops any fractional second.
            // Passing hours = 2 adds 7200 to the result.
            return (dtNow.Ticks - epochTicks) / TimeSpan.TicksPerSecond;
        }
        private string StringToBase64String(string plainText)
        {

            var plainTextBytes = encoding.GetBytes(plainText);
            return ByteToBase64String(plainTextBytes);
        }
        private string ByteToBase64String(byte[] bytes)
        {
            // Standard Base64 with '=' padding stripped, '+' replaced by '-' and '/' replaced by
            // '_'. For example, "ab+/" with padding "==" becomes "ab-_".
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private class JWTHeader
        {
            public string alg { get; set; }
            public string typ { get; set; }
        }

        /// <summary>
        /// Serialized by property name, so each property name appears as-is as a claim key in the
        /// payload JSON. role is always "0" and mn is always empty.
        /// </summary>
        private class JWTPayload
        {
            public string appKey { get; set; }

            public string sdkKey { get; set; }

            public string mn { get; set; }

            public string role { get; set; }

            public long iat { get; set; }

            public long exp { get; set; }

            public long tokenExp { get; set; }
        }
    }
}
