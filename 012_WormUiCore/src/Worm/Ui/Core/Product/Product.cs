using System;
using System.Reflection;

namespace Worm.Ui.Core.Product {
	/// <summary>A program using the database, with the version (major.minor.build) the database was brought up to.</summary>
	[DbTable("Product")]
	public class Product : DbObject<Product> {
		[DbField(100, FieldFlags.Unique)] public string Name { get; set; }
		[DbField("Version", 50)] public string VersionText { get; set; }

		public Version Version {
			get => string.IsNullOrEmpty(VersionText) ? null : Version.Parse(VersionText);
			set => VersionText = value?.ToString();
		}

		/// <summary>The version of the program's assembly.</summary>
		public Version AssemblyVersion { get; private set; }

		private static Version ShortVersion(Assembly assembly) {
			var v = assembly.GetName().Version;
			return new Version(v.Major, v.Minor, v.Build);
		}

		/// <summary>The record of the assembly's program (a new one when missing), knowing the assembly's version.</summary>
		public static Product GetOrCreate(Assembly assembly) {
			var name = assembly.GetName().Name;
			var product = Get(p => p.Name == name) ?? new Product { Name = name };
			product.AssemblyVersion = assembly.GetName().Version;
			return product;
		}

		/// <summary>The assembly's and the database's version; the latter unknown (null) while the database has no Product table.</summary>
		public static CheckVersionResult CheckVersion(Assembly assembly) {
			var name = assembly.GetName().Name;
			return new CheckVersionResult(ShortVersion(assembly), Adapter.TableExists() ? Get(p => p.Name == name)?.Version : null);
		}

		/// <summary>Records that the database is now at the assembly's version.</summary>
		public static Result UpdateProduct(Assembly assembly) {
			var product = GetOrCreate(assembly);
			product.Version = ShortVersion(assembly);
			var result = product.Save();
			if (result.Succeed && ProductSetup.Adapter.TableExists())
				result.Append(new ProductSetup { ProductId = product.Id, VersionText = product.VersionText, Date = DateTime.Now, WorkstationId = Factory.WorkstationId }.Save());
			return result;
		}
	}
}
