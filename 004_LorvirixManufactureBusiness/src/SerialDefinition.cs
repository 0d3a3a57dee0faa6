/*
 * Describes a kind of serial number, identified by an item, a shortcut or both. A definition can
 * be saved only when it has at least one of them, and can be deleted only while no serial refers
 * to it.
 */
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    public class SerialDefinition : AuthorizedObject<SerialDefinition>
    {

        public SerialDefinition()
        {
        }

        public SerialDefinition(string shortcut)
            : this()
        {
            Shortcut = shortcut;
        }

        #region Properties

        [DbField(FieldFlags.Nullable)]
        public string Shortcut { get; set; }

        [DbField(FieldFlags.Nullable)]
        public int? ItemId { get; set; }

        [DbField]
        public bool IsServiceable { get; set; }

        [DbField]
        public bool IsForeign { get; set; }

        #endregion Properties

        #region Objects

        private Item _item;

        public Item Item
        {
            get { return _item ?? (_item = DbObject<Item>.Get(ItemId)); }
            set
            {
                _item = value;
                // Clearing the item stores ZeroId, which the item-or-code check below sees as
                // empty, as it does NullId.
                ItemId = _item == null ? ZeroId : _item.Id;
            }
        }

        #endregion Objects

        #region Members

        protected override void OnBeforeSave(Result result)
        {
            // Example: ItemId null or ZeroId together with a null or empty Shortcut gives the
            // error, while a shortcut alone or an item alone passes.
            if ((ItemId ?? ZeroId) == ZeroId && string.IsNullOrEmpty(Shortcut))
                result.AddError("Musi być wprowadzony Towar lub Kod");

            base.OnBeforeSave(result);
        }

        protected override void OnBeforeDelete(Result result)
        {
            // A single serial using this definition is enough to block the delete; the error is
            // added before the base check runs.
            if (Serial.Get(s => s.DefinitionId == Id) != null)
                result.AddError("Nie można usunąć definicji, do której są przypisane numery seryjne.");

            base.OnBeforeDelete(result);
        }

        #endregion Members

        #region Search Methods

        public static SerialDefinition Get(string shortcut)
        {
            // Matches on shortcut only, so a definition identified solely by its item is not found
            // here.
            return Get(sd => sd.Shortcut == shortcut);
        }

        #endregion Search Methods
    }
}
