using Hydra.Core;
using Worm;

namespace Hydra.Forte
{
    /// <summary>A store of the Forte company (table Magazyny), the same row as Hydra.Enova's Store.</summary>
    [DbTable("Magazyny", Schema = "")]
    public class Store : DbObject<Store>, IStore
    {
        [DbField("Kod", 50)]
        public string Shortcut { get; set; }

        [DbField("Nazwa", 255, FieldFlags.Nullable)]
        public string Name { get; set; }

        public static implicit operator Enova.Store(Store store) => store == null ? null : DbObject<Enova.Store>.Get(store.Id);

        public override string ToString() => Shortcut;
    }
}
