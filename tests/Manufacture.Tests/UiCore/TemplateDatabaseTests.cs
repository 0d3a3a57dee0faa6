/*
 * Restores the UiTestOrder template from the test assembly's embedded resources into a freshly
 * created UserView table, then checks what the stored views hold. The constructor recreates the
 * table, registers the assembly with TemplateModule, and clears the UserView cache, so each test
 * starts from an empty store; Dispose removes what the constructor registered.
 * RestoreFromResources reads the template through a ResourceTemplateProvider and hands it to the
 * current provider, and each test calls it before reading or changing views.
 */
using System.Linq;
using Manufacture.Tests.Worm;
using Worm;
using Worm.Ui.Core;
using Worm.Ui.Core.Templates;
using Xunit;

namespace Manufacture.Tests.UiCore
{
    /// <summary>Views restored from the test assembly's Templates/UiTestOrder.xml into UserView on MariaDB.</summary>
    [Collection("UserView")]
    public class TemplateDatabaseTests : System.IDisposable
    {
        public class UiTestOrder { }

        private const string Name = nameof(UiTestOrder);

        public TemplateDatabaseTests()
        {
            var created = TestDatabase.Fresh<UserView>("uicore").CreateTable();
            Assert.True(created.Succeed, created.ToString());
            // Adds the assembly only when no entry already points at it, so the same resources are
            // not registered twice; in that case _resources stays null.
            if (TemplateModule.AssemblyResources.All(r => r.Assembly != GetType().Assembly))
                TemplateModule.AssemblyResources.Add(_resources = new AssemblyResources(GetType().Assembly));
            // Views cached by an earlier test would otherwise hide the rows of the new table.
            UserView.ClearCache();
        }

        private readonly AssemblyResources _resources;

        public void Dispose() => TemplateModule.AssemblyResources.Remove(_resources);

        private static Result RestoreFromResources()
        {
            var provider = new ResourceTemplateProvider(TemplateModule.AssemblyResources);
            var template = TemplateProvider.GetTemplateFromSource(provider.GetTemplateFromResource(Name));
            return TemplateProvider.CurrentProvider.RestoreToFactory(template);
        }

        [Fact]
        public void TemplateRestoredFromResourcesIsTheViewOfItsType()
        {
            // Restoring a second time still succeeds and still leaves two rows under the name, so
            // the second restore adds no copies of the first one's rows.
            Assert.True(RestoreFromResources().Succeed);
            Assert.True(RestoreFromResources().Succeed);

            Assert.Equal(2, DbObject<UserView>.Where(uv => uv.Name == Name).Count());
            Assert.Contains(Name, UserView.GetNames());
            var list = UserView.GetContainter(Name, null);
            Assert.Equal(("OrderList", UiContainerType.Workspace), (list.Name, list.ContainerType));
            Assert.Equal("Close", list.Items.OfType<UiDataGrid>().Single().Actions.Single().Binding);
            Assert.Equal("OrderForm", UserView.GetForm(typeof(UiTestOrder), null, false).Name);
        }

        [Fact]
        public void ChangeViewRewritesOnlyTheMatchingViewsItChanged()
        {
            RestoreFromResources();
            // A further OrderForm row, got or created for 7, holds a serialized copy of the
            // restored form and is saved as a FormView, giving ChangeView more than one stored
            // form to rewrite.
            var userView = UserView.GetOrCreate(7, null, "OrderForm", Name);
            userView.Content = TemplateProvider.SerializeContainer(UserView.GetContainter(Name, "OrderForm"));
            userView.ViewType = TemplateViewType.FormView;
            Assert.True(userView.Save().Succeed);
            var seen = 0;

            FixerHelper.ChangeView(Name, TemplateViewType.FormView, UiContainerType.Wizard, c =>
            {
                seen++;
                var tb = c.Items.OfType<UiPanel>().Single().Items.OfType<UiTextBox>().Single(t => t.Binding == "Due");
                tb.AllowNullInput = true;
                return true;
            });
            FixerHelper.ChangeView(Name, TemplateViewType.ListView, UiContainerType.Wizard, c => { seen++; return true; });

            // Across both calls the callbacks ran twice, and the loop below requires every
            // OrderForm row, the added copy included, to carry the nullable Due box.
            Assert.Equal(2, seen);
            foreach (var view in DbObject<UserView>.Where(uv => uv.Name == Name && uv.ViewName == "OrderForm").Load())
                Assert.True(view.Container.Items.OfType<UiPanel>().Single().Items.OfType<UiTextBox>().Single(t => t.Binding == "Due").AllowNullInput);
        }

        [Fact]
        public void RestoringOneViewBringsBackOnlyItsResourceVersion()
        {
            RestoreFromResources();
            var form = UserView.GetContainter(Name, "OrderForm");
            var list = UserView.GetContainter(Name, "OrderList");
            form.Text = list.Text = "zmieniony";
            // Both views are saved with changed text before one is restored, so the asserts below
            // can tell which one was put back.
            UserView.Save(form, Name, null, new Result());
            UserView.Save(list, Name, null, new Result());

            var provider = new ResourceTemplateProvider(TemplateModule.AssemblyResources);
            // Restoring by the form container puts back only its resource version, while the list
            // keeps its saved text; a container whose name the resources lack is refused.
            Assert.True(provider.RestoreToFactory(form).Succeed);
            Assert.Equal("Zamówienie {Number}", UserView.GetContainter(Name, "OrderForm").Text);
            Assert.Equal("zmieniony", UserView.GetContainter(Name, "OrderList").Text);
            Assert.True(provider.RestoreToFactory(new UiContainer { Name = "Brak", ObjectName = Name }).Fail);
        }
    }
}
