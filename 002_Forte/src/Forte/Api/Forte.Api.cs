/*
 * Declares message severity flags; distinct bits combine, so Error | Info equals 0x05.
 */
using System;

namespace Forte.Api
{
   [Flags]
   public enum MessageType
   {
      Error = 0x01,
      Warning = 0x02,
      Info = 0x04
   }
}
