/*
 * Holds the choices made in the activation wizard. Local service and online activation start as
 * true, while service location and serial number stay null until they are set.
 */
using System.ComponentModel;
using Dravelin.Shared.Utils;
using Dravelin.Shared.Forms;

namespace Dravelin.Shared.License.Wizard
{
    internal class ActivationSettings
    {
        private bool localService = true;
        public bool LocalService
        {
            get { return this.localService; }
            set { this.localService = value; }
        }

        private string serviceLocation;
        public string ServiceLocation
        {
            get { return this.serviceLocation; }
            set { this.serviceLocation = value; }
        }

        private bool onlineActivation = true;
        public bool OnlineActivation
        {
            get { return this.onlineActivation; }
            set { this.onlineActivation = value; }
        }

        private string serialNumber;
        public string SerialNumber
        {
            get { return this.serialNumber; }
            set { this.serialNumber = value; }
        }

    }
}
