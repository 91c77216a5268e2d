/*
 * Implements the product activation hooks by forwarding each request to the server object reached
 * through RemotingHelper. The activation calls catch GalacticaActivationException, log it, and
 * rethrow it as ProductActivationException. That exception's message is the translated string
 * whose key is "ActivationErrorCode_" plus the error code. Only ActivateViaInternet also passes
 * the numeric code on. GetLicenseInfo lets the server exception through unchanged.
 */
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Shared.License.Containers;
using Dravelin.Shared.License;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Licensing;
namespace Dravelin.Galactica.Client
{
	/// <summary>
	/// Summary description for ProductActivator.
	/// </summary>
	 
	internal class GalacticaActivator : ProductActivator
	{
		/// <summary>
		/// Activation endpoints exposed through Urls; the getter returns this same static array
		/// instance on every call, so any change to its elements is seen by all callers.
		/// </summary>
		private static readonly string[] urls = 
			{
				"http://activation.example/trial/serial_gala.do", 
				"http://activation.example/vcstore/serial_gala.do", 
				"http://activation.example/store/serial_gala.do"
			};

		protected override short ProductId
		{
			get 
			{
				return 3;
			}
		}

		public override string[] Urls
		{
			get
			{
				return urls;
			}
		}
		
		public override void ActivateViaInternet( string url, string serialNumber, ProxySettings proxySettings )
		{
			try
			{
				RemotingHelper.Instance().Server.ActivateProduct( url, serialNumber, proxySettings );
			}
			catch ( GalacticaActivationException ex )
			{	
				Shared.Utils.Log.Error( ex );
				
				throw new ProductActivationException( Shared.Utils.Translator.GetString( "ActivationErrorCode_" + ex.ErrorCode ), (int)ex.ErrorCode );
			}
		}

		public override ILicenseInfo GetLicenseInfo()
		{
			try
			{
				return RemotingHelper.Instance().Server.GetLicenseInformation();
			}
			catch ( GalacticaActivationException )
			{
				// The bare throw keeps the original stack trace, so callers of GetLicenseInfo
				// receive the server exception itself, not a ProductActivationException as the
				// other methods produce.
				throw;
			}
		}

		protected override LicenseProtocolResponseGetActivation GetActivationRequest()
		{
			try
			{
				return RemotingHelper.Instance().Server.GetActivationRawData();
			}
			catch ( GalacticaActivationException ex )
			{	
				Shared.Utils.Log.Error( ex );
				
				throw new ProductActivationException( Shared.Utils.Translator.GetString( "ActivationErrorCode_" + ex.ErrorCode ) );
			}
		}

		protected override void SetActivationResponse( LicenseProtocolAskSetActivation activationResponse )
		{
			try
			{
				RemotingHelper.Instance().Server.ActivateProduct( activationResponse );
			}
			catch ( GalacticaActivationException ex )
			{	
				Shared.Utils.Log.Error( ex );
				
				throw new ProductActivationException( Shared.Utils.Translator.GetString( "ActivationErrorCode_" + ex.ErrorCode ) );
			}
		}

		public override bool AllowRemoteService
		{
			get
			{
				// Always true, so this activator reports remote-service activation as available.
				return true;
			}
		}

		public override void RemoteActivation( string host, string serialNumber )
		{
			try
			{
				RemotingHelper.Instance().Server.ActivateProduct( host, serialNumber );
			}
			catch ( GalacticaActivationException ex )
			{	
				Shared.Utils.Log.Error( ex );
				
				throw new ProductActivationException( Shared.Utils.Translator.GetString( "ActivationErrorCode_" + ex.ErrorCode ) );
			}
		}

	}
}
