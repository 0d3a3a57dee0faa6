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
        private static UiContainer NewForm(string text) =>
            new UiContainer { Name = "Form".GetUniqueName(), Text = text, ObjectName = nameof(WorkOrder), ContainerType = UiContainerType.Panel };

        [Fact]
        public void NewViewIsSavedAndKeepsOneMenuEntry()
        {
            var view = NewForm("Nowy widok");

            var item = NavigationItem.Create(view, "Widoki");

            Assert.Equal("Nowy widok", UserView.GetContainter(nameof(WorkOrder), view.Name).Text);
            Assert.Equal(item.Id, NavigationItem.Create(view, "Widoki").Id);
        }

        [Fact]
        public void ViewsSavedForTheUserAndItsRoleComeBeforeTheDefault()
        {
            var view = NewForm("domyślny");
            NavigationItem.Create(view, "Widoki");
            var byRole = UserView.GetOrCreate(null, Session.LoggedUser.Roles.Single().Id, view.Name, view.ObjectName);
            view.Text = "rola";
            byRole.Content = TemplateProvider.SerializeContainer(view);
            Assert.True(byRole.Save().Succeed);
            Assert.Equal("rola", UserView.GetForm(typeof(WorkOrder), view.Name, false).Text);

            view.Text = "użytkownik";
            Assert.True(view.SaveUserTemplate(view.Name, null));

            Assert.Equal("użytkownik", UserView.GetContainter(nameof(WorkOrder), view.Name).Text);
            Assert.Equal("użytkownik", UserView.GetForm(typeof(WorkOrder), view.Name, false).Text);
        }
    }
}
