using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Lorvirix.Manufacture.Business;
using Manufacture.Tests.Business;
using Worm;
using Worm.Authentication;
using Worm.Settings;
using Worm.Ui.Core;
using Xunit;
using BusinessObject = Worm.Ui.Core.BusinessObject;

namespace Manufacture.Tests.Usability
{
    /// <summary>The system menu of a new database: the user, role and menu screens of Worm.Ui.Usability (WormUiModule installs them).</summary>
    [Collection("Business")]
    public class SystemViewsTests
    {
        public SystemViewsTests(BusinessDatabase db)
        {
            Assert.True(db.InstallResult.Succeed, db.InstallResult.ToString());
        }

        /// <summary>The full names of the types the assembly defines, read from its metadata (its WPF types don't load here).</summary>
        private static List<string> TypeNames(string assembly)
        {
            using var pe = new PEReader(File.OpenRead(Assembly.Load(assembly).Location));
            var md = pe.GetMetadataReader();
            return md.TypeDefinitions.Select(md.GetTypeDefinition).Select(t => md.GetString(t.Namespace) + "." + md.GetString(t.Name)).ToList();
        }

        [Fact]
        public void SystemMenuOpensTheUserRoleAndMenuViews()
        {
            var items = NavigationGroup.Get(NavigationGroup.SystemGroupName).Children;
            Assert.Equal(new[] { "BusinessObjectList", "NavigationItems", "RoleList", "UserList" }, items.Select(i => i.ViewName).OrderBy(n => n));
            foreach (var item in items)
            {
                Assert.NotNull(item.UserView.Container);
                var customs = UserView.LoadAll(item.TemplateName).SelectMany(v => v.Container.AllElements.OfType<UiCustomControl>()).ToList();
                Assert.NotEmpty(customs);
                Assert.All(customs, c => Assert.Contains(c.Control, TypeNames(c.Assembly)));
            }

            foreach (var type in new[] { typeof(User), typeof(Role), typeof(NavigationItem), typeof(BusinessObject) })
                Assert.Equal(type, UserView.GetForm(type, null, false).ObjectType);
            Assert.Equal(typeof(User), UserView.GetLookupOrList(typeof(User)).ObjectType);
            Assert.Equal(typeof(Role), UserView.GetLookupOrList(typeof(Role)).ObjectType);
            // The events list reads its rows as the window host does: the static ItemsSource property of the view's type.
            var events = UserView.GetLookupOrList(typeof(BusinessObject));
            Assert.Contains((IEnumerable<BusinessObject>)events.ObjectType.GetProperty(events.ItemsSource).GetValue(null), b => b.TypeName == typeof(Role).FullName);
        }

        [Fact]
        public void UserFormSetsThePasswordTheUserLogsOnWithAndMarksItIntegrated()
        {
            var form = UserView.GetForm(typeof(User), null, false);
            var password = form.AllElements.OfType<UiTextBox>().Single(t => t.IsPassword);
            Assert.Contains(form.AllElements.OfType<UiCheckBox>(), c => c.Binding == nameof(User.IsIntegrated));
            var user = new User { LoginName = BusinessDatabase.Code("haslo"), Name = "Hasło" };

            // The password box binds as every text box: the property its binding path finds on the user, written two-way.
            ((PropertyInfo)TypeHelper.GetMemberByPath(typeof(User), password.Binding, user)).SetValue(user, "tajne");

            Assert.True(user.Save().Succeed);
            Assert.True(User.Get(user.LoginName).IsPasswordMatch("tajne"));
            Assert.True(user.Delete().Succeed);
        }

        [Fact]
        public void AUserLeftWithoutALoginIsRefusedForTheLogin()
        {
            // The User form requires no field (none has ReadWrite rights), so an empty login reaches User.Save.
            var saved = new User { Name = "Bez loginu", Password = "x" }.Save();

            Assert.Equal(nameof(User.LoginName), Assert.Single(saved.Errors).PropertyName);
        }

        [Fact]
        public void AFieldWithNoRightsEntryIsWritableNotRequired()
        {
            // UiFormContent.CheckRequiredProperties requires each bound field whose rights are ReadWrite (and UiFormView hides None, locks Read).
            var form = UserView.GetForm(typeof(Role), null, false);
            var bindings = form.AllElements.OfType<UiControl>().Select(c => c.Binding).Where(b => !string.IsNullOrEmpty(b)).ToList();
            Assert.Contains(nameof(Role.IsSystem), bindings);
            Assert.All(bindings, b => Assert.Equal(PropertyRights.Write, PropertyPermission.Get(typeof(Role), b)));
            var user = new User { LoginName = BusinessDatabase.Code("u"), Password = "x" };
            Assert.True(user.Save().Succeed);
            Assert.Equal(PropertyRights.Write, PropertyPermission.AggregateRights(typeof(Role), nameof(Role.IsSystem), user, false));
        }

        [Fact]
        public void InstallingAgainLeavesAStoredSystemViewAlone()
        {
            var form = UserView.GetContainter("Role", "RoleForm");
            form.Text = "zmieniony";
            Assert.True(UserView.Save(form, "Role", null, new Result()).Succeed);
            Assert.True(Setting.SetValue("System.SystemTemplateCreated", false).Succeed);

            Assert.True(WormModule.Modules.OfType<WormUiModule>().Single().Install().Succeed);

            UserView.ClearCache();
            Assert.Equal("zmieniony", UserView.GetContainter("Role", "RoleForm").Text);
        }
    }
}
