/*
 * Adds a persisted Description text field and lazily loaded attachments to MRPBase entities. The
 * attachment set and the has-attachments flag are fetched on first access and then cached. Clear
 * drops both caches so the next read queries the store again.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Worm;
using Worm.Attachments;
using Worm.Features;

namespace Lorvirix.Manufacture.Business
{
    public abstract class MRPObjectBase<T> : MRPBase<T>, IAttachable where T : MRPObjectBase<T>, new()
    {
        [DbField(int.MaxValue, FieldFlags.View)]
        public string Description
        {
            get => _description;
            set => Set(ref _description, value);

        }
        private string _description;

        private DbSet<Attachment> _attachments = null;
        public DbSet<Attachment> Attachments => _attachments ?? (_attachments = Attachment.Load(this));

        private bool? _hasAttachments;

        /// <summary>
        /// Caches the result of one existence query, so later edits to Attachments do not change
        /// this flag until Clear runs.
        /// </summary>
        public bool HasAttachments => _hasAttachments ?? (_hasAttachments = Attachment.Select(this).Any()).Value;

        public override void Clear()
        {
            base.Clear();
            _attachments = null;
            _hasAttachments = null;
        }
    }
}
