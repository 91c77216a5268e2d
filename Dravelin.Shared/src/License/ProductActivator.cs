/*
 * Activates a product license by sending a binary request and applying the binary response, either
 * online or through files. Subclasses supply the product id, the current activation data through
 * GetActivationRequest, and receive the result through SetActivationResponse. ActivateViaInternet
 * converts the request, posts it and applies the reply in one call. CreateRequestFile and
 * ActivateFromResponseFile split the same flow into two steps joined by files. Requests and
 * responses travel as marshaled structures through ByteConverter, and failures reach callers as
 * ProductActivationException.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Text;
using System.Web;
using Dravelin.Shared.Utils;
using Dravelin.Shared.License.Containers;

namespace Dravelin.Shared.License
{
    public abstract class ProductActivator
    {
        /// <summary>
        /// Combined with the serial number by LicenseContainersConverter to build every outgoing
        /// request.
        /// </summary>
        protected abstract short ProductId { get; }

        public abstract string[] Urls { get; }

        public abstract ILicenseInfo GetLicenseInfo();

        /// <summary>
        /// Called first by both ActivateViaInternet and CreateRequestFile; its result is converted
        /// before it leaves this class.
        /// </summary>
        protected abstract LicenseProtocolResponseGetActivation GetActivationRequest();
        /// <summary>
        /// Receives the converted response at the end of both the online and the file-based path,
        /// and only after conversion has succeeded.
        /// </summary>
        protected abstract void SetActivationResponse(LicenseProtocolAskSetActivation activationResponse);

        /// <summary>
        /// Runs before the request stream is opened, so the settings are logged even when the
        /// connection later fails.
        /// </summary>
        private void LogWebRequest(HttpWebRequest webRequest)
        {
            StringBuilder stringDetails = new StringBuilder();

            stringDetails.AppendLine("Activation web request parameters:");
            stringDetails.AppendLine(string.Format("    Allow autoredirect: {0}", webRequest.AllowAutoRedirect));
            stringDetails.AppendLine(string.Format("    Content type: {0}", webRequest.ContentType));
            stringDetails.AppendLine(string.Format("    User agent: {0}", webRequest.UserAgent));
            stringDetails.AppendLine(string.Format("    HTTP protocol version: {0}", webRequest.ProtocolVersion));
            stringDetails.AppendLine(string.Format("    Use default credentials: {0}", webRequest.UseDefaultCredentials));
            if (webRequest.ServicePoint != null)
	        {
		        stringDetails.AppendLine(string.Format("    ServicePoint idle time: {0}", webRequest.ServicePoint.MaxIdleTime));
	        }

            // Trim drops the line break left by the last AppendLine.
            Log.Info(stringDetails.ToString().Trim());
        }

        /// <summary>
        /// Logs every response header, whatever the status, before the status code is checked.
        /// </summary>
        private void LogWebResponse(HttpWebResponse webResponse)
        {
            StringBuilder stringDetails = new StringBuilder();

            stringDetails.AppendLine("Activation web response parameters:");
            stringDetails.AppendLine(string.Format("    Status code: {0}", webResponse.StatusCode));
            stringDetails.AppendLine(string.Format("    Status description: {0}", webResponse.StatusDescription));
            stringDetails.AppendLine(string.Format("    Content type: {0}", webResponse.ContentType));
            stringDetails.AppendLine(string.Format("    Method: {0}", webResponse.Method));
            stringDetails.AppendLine(string.Format("    Is from cache: {0}", webResponse.IsFromCache));
            stringDetails.AppendLine("    Headers:");
            foreach (var key in webResponse.Headers.AllKeys)
            {
                stringDetails.AppendLine(string.Format("        {0} = {1}", key, webResponse.Headers[key]));
            }

            Log.Info(stringDetails.ToString().Trim());
        }

        /// <summary>
        /// Posts the request as a form field and decodes the reply into a response structure. Every
        /// failure inside is rethrown as a ProductActivationException with a translated message.
        /// </summary>
        private LicenseUrlActivationResponse GetActivationResponse(LicenseUrlActivationRequest activationRequest, string url, ProxySettings proxySettings)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.Method = "POST";
            webRequest.ContentType = "application/x-www-form-urlencoded";
            webRequest.UserAgent = "LicProvAgentBrowser 1.0";

            webRequest.Proxy = ProxyBuider.GetProxy(proxySettings);

            LogWebRequest(webRequest);

            byte[] bytes;
            string responseString;

            try
            {
                using (StreamWriter streamWriter = new StreamWriter(webRequest.GetRequestStream()))
                {
                    // Structure bytes become Base64 and then are URL-encoded, because Base64
                    // characters such as + / = would otherwise be misread in form data. Disposing
                    // the writer closes the request stream before GetResponse is called.
                    streamWriter.Write("message={0}", HttpUtility.UrlEncode(Convert.ToBase64String(ByteConverter.GetBytes(activationRequest))));
                }

                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    LogWebResponse(webResponse);

                    if (webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream()))
                        {
                            responseString = streamReader.ReadToEnd();

                            try
                            {
                                // The raw text is logged before decoding, so a malformed body
                                // still shows up in the log.
                                Log.InfoFormat("Raw Server activation response: {0}", responseString);
                                bytes = Convert.FromBase64String(responseString);
                            }
                            catch (FormatException exception)
                            {
                                Log.Error("Server activation response is invalid", exception);

                                throw new ProductActivationException("Web response is corrupted.");
                            }

                            // ByteConverter.GetObject copies only as many bytes as it gets, so a
                            // short body would leave part of the structure unfilled. Here it is
                            // rejected, while extra trailing bytes are ignored.
                            if (bytes.Length < System.Runtime.InteropServices.Marshal.SizeOf(typeof(LicenseUrlActivationResponse)))
                            {
                                throw new ProductActivationException("Web response is corrupted.");
                            }
                        }

                        LicenseUrlActivationResponse activationResponse = (LicenseUrlActivationResponse)ByteConverter.GetObject(bytes, typeof(LicenseUrlActivationResponse));

                        // A decoded structure from a different protocol version is refused rather
                        // than passed to the converter.
                        if (activationResponse.Version != ActivationProtocolVersion.Current)
                        {
                            throw new ProductActivationException(string.Format("Response version mismatch: {0} != {1}", activationResponse.Version, ActivationProtocolVersion.Current));
                        }

                        return activationResponse;
                    }

                    // Reached for any status other than OK that GetResponse returned without
                    // throwing.
                    Log.ErrorFormat("Server activation response is not a valid HTTP response: {0}", webResponse.StatusCode);

                    throw new ProductActivationException(string.Format("Web response status code is '{0}'.", webResponse.StatusCode));
                }
            }
            catch (WebException exception)
            {
                // Connection, timeout and error-status failures raised by HttpWebRequest land
                // here.
                Log.Error("Failed to connect to activation service", exception);

                throw new ProductActivationException(Translator.GetString("ME_ActivationRequestToWebServiceFailed"), exception);
            }
            catch (ProductActivationException exception)
            {
				// Errors thrown inside the try are wrapped again, so callers always get the
				// translated message and the specific reason as the inner exception.
				Log.Error("Got ProductActivationException", exception);
                throw new ProductActivationException(Translator.GetString("ME_ActivationRequestToWebServiceFailed"), exception);
            }
        }

        /// <summary>
        /// Writes the raw structure bytes with no Base64 or URL encoding. File errors keep their
        /// own message inside a ProductActivationException.
        /// </summary>
        private void SaveActivationRequestToFile(string file, LicenseUrlActivationRequest activationRequest)
        {
            try
            {
                File.WriteAllBytes(file, ByteConverter.GetBytes(activationRequest));
            }
            catch (IOException exception)
            {
                throw new ProductActivationException(exception.Message, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new ProductActivationException(exception.Message, exception);
            }
        }

        /// <summary>
        /// Reads the whole file and marshals it directly into a response structure.
        /// </summary>
        private LicenseUrlActivationResponse LoadActivationResponseFromFile(string file)
        {
            try
            {
                return (LicenseUrlActivationResponse)ByteConverter.GetObject(File.ReadAllBytes(file), typeof(LicenseUrlActivationResponse));
            }
            catch (IOException exception)
            {
                throw new ProductActivationException(exception.Message, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new ProductActivationException(exception.Message, exception);
            }
        }

        /// <summary>
        /// The url comes from the caller, and proxySettings are only used to build the web proxy.
        /// </summary>
        public virtual void ActivateViaInternet(string url, string serialNumber, ProxySettings proxySettings)
        {
            LicenseProtocolResponseGetActivation getActivation = this.GetActivationRequest();

            LicenseUrlActivationRequest request = LicenseContainersConverter.ConvertActivationRequest(getActivation, this.ProductId, serialNumber);
            LicenseUrlActivationResponse response = GetActivationResponse(request, url, proxySettings);

            LicenseProtocolAskSetActivation setActivation = LicenseContainersConverter.ConvertActivationResponse(response, serialNumber);

            this.SetActivationResponse(setActivation);
        }

        /// <summary>
        /// Defaults to false, which matches the empty RemoteActivation below.
        /// </summary>
        public virtual bool AllowRemoteService
        {
            get { return false; }
        }

        /// <summary>
        /// First offline step: the written file holds the same bytes that the online path would
        /// encode and post.
        /// </summary>
        public void CreateRequestFile(string file, string serialNumber)
        {
            LicenseProtocolResponseGetActivation getActivation = this.GetActivationRequest();

            LicenseUrlActivationRequest request = LicenseContainersConverter.ConvertActivationRequest(getActivation, this.ProductId, serialNumber);

            this.SaveActivationRequestToFile(file, request);
        }

        /// <summary>
        /// Second offline step: the serial number must match the one used for the request, because
        /// it is passed to the converter again.
        /// </summary>
        public void ActivateFromResponseFile(string file, string serialNumber)
        {
            LicenseUrlActivationResponse response = this.LoadActivationResponseFromFile(file);

            LicenseProtocolAskSetActivation setActivation = LicenseContainersConverter.ConvertActivationResponse(response, serialNumber);

            this.SetActivationResponse(setActivation);
        }

        /// <summary>
        /// Returns without doing anything unless a subclass overrides it.
        /// </summary>
        public virtual void RemoteActivation(string host, string serialNumber)
        {
            // By default remote activation is not supported
        }
    }
}
