using System;

namespace Dravelin.Galactica.Server.Tools
{
  /// <summary>
  /// Specifies that the element requires support of protocol.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
  sealed internal class SupportProtocolAttribute : Attribute
  {
    /// <summary>
    /// Marker only: it carries no data, so its presence on a field is the whole signal, at most
    /// once per field.
    /// </summary>
    public SupportProtocolAttribute()
    {
    }
  }
}
