/*
 * Builds an HS256-signed JWT whose payload holds the given machine code under "id" and the current
 * Unix time in seconds under "iat", signed with the class's fixed key.
 */
using System;
using System.Collections.Generic;
using JWT;
using JWT.Algorithms;
using JWT.Serializers;

namespace RennoDor
{
    /// <summary>
    /// 生成机器码的 JWT (HS256)
    /// </summary>
    public class JWTHelper
    {
        private static string secret = "CHANGEME";

        public static string encode(string machineCode)
        {
            // Convert.ToInt64 rounds the fractional seconds instead of truncating them.
            Dictionary<string, object> payload = new Dictionary<string, object>
            {
                {"id", machineCode},
                {"iat", Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds)}
            };
            IJwtEncoder encoder = new JwtEncoder(new HMACSHA256Algorithm(), new JsonNetSerializer(), new JwtBase64UrlEncoder());
            return encoder.Encode(payload, secret);
        }
    }
}
