using System;
using System.Reflection;
using System.Windows;
using ClientCenter.Forms;
using LicenceServer;

namespace ClientCenter
{
    // The licence server's answer for a product (PId), client VAT number (CId) and firm (FId); Cacher keeps it.
    public class Licence
    {
        public int PId { get; set; }
        public string CId { get; set; }
        public string FId { get; set; }
        public int Quantity { get; set; }
        public DateTime Warranty { get; set; }
        public DateTime Expire { get; set; }

        public bool CanRun => Quantity > 0 && DateTime.Now <= Expire;

        public static Licence Get(int productId, string clientId, string foreignId, Func<string> getResponseStringAction)
        {
            var licence = new Licence { PId = productId, CId = clientId, FId = foreignId };
            var request = new LicenceRequest { ProductId = productId, VatRegNo = clientId, ForeignId = foreignId };
            LicenceReply reply;
            try
            {
                reply = LicenceClient.Ask(request);
                if (!reply.Granted && getResponseStringAction != null)
                {
                    request.ResponseString = getResponseStringAction();
                    if (!string.IsNullOrEmpty(request.ResponseString))
                        reply = LicenceClient.Ask(request);
                }
            }
            catch (ServerUnavailableException)
            {
                // Offline only: a licence the server granted before and that has not expired.
                var cached = Cacher.Get(productId, clientId, foreignId);
                return cached != null && cached.CanRun ? cached : licence;
            }
            if (reply.Granted)
            {
                licence.Quantity = reply.Quantity;
                licence.Warranty = reply.Warranty;
                licence.Expire = reply.Expire;
            }
            // A refusal replaces any cached grant and, being expired, is dropped by the save.
            Cacher.Add(licence);
            Cacher.Save();
            return licence;
        }

        // True while the warranty lasts; from `days` days before its end a window tells how long is left or that it ended.
        public bool ShowWarrantyWindow(int days, Assembly assembly)
        {
            var left = (Warranty.Date - DateTime.Today).Days;
            if (left > days) return true;
            var product = assembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly?.GetName().Name;
            MessageWindow.Show(left < 0
                    ? string.Format("Gwarancja programu {0} wygasła {1:d}. Nowe wersje programu nie są nią objęte.", product, Warranty)
                    : string.Format("Gwarancja programu {0} wygasa za {1} dni ({2:d}).", product, left, Warranty),
                "Gwarancja", MessageBoxButton.OK, left < 0 ? MessageBoxImage.Warning : MessageBoxImage.Information);
            return left >= 0;
        }
    }
}
