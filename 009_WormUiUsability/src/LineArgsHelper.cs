/*
 * Command-line start-up helpers. They select the database connection from saved settings and parse
 * options with Mono.Options. A parse error or a help request prints usage to standard error and
 * ends the process.
 */
using System;
using System.Linq;
using System.Reflection;
using Mono.Options;

namespace Worm.Ui.Usability
{
    public static class LineArgsHelper
    {
        /// <summary>
        /// With exactly one saved company, that company is used whatever firmName is; otherwise
        /// firmName must match an item's Name. Errors are collected in the Result instead of
        /// thrown, so one call can add both the missing-name and the not-found error.
        /// </summary>
        public static Result SetDbProvider(string firmName)
        {
            var res = new Result();

            var localSettings = LocalSettings.Load();
            var localItems = localSettings.Items;

            SettingItem item;
            if (localItems.Count == 1)
            {
                item = localItems.First();
            }
            else
            {
                if (string.IsNullOrEmpty(firmName))
                {
                    res.AddError("Błąd: Musisz podać firmę (/f):");
                }
                item = localItems.FirstOrDefault(it => it.Name == firmName);
            }

            if (item == null)
            {
                res.AddError("Błąd: brak firmy '" + firmName + "' w ustawienach");
            }
            else
            {
                var provider =
                    Activator.CreateInstance(item.ProviderType, item.Server, item.Database, item.User,
                                             item.GetPassword()) as Provider.DbProvider;
                // The provider is installed on Factory before the connection check, and
                // ChangeProvider is called only when the check succeeds.
                Factory.Provider = provider;
                var checkConnectionResult = Factory.Provider.CheckConnection();
                if (checkConnectionResult.Fail)
                    res.AddError(string.Format("Błąd: błędne ustawienia dostępu do bazy danych\r\n{0}",
                                               checkConnectionResult));
                else
                    Factory.ChangeProvider(Factory.Provider);
            }

            return res;
        }

        /// <summary>
        /// Exits with code -1 after printing, so no caller continues past it.
        /// </summary>
        public static void ShowArgsHelp(string message, OptionSet optionSet = null)
        {
            Console.Error.WriteLine("\n" + message);

            if (optionSet != null)
            {
                optionSet.WriteOptionDescriptions(Console.Error);
            }
            
            Environment.Exit(-1);
        }

        /// <summary>
        /// A parse error or a help request never returns, because ShowArgsHelp exits the process. Whether
        /// help was requested is read after the parse, which sets it.
        /// </summary>
        public static void TryParse(OptionSet optionSet, string[] args, Func<bool> showHelp)
        {
            try
            {
                // Parse runs each option's callback, which is how the flag behind showHelp gets
                // set; the arguments it does not recognise are returned and ignored here.
                optionSet.Parse(args);
            }
            catch (OptionException)
            {
                ShowArgsHelp("Error - usage is:", optionSet);
            }

            if (showHelp())
                ShowArgsHelp(Assembly.GetExecutingAssembly().GetName().Name, optionSet);
        }
    }
}
