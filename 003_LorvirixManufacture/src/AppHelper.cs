/*
 * Supplies the Forte-specific hooks that the base helper calls: master-user creation, schema
 * setup, licence check, database validation and the default login credential. A database counts as
 * Forte only when the Article table exists. Otherwise an error is added to the Result the caller
 * passed in.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Hydra.Forte;
using Worm.Ui.Usability;
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Ui.Usability.Forms;
using Worm.Ui.Wpf;
using Worm.Provider;
using Lorvirix.Manufacture.Business;

namespace Lorvirix.Manufacture
{
	public class AppHelper : BaseAppHelper
	{
		public override bool CreateDefaultUser(Result result)
		{
			return LorvirixUser<User>.GetOrCreateMasterUser(result);
		}

		public override void SetCustomSchemas()
		{
			base.SetCustomSchemas();
			// Runs after the base schemas so the Lorvirix user schema takes precedence.
			ManufactureModule.SetUserSchemaToLorvirix();
		}

		public override Result CheckLicence()
		{
			return ManufactureModule.CheckLicence("systemu Lorvirix Produkcja", true);
		}

		public override void ValidateDatabase(Result result)
		{
			IsErpDatabase(result);
		}

		public override Credential GetDefaultCredential()
		{
			return new Credential {User = "admin", Password = "admin"};
		}

		private static void IsErpDatabase(Result result)
		{
			// Only the existence of the table is checked, not its contents.
			var isErp = DbObject<Article>.Adapter.TableExists();
			if (!isErp)
				result.AddError("Wskazana baza danych nie jest bazą Forte.");
		}
	}
}
