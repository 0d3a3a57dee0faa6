/*
 * One saved company connection, serialized inside LocalSettings, holding an encrypted password and
 * a provider type name from which the provider Type is resolved.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Worm.Ui.Core;

namespace Worm.Ui.Usability
{
    [Serializable]
    public class SettingItem
    {
        private string _name;
        private Type _providerType;

        public string Name
        {
            // Without an explicit name the database name is used. Because the serializer reads
            // this getter, that fallback is also saved as the name.
            get { return _name ?? Database; }
            set { _name = value; }
        }

        public string Server { get; set; }
        public string Database { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string ProviderName { get; set; }

        [XmlIgnore]
        public Type ProviderType
        {
            get
            {
                // Resolved once and cached: an empty ProviderName picks the first available
                // provider, otherwise a FullName match among them, else TypeResolver. Later
                // changes to ProviderName are not picked up.
                return _providerType ??
                       (_providerType =
                        string.IsNullOrEmpty(ProviderName)
                            ? WormUiModule.AvaliableProviders.First()
                            : WormUiModule.AvaliableProviders.FirstOrDefault(
                                  prt => prt.FullName == ProviderName) ??
                              TypeResolver.ResolveType(ProviderName));
            }
            set
            {
                _providerType = value;
                ProviderName = TypeResolver.ResolveName(_providerType);
            }
        }

        /// <summary>
        /// Password always holds Crypter output; GetPassword reverses it when building the
        /// provider.
        /// </summary>
        internal void SetPassword(string password)
        {
            this.Password = Crypter.Encrypt(password, true);
        }

        internal string GetPassword()
        {
            return Crypter.Decrypt(this.Password, true);
        }
    }
}
