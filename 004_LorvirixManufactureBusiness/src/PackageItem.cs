/*
 * One line of a package, holding an article, a lot and a quantity. The article and package are
 * stored by id and the lot by its shortcut. Each navigation property loads its object on first
 * read and caches it, and each setter writes the matching key field. Saving requires a package
 * that has already been saved, so a package must be stored before its items. Load fetches the
 * items of one package and fills in their package reference from the object passed in.
 */
using System;
using System.Linq;
using Worm;
using System.ComponentModel.DataAnnotations;
using System.CodeDom.Compiler;
using Lorvirix.Manufacture.Business;
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business
{
    [Serializable()]
    [DbTable()]
    public class PackageItem : MRPBase<PackageItem>
    {
        private Article _article;
        private LotGroup _lot;
        private Package _package;

        public PackageItem()
            : base()
        {
        }
        public PackageItem(Package package)
            : this()
        {
            Package = package;
        }

        [DbField(Flags = FieldFlags.NotNull)]
        public string LotShortcut { get; set; }


        [DbField()]
        public int ArticleId { get; set; }
        // The number of elements on the package 
        [DbField(Flags = FieldFlags.NotNull)]
        public double Quantity { get; set; }

        public Article Article
        {
            get { return _article ?? (_article = DbObject<Article>.Get(ArticleId)); }
            set
            {
                _article = value;
                // ArticleId is a non-nullable int, so a null article is stored as ZeroId rather
                // than null.
                ArticleId = _article == null ? DbObject.ZeroId : _article.Id;
            }
        }
        public LotGroup Lot
        {
            // The lot is looked up by its shortcut, not by a numeric id, and the result is cached.
            get { return _lot ?? (_lot = LotGroup.Get(LotShortcut, null)); }
            set
            {
                _lot = value;
                LotShortcut = _lot == null ? null : _lot.Shortcut;
            }
        }
        [DbField(Flags = FieldFlags.NotNull)]
        public int PackageId { get; set; }

        public Package Package
        {
            get { return _package ?? (_package = DbObject<Package>.Get(PackageId)); }
            set
            {
                _package = value;
                // A null package is stored as ZeroId, which the save check then rejects.
                PackageId = _package == null ? DbObject.ZeroId : _package.Id;
            }
        }
        protected override void OnBeforeSave(Result result)
        {
            // The package check runs only if the base checks succeeded, so a base failure hides
            // this error.
            base.OnBeforeSave(result);
            if (result.Succeed)
            {

                // The package is not selected
                if (Package == null || Package.IsNew)
                {
                    // A package that is still new also fails this check, because it does not yet
                    // have a stored id.
                    result.AddError("Brak wybranej paczki");
                }
            }
        }
        public static DbSet<PackageItem> Load(Package package)
        {
            // OnLoad puts the given package into each item's cache, so reading Package later does
            // not query it again.
            var res = DbObject<PackageItem>.Where(pi=>pi.PackageId == package.Id)
                .OnLoad(pi => { pi._package = package;}).Load();
            return res;
        }
    }
}
