/*
 * Gives unit-scoped objects a shortcut code (stored in the ShortName column, up to 60 characters),
 * a name, a description and lazily cached attachments. The shortcut is used as display text and as
 * a lookup key through the static Get. Clear resets the attachment caches so they are queried
 * again on next access.
 */
using System.Diagnostics;
using Worm;
using Worm.Attachments;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
    [DebuggerDisplay("{Shortcut} - {Name}")]
    public abstract class MRPUnitObject<T> : MRPUnitBase<T>, IAttachable where T : MRPUnitObject<T>, new()
    {
        [DbField("ShortName", 60, FieldFlags.System)]
        public string Shortcut
        {
            get => _shortcut;
            set
            {
                _shortcut = value;
                OnPropertyChanged(nameof(Shortcut));
            }
        }
        private string _shortcut;

        [DbField(250, FieldFlags.View)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        private string _name;

        [DbField(int.MaxValue, FieldFlags.View)]
        public string Description { get; set; }

        private DbSet<Attachment> _attachments;
        public DbSet<Attachment> Attachments => _attachments ?? (_attachments = Attachment.Load(this));

        private bool? _hasAttachments;

        public bool HasAttachments => _hasAttachments ?? (_hasAttachments = Attachment.Select(this).Any()).Value;

        public override void Clear()
        {
            base.Clear();
            _attachments = null;
            _hasAttachments = null;
        }

        public override string ToString() => Shortcut;

        /// <summary>
        /// Looks up a record by exact equality on Shortcut, using the base expression-based Get.
        /// </summary>
        public static T Get(string shortcut) => Get((uo => uo.Shortcut == shortcut));
    }
}
