// Stand-in for the maker's licence server (not served): the request ClientCenter's Licence.Get sends.
namespace LicenceServer
{
    public class LicenceRequest
    {
        public int ProductId { get; set; }
        public string VatRegNo { get; set; }
        public string ForeignId { get; set; }
        // The answer the client was given for an offline activation, checked by the server.
        public string ResponseString { get; set; }
    }
}
