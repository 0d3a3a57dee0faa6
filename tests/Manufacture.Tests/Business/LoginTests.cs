/*
 * Replays a login in the program's order: log on, check the licence, give admin an extra seat,
 * check the seats, and log out a refused attempt. On the demo version with admin's session open,
 * there are two seats, so a second user fits and a third is refused. The finally block logs admin
 * back in so later tests keep a current user. The second test adds the post-login prefilter, which
 * hides sales orders closed by hand in the ERP while still listing lines closed one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Enova;
using Lorvirix.Manufacture.Business;
using Worm;
using Worm.Authentication;
using Worm.Core;
using Worm.Resource;
using Xunit;
using static Manufacture.Tests.Business.BusinessDatabase;

namespace Manufacture.Tests.Business
{
    /// <summary>A login in the program's order (AppBase.Login, App's hooks) on the demo version, and what it sets up.</summary>
    [Collection("Business")]
    public class LoginTests
    {
        public LoginTests(BusinessDatabase db) { }

        /// <summary>AppBase.Login's attempt in a new process, to the seat check; a refused one is logged out (SetLoginMessage).</summary>
        private static Result Login(string login, string password)
        {
            // The limit is opened wide so LogOn is not blocked. The licence check is then expected
            // to set the version's limit.
            Session.MaxSessions = int.MaxValue;
            Assert.True(new User().LogOn(login, password).Succeed);
            Assert.True(ManufactureModule.CheckLicence("systemu Lorvirix Produkcja", true).Succeed);
            // App.OnBeforeLogin (003, WPF): admin's seat is extra.
            var admin = User.Get("admin");
            // The extra seat applies when admin logs in or already has a session. With the
            // fixture's admin session, the demo limit goes from 1 to 2.
            if (login == "admin" || DbObject<Session>.All().Any(s => s.UserId == admin.Id))
                Session.MaxSessions++;
            var result = Session.CheckMaxSessions();
            // A refused attempt logs out, so it does not keep the user's login.
            if (result.Fail) new User().LogOut();
            return result;
        }

        [Fact]
        public void LoginPastTheDemoSeatIsRefusedWhileAdminKeepsItsExtraSeat()
        {
            string jan = Code("jan"), ewa = Code("ewa");
            foreach (var login in new[] { jan, ewa })
                Assert.True(new User { LoginName = login, Name = login, Password = "x" }.Save().Succeed);
            try
            {
                // The fixture's admin session plus jan's fill both seats.
                Assert.True(Login(jan, "x").Succeed);

                var refused = Login(ewa, "x");

                // The message carries the limit of 2: the demo's one seat plus admin's.
                Assert.Equal(string.Format(Strings.MaxSessionsReached, 2), refused.Messages.Single().Text);
                Assert.False(Session.IsUserLogged);
                // Only the admin and jan sessions remain.
                Assert.Equal(2, DbObject<Session>.All().Count());
            }
            finally
            {
                var janId = User.Get(jan).Id;
                // Removes jan's session, logs in as admin again to restore the current user, and
                // puts the limit back to one.
                DbObject<Session>.Where(s => s.UserId == janId).Delete();
                Assert.True(Login("admin", "admin").Succeed);
                Session.MaxSessions = 1;
            }
        }

        [Fact]
        public void SalesOrderLinesLoadAfterTheLoginPrefilter_WhichHidesOrdersClosedByHand()
        {
            var item = NewItem(ItemType.Manufacture);
            var def = new DocumentDef { Shortcut = Code("ZO"), Direction = -1 };
            Assert.True(def.Save().Succeed);
            // Two orders, each with two lines of 2.
            var ids = new int[2];
            for (int i = 0; i < 2; i++)
            {
                var doc = new SalesOrderDocument { Shortcut = Code("ZO"), DocumentDefId = def.Id, Date = DateTime.Today, OperationDate = DateTime.Today, StoreId = 1 };
                Assert.True(doc.Save().Succeed);
                ids[i] = doc.Id;
                for (int nr = 1; nr <= 2; nr++)
                    Assert.True(new SalesOrderDocumentLine { DocumentId = doc.Id, LineNr = nr, OrdinalNo = nr, ArticleId = item.ArticleId.Value, Name = item.Name, Quantity = 2, Um = "szt", BaseUm = "szt" }.Save().Succeed);
            }
            // In the ERP, the first order's lines are closed by hand, the second order's first line only.
            Factory.Provider.ExecuteNonQuery("UPDATE PozycjeDokHan SET StatusPozycji = 1 WHERE Dokument = @a OR (Dokument = @b AND Ident = 1)",
                new Dictionary<string, TypedValue> { ["a"] = new TypedValue(typeof(int), ids[0]), ["b"] = new TypedValue(typeof(int), ids[1]) });
            try
            {
                // App.OnAfterLogin (003, WPF), with the installed setting.
                if (!ManufactureModule.Settings.ShowManuallyIssueSalesOrder)
                    DbObject<SalesOrderLine>.Adapter.Prefilter += " AND (ZOrr <> 2)";

                // The lines are loaded with the prefilter in force.
                var lines = DbObject<SalesOrderLine>.Where(l => l.DocumentId == ids[0] || l.DocumentId == ids[1]).Load().ToList();

                // The first order is hidden entirely. The second shows both lines: its closed line
                // has 0 to do and the other has 2.
                Assert.Equal(new[] { (ids[1], 0.0), (ids[1], 2.0) }, lines.Select(l => (l.DocumentId, l.ToDoQty)).OrderBy(l => l.Item2));
            }
            finally
            {
                // The prefilter is cleared so later queries in the collection are not filtered.
                DbObject<SalesOrderLine>.Adapter.Prefilter = null;
            }
        }
    }
}
