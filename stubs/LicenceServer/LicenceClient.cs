// Stand-in for the maker's licence server (not served): no server holds a licence here, so every request is refused.
using System;

namespace LicenceServer
{
    public static class LicenceClient
    {
        public static LicenceReply Ask(LicenceRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            return new LicenceReply { Granted = false };
        }
    }
}
