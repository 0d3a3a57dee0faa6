// Stand-in for the maker's licence server (not served): what a client reports when the server cannot be reached.
using System;

namespace LicenceServer
{
    public class ServerUnavailableException : Exception
    {
    }
}
