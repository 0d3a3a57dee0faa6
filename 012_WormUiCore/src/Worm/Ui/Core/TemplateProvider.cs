using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Worm.Ui.Core.Templates;

namespace Worm.Ui.Core {
	/// <summary>A source of view templates; the static part reads and writes their XML.</summary>
	public abstract class TemplateProvider {
		private static readonly XmlAttributeOverrides ElementNames = CreateElementNames();
		private static readonly XmlSerializer ContainerSerializer = new XmlSerializer(typeof(UiContainer), ElementNames);
		private static readonly XmlSerializer TemplateSerializer = new XmlSerializer(typeof(UiTemplate), ElementNames);
		private static TemplateProvider _currentProvider;
		private readonly Dictionary<string, UiTemplate> _cache = new Dictionary<string, UiTemplate>();

		/// <summary>The provider the program reads views from: the database first, then the resources.</summary>
		public static TemplateProvider CurrentProvider {
			get => _currentProvider ?? (_currentProvider = new JoinedTemplateProvider(new DatabaseTemplateProvider(), ResourceTemplateProvider.Instance));
			set => _currentProvider = value;
		}

		private List<string> _names;

		/// <summary>The names of the templates the source has, read once until ClearTemplateNamesCache.</summary>
		public IEnumerable<string> TemplateNames => _names ?? (_names = LoadTemplateNames().ToList());

		protected abstract IEnumerable<string> LoadTemplateNames();

		public virtual void ClearTemplateNamesCache() => _names = null;

		/// <summary>The template read from the source, or null when the source has none of that name.</summary>
		protected abstract UiTemplate LoadTemplate(string name, Result result);

		public IEnumerable<UiTemplate> Templates => TemplateNames.Select(n => GetTemplate(n, new Result())).Where(t => t != null);

		/// <summary>The template of that name, read once and then kept until ClearTemplateCache.</summary>
		public virtual UiTemplate GetTemplate(string name, Result result) {
			lock (_cache) {
				if (_cache.TryGetValue(name, out var cached)) return cached;
			}
			var template = LoadTemplate(name, result);
			if (template != null)
				lock (_cache) _cache[name] = template;
			return template;
		}

		public virtual void ClearTemplateCache(string objectName = null) {
			lock (_cache) {
				if (objectName == null) _cache.Clear();
				else _cache.Remove(objectName);
			}
			ClearTemplateNamesCache();
		}

		/// <summary>Saves the container as the default view of its object in the database.</summary>
		public virtual Result SaveView(UiContainer container) {
			var result = UserView.Save(container, container.ObjectName, Factory.DbNow, new Result());
			ClearTemplateCache(container.ObjectName);
			return result;
		}

		/// <summary>Replaces the database's default views of the template with the template's containers; a menu-item view without a menu entry gets one.</summary>
		public virtual Result RestoreToFactory(UiTemplate template) {
			var result = new Result();
			result.Append(DbObject<UserView>.Where(uv => uv.Name == template.Name && uv.UserId == null && uv.RoleId == null).Delete());
			foreach (var container in template.Containers) {
				if (string.IsNullOrEmpty(container.ObjectName)) container.ObjectName = template.Name;
				UserView.Save(container, template.Name, DateTime.Now, result);
				if (container.IsMenuItem && result.Succeed && DbObject<NavigationItem>.Where(ni => ni.ViewName == container.Name).Get() == null)
					NavigationItem.Create(container, container.Category);
			}
			UserView.ClearCache();
			ClearTemplateCache(template.Name);
			return result;
		}

		/// <summary>Replaces the default view of the container's name with the one of this provider's template.</summary>
		public Result RestoreToFactory(UiContainer container) {
			var result = new Result();
			var source = GetTemplate(container.ObjectName, result)?.Containers.FirstOrDefault(c => c.Name == container.Name);
			if (source == null)
				return result.AddError($"Nie znaleziono widoku '{container.Name}' w szablonie '{container.ObjectName}'.");
			if (string.IsNullOrEmpty(source.ObjectName)) source.ObjectName = container.ObjectName;
			UserView.Save(source, container.ObjectName, DateTime.Now, result);
			ClearTemplateCache(container.ObjectName);
			return result;
		}

		public static byte[] SerializeContainer(UiContainer container) {
			return Serialize(ContainerSerializer, container);
		}

		/// <summary>The container the XML holds; it takes objectName when it names no object itself.</summary>
		public static UiContainer DeserializeContainer(byte[] content, string objectName) {
			if (content == null || content.Length == 0) return null;
			using (var stream = new MemoryStream(content)) {
				var container = (UiContainer)ContainerSerializer.Deserialize(stream);
				if (string.IsNullOrEmpty(container.ObjectName)) container.ObjectName = objectName;
				return container;
			}
		}

		public static byte[] SerializeTemplate(UiTemplate template) {
			return Serialize(TemplateSerializer, template);
		}

		/// <summary>The template an XML text (a resource or a file) holds; its containers take its name as their object.</summary>
		public static UiTemplate GetTemplateFromSource(string source) {
			if (string.IsNullOrEmpty(source)) return null;
			using (var reader = new StringReader(source)) {
				var template = (UiTemplate)TemplateSerializer.Deserialize(reader);
				foreach (var container in template.Containers.Where(c => string.IsNullOrEmpty(c.ObjectName)))
					container.ObjectName = template.Name;
				return template;
			}
		}

		/// <summary>Elements of a container are written under their type's name, e.g. &lt;UiDataGrid&gt;.</summary>
		private static XmlAttributeOverrides CreateElementNames() {
			var types = typeof(UiElement).Assembly.GetTypes().Where(t => !t.IsAbstract && (typeof(UiElement).IsAssignableFrom(t) || typeof(UiColumnBase).IsAssignableFrom(t))).ToArray();
			var overrides = new XmlAttributeOverrides();
			void Add(Type owner, string member, Type itemType) {
				var attributes = new XmlAttributes();
				foreach (var type in types.Where(itemType.IsAssignableFrom)) attributes.XmlArrayItems.Add(new XmlArrayItemAttribute(type));
				overrides.Add(owner, member, attributes);
			}
			Add(typeof(UiContainer), nameof(UiContainer.Items), typeof(UiElement));
			Add(typeof(UiLayoutGroup), nameof(UiLayoutGroup.Children), typeof(UiElement));
			Add(typeof(UiGridView), nameof(UiGridView.Columns), typeof(UiColumnBase));
			Add(typeof(UiTemplate), nameof(UiTemplate.Containers), typeof(UiContainer));
			return overrides;
		}

		private static byte[] Serialize(XmlSerializer serializer, object value) {
			using (var stream = new MemoryStream()) {
				using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
					serializer.Serialize(writer, value);
				return stream.ToArray();
			}
		}
	}
}
