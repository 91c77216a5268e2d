/*
 * Drives ProductActivator through a small subclass in both online and offline activation. The
 * online test runs a one-shot local HTTP service that records the posted body and answers 403,
 * then expects a ProductActivationException and no applied response. The offline test writes a
 * request file, reads it back to check its fields, then builds and writes a response file and
 * checks what reaches SetActivationResponse. Both tests read the subclass's fixed product id,
 * request body and captured response.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dravelin.Shared.License;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.License.Enums;
using Dravelin.Shared.Utils;
using Xunit;

namespace Dravelin.Tests.Shared
{
    public class ProductActivatorTests
    {
        private const string SerialNumber = "ABCDE-FGHIJ-KLMNO-PQRSTU";

        /// <summary>
        /// Supplies fixed values the tests assert on, and keeps whatever the base class passes to
        /// SetActivationResponse in Applied, so null there means nothing was applied.
        /// </summary>
        private class TestActivator : ProductActivator
        {
            public LicenseProtocolAskSetActivation Applied;

            protected override short ProductId { get { return 7; } }

            public override string[] Urls { get { return new string[0]; } }

            public override ILicenseInfo GetLicenseInfo() { return null; }

            protected override LicenseProtocolResponseGetActivation GetActivationRequest()
            {
                LicenseProtocolResponseGetActivation request = new LicenseProtocolResponseGetActivation();
                // The ASCII body is exactly 20 bytes and is compared back as text after the
                // request file round trip.
                request.RequestBody = Encoding.ASCII.GetBytes("REQUEST-BODY-20BYTES");
                return request;
            }

            protected override void SetActivationResponse(LicenseProtocolAskSetActivation activationResponse)
            {
                Applied = activationResponse;
            }
        }

        [Fact]
        public void OnlineActivationRefusedByTheServiceIsAProductActivationException()
        {
            // Port 0 lets the system pick a free port, and the probe is stopped so that the
            // HttpListener can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/activate/", port));
                listener.Start();
                string posted = null;
                // Serves exactly one request: it stores the posted body for the later check, then
                // refuses with 403.
                Thread service = new Thread(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        posted = reader.ReadToEnd();
                    context.Response.StatusCode = 403;
                    context.Response.Close();
                });
                service.Start();

                TestActivator activator = new TestActivator();
                ProductActivationException exception = Assert.Throws<ProductActivationException>(() =>
                    activator.ActivateViaInternet(string.Format("http://127.0.0.1:{0}/activate/", port), SerialNumber, null));

                // Waits up to five seconds so that posted is set before it is asserted on.
                service.Join(5000);
                Assert.Equal(Translator.GetString(typeof(ProductActivator).Assembly, "ME_ActivationRequestToWebServiceFailed"), exception.Message);
                // The test expects the failed HTTP call to be kept as the inner exception, beneath
                // the translated message.
                Assert.IsType<WebException>(exception.InnerException);
                Assert.StartsWith("message=", posted);
                // A refused request must not reach SetActivationResponse.
                Assert.Null(activator.Applied);
            }
        }

        [Fact]
        public void OfflineRequestFileIsWrittenAndResponseFileIsApplied()
        {
            // A fresh GUID-named folder keeps the files apart from any other run.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            TestActivator activator = new TestActivator();

            string requestFile = Path.Combine(folder, "request.areq");
            activator.CreateRequestFile(requestFile, SerialNumber);
            // Reads the file back with the same ByteConverter, so the test fails if the written
            // layout does not deserialize as a LicenseUrlActivationRequest.
            LicenseUrlActivationRequest request = (LicenseUrlActivationRequest)ByteConverter.GetObject(File.ReadAllBytes(requestFile), typeof(LicenseUrlActivationRequest));
            Assert.Equal(ActivationProtocolVersion.Current, request.Version);
            Assert.Equal(7, request.ProductId);
            Assert.Equal("REQUEST-BODY-20BYTES", Encoding.ASCII.GetString(request.RequestBody));
            Assert.Equal(SerialNumber, Encoding.ASCII.GetString(request.SerialNumber));

            LicenseUrlActivationResponse response = new LicenseUrlActivationResponse();
            response.Version = ActivationProtocolVersion.Current;
            response.License = new LicenseInformation
            {
                TrialDaysLeft = 30,
                SerialNumber = new byte[25],
                Counters = new int[8],
                Parameters = new int[8],
                CountersInitial = new int[8],
                RegisteredTo = new byte[128]
            };
            response.Signature = new byte[128];
            response.Signature[127] = 0x5A;
            string responseFile = Path.Combine(folder, "response.aresp");
            File.WriteAllBytes(responseFile, ByteConverter.GetBytes(response));

            // The response carries a zeroed serial number, so the serial seen in the applied data
            // must come from this argument.
            activator.ActivateFromResponseFile(responseFile, SerialNumber);

            Assert.Equal(LicenseServerAskCode.SetActivationResponse, activator.Applied.AskCode);
            Assert.Equal(30, activator.Applied.ActivationData.License.TrialDaysLeft);
            Assert.Equal(0x5A, activator.Applied.ActivationData.Signature[127]);
            Assert.Equal(SerialNumber, Encoding.ASCII.GetString(activator.Applied.ActivationData.SerialNumber));
            // The applied message's TotalLength must equal its own serialized size.
            Assert.Equal(ByteConverter.GetBytes(activator.Applied).Length, activator.Applied.TotalLength);
            Directory.Delete(folder, true);
        }
    }
}
