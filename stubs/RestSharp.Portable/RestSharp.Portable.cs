// Stand-in for RestSharp.Portable (not served for net10.0): the request, response and client members
// that the generated REST clients of part 003 call, handing the work on to HttpClient.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace RestSharp.Portable
{
    public enum Method
    {
        GET,
        POST,
        PUT,
        DELETE,
    }

    public enum ParameterType
    {
        UrlSegment,
        QueryString,
        HttpHeader,
        RequestBody,
    }

    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public ParameterType Type { get; set; }
        public string ContentType { get; set; }
    }

    public interface IRestRequest
    {
        string Resource { get; }
        Method Method { get; }
        IList<Parameter> Parameters { get; }
    }

    public class RestRequest : IRestRequest
    {
        public string Resource { get; private set; }
        public Method Method { get; private set; }
        public IList<Parameter> Parameters { get; } = new List<Parameter>();

        public RestRequest(string resource, Method method)
        {
            Resource = resource;
            Method = method;
        }

        public IRestRequest AddParameter(string name, object value, ParameterType type)
        {
            Parameters.Add(new Parameter { Name = name, Value = value, Type = type });
            return this;
        }

        public IRestRequest AddParameter(string name, object value, string contentType, ParameterType type)
        {
            Parameters.Add(new Parameter { Name = name, Value = value, Type = type, ContentType = contentType });
            return this;
        }
    }

    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }
        string Content { get; }
        IDictionary<string, string> Headers { get; }
    }

    internal class RestResponse : IRestResponse
    {
        public IRestRequest Request { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string Content { get; set; }
        public byte[] RawBytes { get; set; }
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }
}

namespace RestSharp.Portable.HttpClient
{
    public class RestClient
    {
        private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient();

        public Uri BaseUrl { get; set; }
        public TimeSpan? Timeout { get; set; }

        public RestClient(string baseUrl)
        {
            BaseUrl = new Uri(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
        }

        /// <summary>
        /// Any status code comes back here as a response, and only a failed send or the timeout
        /// throws. RestSharp.Portable's client, unless IgnoreResponseStatusCode is set, throws for
        /// a status outside the success range.
        /// </summary>
        public async Task<IRestResponse> Execute(IRestRequest request)
        {
            var path = request.Resource;
            var query = new StringBuilder();
            var message = new HttpRequestMessage();
            foreach (var p in request.Parameters)
            {
                var value = p.Value?.ToString() ?? string.Empty;
                switch (p.Type)
                {
                    case ParameterType.UrlSegment:
                        path = path.Replace("{" + p.Name + "}", Uri.EscapeDataString(value));
                        break;
                    case ParameterType.QueryString:
                        query.Append(query.Length == 0 ? "?" : "&").Append(Uri.EscapeDataString(p.Name)).Append('=').Append(Uri.EscapeDataString(value));
                        break;
                    case ParameterType.HttpHeader:
                        message.Headers.TryAddWithoutValidation(p.Name, value);
                        break;
                    case ParameterType.RequestBody:
                        message.Content = new StringContent(value, Encoding.UTF8, p.ContentType ?? "application/json");
                        break;
                }
            }
            message.Method = new HttpMethod(request.Method.ToString());
            message.RequestUri = new Uri(BaseUrl, path.TrimStart('/') + query);

            using (var cancel = new System.Threading.CancellationTokenSource(Timeout ?? TimeSpan.FromSeconds(100)))
            using (var httpResponse = await Http.SendAsync(message, cancel.Token).ConfigureAwait(false))
            {
                var response = new RestResponse
                {
                    Request = request,
                    StatusCode = httpResponse.StatusCode,
                    StatusDescription = httpResponse.ReasonPhrase,
                    RawBytes = await httpResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false),
                };
                response.Content = Encoding.UTF8.GetString(response.RawBytes);
                foreach (var h in httpResponse.Headers)
                {
                    response.Headers[h.Key] = string.Join(",", h.Value);
                }
                return response;
            }
        }
    }
}
