using Worm;

namespace Hydra.Forte
{
    /// <summary>A Forte recipe of an article with its component lines (table Receptury).</summary>
    [DbTable("Receptury", Schema = "")]
    public class Recipe : DbObject<Recipe>
    {
        private DbSet<RecipeLine> _lines;

        [DbField("Kod", 50)]
        public string Shortcut { get; set; }

        [DbField("Nazwa", 255, FieldFlags.Nullable)]
        public string Name { get; set; }

        [DbField("Towar")]
        public int ArticleId { get; set; }

        public Article Article => DbObject<Article>.Get(ArticleId);

        /// <summary>
        /// Loaded once and then cached. A new recipe has no stored lines, so it gets an empty set
        /// without a query.
        /// </summary>
        public DbSet<RecipeLine> Lines => _lines ?? (_lines = IsNew ? new DbSet<RecipeLine>() : DbObject<RecipeLine>.Where(l => l.RecipeId == Id).Load());
    }
}
