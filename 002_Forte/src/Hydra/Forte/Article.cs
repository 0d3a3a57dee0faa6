using Hydra.Core;
using Worm;

namespace Hydra.Forte
{
    /// <summary>
    /// An article of the Forte company (table Towary); it is the same row as Hydra.Enova's Article,
    /// so each converts to the other by Id.
    /// </summary>
    [DbTable("Towary", Schema = "")]
    public class Article : DbObject<Article>, IArticle
    {
        [DbField("Kod", 50)]
        public string Shortcut { get; set; }

        [DbField("Nazwa", 255, FieldFlags.Nullable)]
        public string Name { get; set; }

        public static implicit operator Enova.Article(Article article) => article == null ? null : DbObject<Enova.Article>.Get(article.Id);

        public static explicit operator Article(Enova.Article article) => article == null ? null : Get(article.Id);

        public override string ToString() => Shortcut;
    }
}
