// Stand-in for the iDoklad SDK (IdokladSdk): ApiContext – base address, client-credentials token, HTTP + JSON calls. Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using IdokladSdk.Clients.Auth;
using IdokladSdk.Exceptions;
using IdokladSdk.Model.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IdokladSdk
{
    public class ApiContext
    {
        /// <summary>Address of the iDoklad service; token at {BaseUrl}/identity/server/connect/token, API at {BaseUrl}/developer/api/v2/.</summary>
        public static string BaseUrl { get; set; } = "https://app.idoklad.cz";

        public ClientCredentialAuth Credentials { get; }
        public Token Token { get; private set; }
        public string AppName { get; set; }

        /// <summary>Gets a token by the client-credentials grant; a refused one throws System.Security.Authentication.AuthenticationException.</summary>
        public ApiContext(ClientCredentialAuth credentials)
        {
            Credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
            Token = RequestToken();
        }

        private static string Root => (BaseUrl ?? "").TrimEnd('/');

        private Token RequestToken()
        {
            string form = "grant_type=client_credentials"
                + "&client_id=" + Uri.EscapeDataString(Credentials.ClientId ?? "")
                + "&client_secret=" + Uri.EscapeDataString(Credentials.ClientSecret ?? "")
                + "&scope=idoklad_api";
            var (status, body) = Send("POST", Root + "/identity/server/connect/token", "application/x-www-form-urlencoded", form, null);
            if (status == 400 || status == 401)
            {
                string msg = body;
                try
                {
                    var j = JObject.Parse(body);
                    msg = (string)j["error_description"] ?? (string)j["error"] ?? (string)j["Message"] ?? body;
                }
                catch (JsonException) { }
                throw new System.Security.Authentication.AuthenticationException(msg);
            }
            if (status < 200 || status > 299)
                throw new IdokladApiException(status, ErrorMessage(status, body));
            var token = JsonConvert.DeserializeObject<Token>(body);
            if (token == null || string.IsNullOrEmpty(token.AccessToken))
                throw new System.Security.Authentication.AuthenticationException("No access token in the reply.");
            return token;
        }

        /// <summary>Calls {BaseUrl}/developer/api/v2/{path} with the bearer token; JSON in and out. HTTP errors throw IdokladApiException with the server's Message.</summary>
        internal T Call<T>(string method, string path, object data)
        {
            string json = data == null ? null : JsonConvert.SerializeObject(data);
            var (status, body) = Send(method, Root + "/developer/api/v2/" + path, "application/json", json, Token.AccessToken);
            if (status < 200 || status > 299)
                throw new IdokladApiException(status, ErrorMessage(status, body));
            return JsonConvert.DeserializeObject<T>(body);
        }

        private static string ErrorMessage(int status, string body)
        {
            try
            {
                var err = JsonConvert.DeserializeObject<ApiErrorResponse>(body);
                if (!string.IsNullOrEmpty(err?.Message)) return err.Message;
            }
            catch (JsonException) { }
            return string.IsNullOrEmpty(body) ? "HTTP " + status : body;
        }

        private (int, string) Send(string method, string url, string contentType, string content, string bearer)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            req.Accept = "application/json";
            if (!string.IsNullOrEmpty(AppName)) req.UserAgent = AppName;
            if (bearer != null) req.Headers[HttpRequestHeader.Authorization] = "Bearer " + bearer;
            if (content != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(content);
                req.ContentType = contentType + "; charset=utf-8";
                req.ContentLength = data.Length;
                using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException ex) when (ex.Response is HttpWebResponse r) { resp = r; }
            using (resp)
            using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return ((int)resp.StatusCode, reader.ReadToEnd());
        }
    }
}
