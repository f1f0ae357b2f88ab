using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuariTor.Net
{
    /// <summary>
    /// Fills the empty "Authorization: Bearer" header of a request with the signed-in user's
    /// token, and sends "UnauthorizedEvent" on the main thread when the server answers 401.
    /// Requests without that header go out as they are.
    /// </summary>
    public class AuthenticatedHttpClientHandler : HttpClientHandler
    {
        private readonly Func<Task<string>> _getToken;

        public AuthenticatedHttpClientHandler(Func<Task<string>> getToken)
        {
            _getToken = getToken;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var auth = request.Headers.Authorization;
            if (auth != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(auth.Scheme, await _getToken());
            }

            var response = await base.SendAsync(request, cancellationToken);

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, "UnauthorizedEvent"));
            }

            return response;
        }
    }
}
