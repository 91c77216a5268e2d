using System;
using System.Runtime.Serialization;

namespace Dravelin.Shared.License
{
    /// <summary>
    /// Activation failure with a message for the user; licenseErrorCode carries the server's
    /// activation error code where the failure came from the server.
    /// </summary>
    [Serializable]
    public class ProductActivationException : InvException
    {
        public int licenseErrorCode;

        public ProductActivationException(string message) : base(message) { }

        public ProductActivationException(string message, Exception innerException) : base(message, innerException) { }

        public ProductActivationException(string message, int licenseErrorCode) : base(message)
        {
            this.licenseErrorCode = licenseErrorCode;
        }

        protected ProductActivationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            licenseErrorCode = info.GetInt32("licenseErrorCode");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("licenseErrorCode", licenseErrorCode);
        }
    }
}
