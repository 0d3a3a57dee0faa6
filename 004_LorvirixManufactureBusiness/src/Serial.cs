/*
 * Models a serial-numbered unit with a definition, a state, an optional contractor and parent, and
 * children, documents and events that are loaded on first read. Saving a new serial sets its state
 * to one flagged IsSerialEnabled and marks it temporary, so the after-save step logs an intake
 * event instead of a status change; later saves log the current status every time. Children are
 * saved together with the parent. On delete, the serial's documents and events are removed first,
 * then its children are detached and returned to the available state. MountComponents marks all
 * children mounted and the parent available, logging an event for each.
 */
using System.Linq;
using System.Linq.Expressions;
using Hydra.Enova;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
    public class Serial : AuthorizedObject<Serial>
    {
        #region Fields

        private SerialDefinition _definition;
        private Serial _parent;
        private SerialState _state;
        private Contractor _contractor;

        private DbSet<Serial> _children;
        private DbSet<SerialDocument> _documents;
        private DbSet<SerialEvent> _events;

        /// <summary>
        /// Set by Save for a new serial and cleared in OnAfterSave; while it is set, ChangeState
        /// logs nothing.
        /// </summary>
        private bool _isTemp;

        #endregion Fields

        #region Properties

        [DbField(FieldFlags.Nullable)]
        public int? ParentId { get; set; }

        [DbField(FieldFlags.Immutable)]
        public int DefinitionId { get; set; }

        [DbField(FieldFlags.Immutable)]
        public int StateId { get; set; }

        [DbField(FieldFlags.Nullable)]
        public int? ContractorId { get; set; }

        [DbField]
        public string Number { get; set; }

        [DbField]
        public string Number2 { get; set; }

        [DbField(FieldFlags.Immutable)]
        public int DocumentLineId { get; set; }

        [DbField]
        public int DocumentLineNr { get; set; }

        [DbField]
        public string DocumentShortcut { get; set; }

        #endregion Properties

        #region Objects

        public SerialDefinition Definition
        {
            get { return _definition ?? (_definition = DbObject<SerialDefinition>.Get(DefinitionId)); }
            set
            {
                _definition = value;
                DefinitionId = _definition == null ? ZeroId : _definition.Id;
            }
        }

        public Serial Parent
        {
            get { return _parent ?? (_parent = DbObject<Serial>.Get(ParentId)); }
            set
            {
                _parent = value;
                // Clearing the parent stores NullId, whereas clearing Definition or State stores
                // ZeroId.
                ParentId = _parent == null ? NullId : (int?)_parent.Id;
            }
        }

        public SerialState State
        {
            get { return _state ?? (_state = DbObject<SerialState>.Get(StateId)); }
            set
            {
                _state = value;
                StateId = _state == null ? ZeroId : _state.Id;
            }
        }

        public bool? IsServceable => Definition?.IsServiceable;

        public Contractor Contractor
        {
            get { return _contractor ?? (_contractor = DbObject<Contractor>.Get(ContractorId)); }
            set
            {
                _contractor = value;
                ContractorId = _contractor == null ? NullId : (int?)_contractor.Id;
            }
        }

        public DbSet<Serial> Children
        {
            // Loaded once and then kept; matching rows saved later are not seen through this
            // instance.
            get { return _children ?? (_children = Where(rd => rd.ParentId == Id).Load()); }
        }

        public DbSet<SerialDocument> Documents
        {
            get { return _documents ?? (_documents = DbObject<SerialDocument>.Where(document => document.SerialId == Id).Load()); }
        }

        public DbSet<SerialEvent> Events
        {
            get { return _events ?? (_events = DbObject<SerialEvent>.Where(e => e.SerialId == Id).Load()); }
        }

        #endregion Objects

        #region Members

        protected override void OnBeforeSave(Result result)
        {
            base.OnBeforeSave(result);

            if (Definition == null)
                result.AddError("Brak podanej definicji nr seryjnego.");

            if (string.IsNullOrEmpty(Number))
                result.AddError("Brak podanego numeru seryjnego.");

            // Runs even when Number is empty, and uniqueness spans every definition, not only this
            // serial's own.
            if (IsExist(Number))
                result.AddError($"Urządzenie o numerze seryjnym '{Number}' już istnieje.");
        }

        public bool IsExist(string serial)
        {
            // Excluding this serial's own Id lets an existing serial be re-saved under its
            // unchanged number.
            return Where(de => de.Number == serial && de.Id != Id).Any();
        }

        public Result MountComponents()
        {
            var result = new Result();
            if (State.Type != SerialStateType.InAssembly)
                return result.AddError($"Zmontować można jedynie elementy ze statusem '{SerialState.Get(SerialStateType.InAssembly).Label}'.");

            if (!Children.Any())
                return result.AddError($"Brak elementów podrzędnych do zmontowania.");

            // The parent's new state is set in memory first but saved only after every child; if a
            // child's save fails, the method returns with the parent unsaved.
            State = SerialState.Get(SerialStateType.Avaiable);

            foreach (Serial serial in Children)
            {
                serial.State = SerialState.Get(SerialStateType.Mounted);
                result += serial.Save();

                var serialEvent = new SerialEvent
                {
                    Serial = serial,
                    Description = "Montaż"
                };

                result += serialEvent.Save();

                if (result.Fail)
                    return result;
            }

            result += Save();

            var mainEvent = new SerialEvent
            {
                Serial = this,
                Description = "Montaż - Test OK"
            };

            result += mainEvent.Save();

            return result;
        }

        public override Result Save()
        {
            if (IsNew)
            {
                _isTemp = true;

                // Any state given before the first save is replaced by the first state found with
                // IsSerialEnabled.
                SerialState state = DbObject<SerialState>.Get(ss => ss.IsSerialEnabled);
                State = state;
            }

            return base.Save();
        }

        protected override void OnAfterSave(Result result)
        {
            // Runs before _isTemp is cleared, so a new serial gets the intake event below and no
            // status event; an existing serial gets a status event on every save, whether or not
            // its state changed.
            ChangeState();

            // Writes this serial's Id into every cached child, which links children that were
            // added before the first save once an Id exists.
            foreach (var serial in Children)
                serial.ParentId = Id;

            result.Append(Children.Save());

            if (_isTemp)
            {
                _isTemp = false;
                new SerialEvent {Serial = this, Description = "Przyjęto"}.Save();
            }
        }

        protected override void OnBeforeDelete(Result result)
        {
            // Each step stops at the first failure, so the base delete check is reached only when
            // every earlier step succeeded.
            DbSet<SerialDocument> serialDocuments = DbObject<SerialDocument>.Where(sd => sd.SerialId == Id).Load();
            result += serialDocuments.Delete();
            if (result.Fail)
                return;

            DbSet<SerialEvent> serialEvents = DbObject<SerialEvent>.Where(se => se.SerialId == Id).Load();
            result += serialEvents.Delete();
            if (result.Fail)
                return;

            if (result.Succeed)
            {
                result += Documents.Delete();
                if (result.Fail)
                    return;

                result += Events.Delete();
                if (result.Fail)
                    return;

                // Children are not deleted: each loses its parent link, returns to the available
                // state and is saved.
                foreach (Serial child in Children)
                {
                    child.ParentId = null;
                    child.State = SerialState.Get(SerialStateType.Avaiable);
                    result += child.Save();
                    if (result.Fail)
                        return;
                }

            }

            if (result.Fail)
                return;

            base.OnBeforeDelete(result);
        }

        private void ChangeState()
        {
            if (_isTemp || State== null)
                return;

            new SerialEvent { Serial = this, Description = $"Zmiana statusu na '{State.Label}'" }
                .Save();
        }

        #endregion Members

        #region Search Methods

        public static Serial Get(string number)
        {
            // Matches on number only; the save check rejects a repeated number under any
            // definition.
            return Get(s => s.Number == number);
        }

        public static Serial Get(SerialDefinition def, string number)
        {
            return Get(s => s.Number == number && s.DefinitionId == def.Id);
        }

        #endregion Search Methods
    }
}
