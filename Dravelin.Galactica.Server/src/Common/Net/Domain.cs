/*
 * A serializable NetObject subtype that adds no members of its own.
 */
using System;

namespace Dravelin.Galactica.Server.Common.Net
{
  [Serializable]
  class Domain : NetObject
  {
  }
}
