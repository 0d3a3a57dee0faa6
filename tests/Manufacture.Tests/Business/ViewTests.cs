/*
 * Checks how form views are stored and found. NavigationItem.Create saves a new container as a
 * view and returns the same menu entry when called again. A layout saved for the logged user
 * outranks one saved for the user's role, which outranks the default. A grid's saved layout is
 * found again under its view, and saving a menu entry runs every custom save action given to it.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business;
using Worm.Authentication;
using Worm.Ui.Core;
using Xunit;

namespace Manufacture.Tests.Business
{
    /// <summary>A new view made in the shell (WindowHost.AddNewView) and views saved for the logged user and its role.</summary>
    [Collection("Business")]
    public class ViewTests
    {
        /// <summary>
        /// ObjectName ties the view to WorkOrder, the name and type the lookups below use.
        /// </summary>
        private static UiContainer NewForm(string text) =>
            new UiContainer { Name = "Form".GetUniqueName(), Text = text, ObjectName = nameof(WorkOrder), ContainerType = UiContainerType.Panel };

        [Fact]
        public void NewViewIsSavedAndKeepsOneMenuEntry()
        {
            var view = NewForm("Nowy widok");

            var item = NavigationItem.Create(view, "Widoki");

            Assert.Equal("Nowy widok", UserView.GetContainter(nameof(WorkOrder), view.Name).Text);
            // Creating the entry again returns the same id, so the menu keeps a single entry.
            Assert.Equal(item.Id, NavigationItem.Create(view, "Widoki").Id);
        }

        [Fact]
        public void ViewsSavedForTheUserAndItsRoleComeBeforeTheDefault()
        {
            var view = NewForm("domyślny");
            NavigationItem.Create(view, "Widoki");
            // Roles.Single requires the logged user to have exactly one role; the null first
            // argument makes the view the role's rather than a user's.
            var byRole = UserView.GetOrCreate(null, Session.LoggedUser.Roles.Single().Id, view.Name, view.ObjectName);
            view.Text = "rola";
            // The role's copy stores the serialized container carrying the changed text.
            byRole.Content = TemplateProvider.SerializeContainer(view);
            Assert.True(byRole.Save().Succeed);
            Assert.Equal("rola", UserView.GetForm(typeof(WorkOrder), view.Name, false).Text);

            view.Text = "użytkownik";
            // SaveUserTemplate returns a bool; the user's copy now outranks the role's copy.
            Assert.True(view.SaveUserTemplate(view.Name, null));

            Assert.Equal("użytkownik", UserView.GetContainter(nameof(WorkOrder), view.Name).Text);
            Assert.Equal("użytkownik", UserView.GetForm(typeof(WorkOrder), view.Name, false).Text);
        }

        [Fact]
        public void AGridsSavedLayoutIsFoundAgainUnderItsView()
        {
            var view = NewForm("Lista");
            view.Items.Add(new UiDataGrid { Name = "grid" });
            NavigationItem.Create(view, "Widoki");
            // "Zapisz widok" of the grid (UiDataGridControlBase.SaveTemplate), twice, on the view as it is opened again
            for (var text = 1; text <= 2; text++)
            {
                // Each pass reopens the view, so the second save starts from the layout stored by
                // the first.
                var grid = UserView.GetContainter(nameof(WorkOrder), view.Name).GetElement<UiDataGrid>("grid");
                grid.Caption = "układ " + text;
                Assert.True(grid.MainContainer.SaveUserTemplate(grid.ViewName, null));
            }

            Assert.Equal("układ 2", UserView.GetContainter(nameof(WorkOrder), view.Name).GetElement<UiDataGrid>("grid").Caption);
            // Two saves leave one row for the user: the second save replaces the first.
            Assert.Equal(1, UserView.Where(uv => uv.ViewName == view.Name && uv.UserId == Session.LoggedUser.Id).Count());
        }

        [Fact]
        public void SavingAMenuEntryStoresItAndRunsTheActionsOfBothPermissionTabs()
        {
            var item = NavigationItem.Create(NewForm("Wpis"), "Widoki");
            var saved = new List<string>();
            // MenuUserPermission and MenuRolePermission, each on its tab of NavigationItemForm
            item.SetSaveCustomAction(() => saved.Add("użytkownicy"));
            item.SetSaveCustomAction(() => saved.Add("role"));
            item.Name = "Wpis zmieniony";

            Assert.True(item.Save().Succeed);

            // The renamed entry is stored once under its id.
            Assert.Equal(1, NavigationItem.Where(ni => ni.Id == item.Id && ni.Name == "Wpis zmieniony").Count());
            Assert.Equal(new[] { "użytkownicy", "role" }, saved);
        }
    }
}
