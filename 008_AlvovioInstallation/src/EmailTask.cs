/*
 * Pushes the mail settings to the NS configuration service in one asynchronous round trip. The
 * constructor only stores the values. StartAsync begins ConfigureEmail with them and hands over
 * the base task's callback. EndAsyncImpl later completes the call with the IAsyncResult that
 * callback received.
 */
using Brareza.NS.Installation;
using System;

namespace Alvovio.Installation
{
  /// <summary>
  /// Sets the NS mail settings (SMTP server, port, account, sender and administrator addresses)
  /// through the configuration service; SSL goes as the EnableSsl parameter.
  /// </summary>
  internal class EmailTask : WebServiceTaskAsync<NSConfigurationWebServiceProxy>
  {
    private readonly string _server;
    private readonly int _port;
    private readonly string _fromAddress;
    private readonly string _toAddress;
    private readonly InstallationCredential _credential;
    private readonly bool _enableSsl;

    public EmailTask(string webServiceRootUrl, string server, int port, string fromAddress, string toAddress, InstallationCredential credential, bool enableSsl)
      : base(webServiceRootUrl)
    {
      this._server = server;
      this._port = port;
      this._fromAddress = fromAddress;
      this._toAddress = toAddress;
      this._credential = credential;
      this._enableSsl = enableSsl;
    }

    public override string TaskDescription
    {
      get
      {
        return UIStrings.NS_Email_Configuration;
      }
    }

    protected override void StartAsync(AsyncCallback callback)
    {
      // ConfigureEmail has no SSL argument, so the flag travels as a name/value pair whose text is
      // "True" or "False".
      StringPair[] parameters = { new StringPair { First = "EnableSsl", Second = this._enableSsl.ToString() } };
      // The state object is null, so nothing but the callback links the completion back to this
      // task.
      base.BaseWebService.BeginConfigureEmail(this._server, this._port, this._credential, this._fromAddress, this._toAddress, parameters, callback, null);
    }

    protected override void EndAsyncImpl(IAsyncResult result)
    {
      base.BaseWebService.EndConfigureEmail(result);
    }
  }
}
