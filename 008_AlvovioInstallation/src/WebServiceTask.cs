/*
 * Gives serial and asynchronous tasks a SOAP proxy of type T. Each constructor builds it through
 * WebServiceFactory.Create from the given root URL, so the URL, credentials and timeout are fixed
 * before any task method runs, and subclasses cannot replace it.
 */
using Alvovio.Installation.NSConfiguration.Tasks;
using System.Web.Services.Protocols;

namespace Alvovio.Installation
{
  internal abstract class WebServiceTaskSerial<T> :
    SerialTask where T : SoapHttpClientProtocol
  {
    protected WebServiceTaskSerial(string webServiceUrl)
    {
      BaseWebService = WebServiceFactory.Create<T>(webServiceUrl);
    }

    protected T BaseWebService { get; private set; }
  }

  internal abstract class WebServiceTaskAsync<T> :
    AsyncTask where T : SoapHttpClientProtocol
  {
    protected WebServiceTaskAsync(string webServiceUrl)
    {
      BaseWebService = WebServiceFactory.Create<T>(webServiceUrl);
    }

    protected T BaseWebService { get; private set; }
  }
}
