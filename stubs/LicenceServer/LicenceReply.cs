// Stand-in for the maker's licence server (not served): the server's answer to a LicenceRequest.
using System;

namespace LicenceServer
{
    public class LicenceReply
    {
        public bool Granted { get; set; }
        public int Quantity { get; set; }
        public DateTime Warranty { get; set; }
        public DateTime Expire { get; set; }
    }
}
