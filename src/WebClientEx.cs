/*
 * Extends WebClient so each HTTP request sends, and each response stores, cookies in one
 * container, letting cookies set by one call carry into later calls on the same client.
 */
using System;
using System.Net;

public class WebClientEx : WebClient
{
    readonly private CookieContainer container = new CookieContainer();

    public WebClientEx(CookieContainer container)
    {
        // The container passed in replaces the one created by the field initializer and is used
        // for all requests.
        this.container = container;
    }

    protected override WebRequest GetWebRequest(Uri address)
    {
        var r = base.GetWebRequest(address);
        var request = r as HttpWebRequest;
        // Requests that are not HTTP are returned without cookie handling.
        if (request != null)
        {
            request.CookieContainer = container;
        }
        return r;
    }

    protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
    {
        var response = base.GetWebResponse(request, result);
        ReadCookies(response);
        return response;
    }

    protected override WebResponse GetWebResponse(WebRequest request)
    {
        var response = base.GetWebResponse(request);
        ReadCookies(response);
        return response;
    }

    /// <summary>
    /// Both the synchronous and the asynchronous response overrides route cookies through here.
    /// </summary>
    private void ReadCookies(WebResponse r)
    {
        var response = r as HttpWebResponse;
        if (response != null)
        {
            CookieCollection cookies = response.Cookies;
            container.Add(cookies);
        }
    }
}
