/*
 * Chains template providers into one: its names are the union of theirs, and any cache clearing is
 * passed down to every provider.
 */
using System.Collections.Generic;
using System.Linq;

namespace Worm.Ui.Core.Templates {
	/// <summary>Asks its providers in order; the first that has a template gives it.</summary>
	public class JoinedTemplateProvider : TemplateProvider {
		private readonly TemplateProvider[] _providers;

		public JoinedTemplateProvider(params TemplateProvider[] providers) {
			_providers = providers;
		}

		protected override IEnumerable<string> LoadTemplateNames() => _providers.SelectMany(p => p.TemplateNames).Distinct();

		protected override UiTemplate LoadTemplate(string name, Result result) {
			// Select is lazy, so providers after the first to return a template are never asked;
			// each answers from its own cache.
			return _providers.Select(p => p.GetTemplate(name, result)).FirstOrDefault(t => t != null);
		}

		public override void ClearTemplateNamesCache() {
			base.ClearTemplateNamesCache();
			foreach (var provider in _providers) provider.ClearTemplateNamesCache();
		}

		public override void ClearTemplateCache(string objectName = null) {
			base.ClearTemplateCache(objectName);
			// The joined result is cached here too, so both this cache and each provider's must be
			// cleared.
			foreach (var provider in _providers) provider.ClearTemplateCache(objectName);
		}
	}
}
