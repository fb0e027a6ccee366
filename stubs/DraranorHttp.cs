// Stands in for the publisher's HTTP helper: real requests through HttpClient; the answer reaches onResponse on the main thread (Host.Post).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

public class DraranorHttp
{
    public class Response
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal Response(HttpResponseMessage message)
        {
            foreach (KeyValuePair<string, IEnumerable<string>> header in message.Headers)
            {
                headers[header.Key] = string.Join(", ", header.Value);
            }
            foreach (KeyValuePair<string, IEnumerable<string>> header in message.Content.Headers)
            {
                headers[header.Key] = string.Join(", ", header.Value);
            }
        }

        // null when the response has no such header.
        public string GetResponseHeader(string name)
        {
            string value;
            return headers.TryGetValue(name, out value) ? value : null;
        }
    }

    static readonly HttpClient client = new HttpClient();

    public Action<DraranorHttp> onResponse;
    // null on success; set when the request failed or the status was not 2xx.
    public string errorMessage;
    public byte[] bytes;
    public string text;
    public Response response;

    public static DraranorHttp Request(string method, string url)
    {
        DraranorHttp http = new DraranorHttp();
        Task.Run(() => http.Send(method, url));
        return http;
    }

    async Task Send(string method, string url)
    {
        try
        {
            using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
            using (HttpResponseMessage message = await client.SendAsync(request))
            {
                response = new Response(message);
                bytes = await message.Content.ReadAsByteArrayAsync();
                text = Encoding.UTF8.GetString(bytes);
                if (!message.IsSuccessStatusCode)
                {
                    errorMessage = (int)message.StatusCode + " " + message.ReasonPhrase;
                }
            }
        }
        catch (Exception e)
        {
            errorMessage = e.Message;
        }
        Host.Post(() =>
        {
            if (onResponse != null)
            {
                onResponse(this);
            }
        });
    }
}
