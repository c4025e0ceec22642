/*
 * Runs the cTrader OAuth sign-in through the browser. A local listener is started, the browser
 * opens the authorization page, and the first request that reaches the listener is taken as the
 * redirect. The listener sends back a short page asking the user to return to the app. If the
 * redirect carries an "error" parameter or no "code", the method returns null; otherwise the code
 * is exchanged for a Token. The result, which may be null, is also passed to SetDataEvent.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using CTrader.Api.v2.Auth;
using Common.Logger;

namespace CTrader.Lib.v2.UI.Controls.CtAccountIdBox.Authorize;

public class WebAuthorize
{

    public event Func<Token, Task>? SetDataEvent;
    /// <summary>
    /// Static, so every instance shares one listener; a new Authorize call replaces a running
    /// listener instead of binding the port a second time.
    /// </summary>
    private static HttpListener? _httpListener;

    public async Task<Token?> Authorize()
    {
        Logger.Info(LoggerTag.CT_WebAuthorize, "Start authorize in CTrader");

        try
        {
            if (_httpListener == null || !_httpListener.IsListening)
            {
                InitHttpListener();
            }
            else if (_httpListener.IsListening)
            {
                _httpListener.Stop();
                InitHttpListener();
            }
        }
        catch (Exception)
        {
            // If the listener cannot start, the method stops it as far as possible and returns
            // null.
            try
            {
                StopListener();
                return null;
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
        }

        var app = new App(
            "YOUR_CLIENT_ID", 
            "YOUR_CLIENT_SECRET",
            "http://127.0.0.1:8585/");

        var authUri = app.GetAuthUri(Scope.Accounts, "https://openapi.ctrader.com/apps/");

        Process.Start("explorer", $"\"{authUri}\"");
        
        HttpListenerContext? context;
        try
        {
            // Waits until the redirect arrives, with no timeout of its own; an
            // HttpListenerException, such as one raised when the listener is stopped, returns null
            // without logging.
            context = await _httpListener!.GetContextAsync();
        }
        catch (HttpListenerException)
        {
            return null;
        }
        catch (Exception exception)
        {
            Logger.Error(LoggerTag.CT_WebAuthorize, exception, "Error http listener");
            StopListener();
            return null;
        }

        if (context == null)
        {
            StopListener();
            return null;
        }

        var response = context.Response;
        var messageBytes = Encoding.UTF8.GetBytes(
            "<html>" +
            "<head title='Forex Trade Copier 4'>" +
            "<meta http-equiv='refresh' content='10;url=https://tradeapp.example'>" +
            "</head>" +
            "<body>Please return to the app.</body>" +
            "</html>");
        response.ContentLength64 = messageBytes.Length;
        var responseOutput = response.OutputStream;

        // The continuation closes the stream and stops the listener; after that, the query string
        // is read from the context already captured.
        await responseOutput.WriteAsync(messageBytes, 0, messageBytes.Length).ContinueWith(
            task =>
            {
                responseOutput.Close();
                Logger.Info(LoggerTag.CT_WebAuthorize, "End get response from authorize service CTrader");
                StopListener();
            });
        
        // Only parameter names are logged, never their values.
        var queryStrings = context.Request.QueryString.AllKeys;
        Logger.Info(LoggerTag.CT_WebAuthorize, "All query strings:");
        foreach (var query in queryStrings)
        {
            Logger.Info(LoggerTag.CT_WebAuthorize, "Key: " + query);
        }
        
        if (context.Request.QueryString.Get("error") != null)
        {
            Logger.Info(LoggerTag.CT_WebAuthorize, "Error response authorize service " + string.Join(", ", context.Request.QueryString.GetValues("error") ?? Array.Empty<string>()));
            StopListener();
            return null;
        }

        if (context.Request.QueryString.Get("code") == null)
        {
            Logger.Info(LoggerTag.CT_WebAuthorize, "Error code response authorize service is null");
            StopListener();
            return null;
        }

        Token? token = null;
        try
        {
            var code = context.Request.QueryString.Get("code");
            // Trades the one-time code for tokens using the same app and redirect; an exception is
            // logged and leaves token null.
            token = await TokenFactory.GetToken(code, app, "https://openapi.ctrader.com/apps/");
            Logger.Info(LoggerTag.CT_WebAuthorize, $"Response token received: {token != null}");
        }
        catch (Exception exception)
        {
            Logger.Error(LoggerTag.CT_WebAuthorize, exception, "Failed get token");
        }
        StopListener();
        SetDataEvent?.Invoke(token!);

        return token;
    }

    private void InitHttpListener()
    {
        _httpListener = new HttpListener();
        var httpManager = _httpListener.TimeoutManager;
        httpManager.IdleConnection = TimeSpan.FromMinutes(10);
        httpManager.HeaderWait = TimeSpan.FromMinutes(10);
        _httpListener.Prefixes.Add("http://127.0.0.1:8585/");
        _httpListener.Start();
    }
    
    private void StopListener()
    {
        // Returns early unless the listener is running, so the repeated calls on the exit paths do
        // nothing after the first.
        if (_httpListener?.IsListening is not true)
        {
            return;
        }

        _httpListener?.Stop();
        _httpListener?.Abort();
    }
}
