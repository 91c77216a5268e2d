using System.Text;
using System.Runtime;
using System.Runtime.Remoting;
using System.Reflection;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Dravelin.Galactica.Server.Remoting;
using Dravelin.Shared;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Helpers {
	/// <summary>
	/// Helper class for Remoting purposes.
	/// </summary>
	internal class RemotingHelper {
		/// <summary>
		/// Singleton implementation
		/// </summary>
		private static RemotingHelper helper;
		private Galactica.Server.Remoting.RemotingGalacticaServer galacticaServer;

		/// <summary>
		/// Using a Singleton pattern, constructor is private in order to
		/// make sure that the Remoting hierarchy is created just
		/// once for the execution of the application.
		/// </summary>
		private RemotingHelper() {
			//Connect to the Galactica Server
			try {
                // The path is built from the executable directory and entry assembly name, so the
                // file read is the running program's own config file.
                string configFile = Path.Combine(InvApplication.ExecutableDirectory, Assembly.GetEntryAssembly().GetName().Name + ".exe.config");
                // Configure loads the channels and well-known types from that file, so the new
                // below resolves to a remote proxy rather than a local object.
                RemotingConfiguration.Configure(configFile, true);
				galacticaServer = new Galactica.Server.Remoting.RemotingGalacticaServer();
			} catch (SocketException socketexception) {
                // A SocketException here surfaces as a RemotingServerException with a translated
                // message, keeping the original as inner exception.
                throw new RemotingServerException(Translator.GetString("Error_ServerUnavailable"), socketexception);
			}
		}

		/// <summary>
		/// Static method to get the Singleton instance for the RemotingHelper
		/// </summary>
		/// <returns>The Singleton instance</returns>
		public static RemotingHelper Instance() {
			// The check is not locked, so two threads calling at once could each create an
			// instance and configure remoting twice.
			if (helper == null) {
				helper = new RemotingHelper();
			}
			return helper;
		}

		/// <summary>
		/// Getter for the server (with connection to the remote Galactica Managed Server)
		/// </summary>
		public Galactica.Server.Remoting.RemotingGalacticaServer Server { get { return galacticaServer; } }
	}
}
