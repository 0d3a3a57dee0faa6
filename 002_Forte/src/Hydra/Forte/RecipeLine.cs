using Worm;

namespace Hydra.Forte
{
    /// <summary>A component of a Forte recipe (table PozycjeReceptur).</summary>
    [DbTable("PozycjeReceptur", Schema = "")]
    public class RecipeLine : DbObject<RecipeLine>
    {
        /// <summary>
        /// Recipe.Lines filters on this column, which the Indexed flag covers.
        /// </summary>
        [DbField("Receptura", FieldFlags.Indexed)]
        public int RecipeId { get; set; }

        [DbField("Towar")]
        public int ArticleId { get; set; }

        [DbField("Ilosc", 18, 4)]
        public double Quantity { get; set; }

        public Article Article => DbObject<Article>.Get(ArticleId);
    }
}
