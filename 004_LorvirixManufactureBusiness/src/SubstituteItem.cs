/*
 * Stores a pairing of an item with a substitute item and a conversion factor, and can also write
 * the reverse pairing. Save runs the base save first, and only on success, when IsReciprocal is
 * set, adds a reverse record saved without validation. OnBeforeSave rejects missing ids, a
 * non-positive factor and self-substitution, except for temporary records. Item and Substitute
 * load and cache linked items lazily, and their setters keep the id fields in step.
 */
using Worm;
using System.Linq.Expressions;

namespace Lorvirix.Manufacture.Business {
    [DbTable]
    public class SubstituteItem:MRPBase<SubstituteItem>
        {
        private Item _item;
        private Item _substitute;

        [DbField(FieldFlags.Required)]
        public int ItemId { get; set; }

        [DbField(FieldFlags.Required)]
        public int SubstituteItemId { get; set; }
          
        [DbField]
        public decimal Factor { get; set; }

        [DbField]
        public bool IsReciprocal { get; set; }

        public Item Item
        {
            // The cached item is not refreshed when ItemId is later changed directly; only Clear
            // drops it.
            get { return _item ?? (_item = DbObject<Item>.GetOrCreate(ItemId)); }
            set
            {
                _item = value;
                // Assigning null resets the id to DbObject.ZeroId, which OnBeforeSave then reports
                // as an error.
                ItemId = _item != null ? _item.Id : DbObject.ZeroId;
            }
            }

        public Item Substitute
        {
            get { return _substitute ?? (_substitute = DbObject<Item>.GetOrCreate(SubstituteItemId)); }
            set
            {
                _substitute = value;
                SubstituteItemId = _substitute != null ? _substitute.Id : DbObject.ZeroId;
            }
            }

        public override Result Save()
            {
            var result = base.Save();
            // The reverse pairing is attempted only when the base save succeeded; zero ids and an
            // existing reverse pairing also stop it.
            if (IsReciprocal && result.Succeed)
            {
                if (ItemId != DbObject.ZeroId
                    && SubstituteItemId != DbObject.ZeroId
                    && !ItemBase<Item>.ExistsSubstituteItem(SubstituteItemId, ItemId))
                {
                    var sItem = new SubstituteItem()
                    {
                        ItemId = SubstituteItemId,
                        SubstituteItemId = ItemId,
                        Factor = Factor,
                        IsReciprocal = true
                    };
                    // The reverse save's outcome is merged into the returned result, so its errors
                    // surface alongside the base save's.
                    result.Append(sItem.SaveWithoutValidate());
                    sItem.IsTemp = false;
                }
            }
            return result;
            }

        protected override void OnBeforeSave(Result result)
            {
            // Temporary records bypass every check below.
            if (IsTemp)
            {
                return;
            }
            if (ItemId == DbObject.ZeroId)
            {
                result.AddError("Brak podanego Indeksu, dla którego będzie przypisany zamiennik!");
            }
            if (SubstituteItemId == DbObject.ZeroId)
            {
                result.AddError("Nie wybrano zamiennika.");
            }
            // Zero or negative fails, e.g. 0 is rejected while 0.5 passes.
            if (Factor <= 0)
            {
                result.AddError("Nie określono przelicznika.");
            }
            // Both ids must be set first, so a missing id reports only its own error.
            if (ItemId != DbObject.ZeroId && SubstituteItemId != DbObject.ZeroId && ItemId == SubstituteItemId)
            {
                result.AddError("Należy wybrać inny zamiennik niż ten sam Indeks Produkcyjny!");
            }

            }

        public override void Clear()
            {
            base.Clear();
            // The next read of Item or Substitute reloads by the current ids.
            _item = null;
            _substitute = null;
            }

        public static DbSet<SubstituteItem> Load(IItem item)
            {
            // Matches on item.Id, so item must not be null.
            return Where(sub => sub.ItemId == item.Id).Load();
            }
        }
}
