/*
 * Persisted item contract: identifying texts, an optional article id, a default BOM and a
 * read-only Um.
 */
using Worm;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
  public interface IItem : IDbObject
  {
    string Shortcut { get; set; }

    string Name { get; set; }

    string Description { get; set; }

    int? ArticleId { get; set; }

    BOM DefaultBOM { get; set; }

    string Um { get; }
  }
}
