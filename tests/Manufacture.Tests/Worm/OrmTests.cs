/*
 * Tests the DbObject mapping against MariaDB, with each test on its own schema. Customer has a
 * unique code and a switch that makes OnAfterSave fail. Order maps a foreign key, a decimal
 * backing field, a nullable date, an enum, a bool, a TimeSpan and a required string. The tests
 * cover the full create, query, update and delete cycle, the translation of LINQ expressions to
 * SQL, and how failed saves are reported and rolled back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Worm;
using Xunit;

namespace Manufacture.Tests.Worm
{
    public class OrmTests
    {
        public enum Kind { Plain, Special }

        [DbTable("Customer")]
        public class Customer : DbObject<Customer>
        {
            /// <summary>
            /// While this static flag is set, every Customer save ends with an error from
            /// OnAfterSave. FailingSave sets it and clears it in finally.
            /// </summary>
            public static bool FailAfterSave;

            /// <summary>
            /// Unique makes a second row with the same Code fail in the database.
            /// </summary>
            [DbField(100, FieldFlags.Unique)]
            public string Code { get; set; }

            /// <summary>
            /// The error is added after the row is written. Only with provider transactions on is
            /// the insert undone.
            /// </summary>
            protected override void OnAfterSave(Result result)
            {
                if (FailAfterSave)
                    result.AddError("after save");
            }
        }

        [DbTable("Order")]
        public class Order : DbObject<Order>
        {
            /// <summary>
            /// The loaded Customer is cached here. CustomerId holds the actual mapped value.
            /// </summary>
            private Customer _customer;

            [DbField(FieldFlags.Indexed)]
            public int CustomerId { get; set; }

            [DbForeignKey("CustomerId")]
            public Customer Customer
            {
                // On first read the customer is loaded by CustomerId and then reused.
                get => _customer ?? (_customer = DbObject<Customer>.Get(CustomerId));
                // Assigning a customer also sets CustomerId. Null sets it to ZeroId.
                set { _customer = value; CustomerId = value?.Id ?? ZeroId; }
            }

            /// <summary>
            /// The attribute sits on the private field and maps it to column Qty with precision 18
            /// and scale 4. The property writes through Set.
            /// </summary>
            [DbField("Qty", 18, 4)] private decimal _qty;
            public decimal Qty { get => _qty; set => Set(ref _qty, value); }

            /// <summary>
            /// Nullable lets Due be stored and read back as null.
            /// </summary>
            [DbField(FieldFlags.Nullable)]
            public DateTime? Due { get; set; }

            [DbField]
            public Kind Kind { get; set; }

            [DbField]
            public bool Closed { get; set; }

            [DbField]
            public TimeSpan Duration { get; set; }

            /// <summary>
            /// Required makes a save with an empty Note fail, with the message naming Note.
            /// </summary>
            [DbField(FieldFlags.Required)]
            public string Note { get; set; }
        }

        [Fact]
        public void MappedObjects_AreCreatedSavedQueriedUpdatedAndDeleted()
        {
            // Both tables are created in the OrmJob schema, so the rows of this test start from
            // empty tables.
            Assert.True(TestDatabase.Fresh<Customer>("OrmJob").CreateTable().Succeed);
            Assert.True(TestDatabase.Fresh<Order>("OrmJob").CreateTable().Succeed);
            var customer = new Customer { Code = "C1" };
            Assert.True(customer.Save().Succeed);
            var due = new DateTime(2026, 3, 1, 10, 30, 0);
            // The quote in "a'b" checks that text values survive the round trip.
            var order = new Order { Customer = customer, Qty = 2.5m, Due = due, Kind = Kind.Special, Duration = TimeSpan.FromMinutes(90), Note = "a'b" };
            Assert.True(order.Save().Succeed);
            Assert.True(order.Id > 0);

            // The enum, the date comparison and the negated bool must all translate to SQL for
            // this row to be found.
            var loaded = DbObject<Order>.Get(o => o.Kind == Kind.Special && o.Due >= due && !o.Closed);
            Assert.Equal(order.Id, loaded.Id);
            Assert.Equal(2.5m, loaded.Qty);
            Assert.Equal(TimeSpan.FromMinutes(90), loaded.Duration);
            Assert.Equal("a'b", loaded.Note);
            Assert.Equal("C1", loaded.Customer.Code);
            // The condition goes through the Customer foreign key to the customer's Code.
            Assert.Equal(order.Id, DbObject<Order>.Get(o => o.Customer.Code == "C1" && o.Qty > 2).Id);

            loaded.Closed = true;
            // Setting Due to null stores NULL, and the reload below reads it back as null.
            loaded.Due = null;
            Assert.True(loaded.Save().Succeed);
            var reloaded = DbObject<Order>.Get(loaded.Id);
            Assert.True(reloaded.Closed);
            Assert.Null(reloaded.Due);

            Assert.True(reloaded.Delete().Succeed);
            // Get by Id returns null once the row is deleted.
            Assert.Null(DbObject<Order>.Get(order.Id));
        }

        [Fact]
        public void Expressions_SelectTheRowsCSharpWould()
        {
            TestDatabase.Fresh<Customer>("OrmQuery").CreateTable();
            var codes = new[] { "A1", "A2", "B1", "B2", "C" };
            foreach (var code in codes)
                new Customer { Code = code }.Save();
            var wanted = new[] { "B1", "C", "X" };
            string prefix = "A";

            // Loads the selection and returns its codes sorted, so the comparisons do not depend
            // on database order.
            string[] Codes(DbObjectSelector<Customer> s) => s.Load().Select(c => c.Code).OrderBy(c => c).ToArray();

            // The captured prefix matches A1 and A2, and the array matches B1 and C. The "X" in
            // the array matches no row.
            Assert.Equal(new[] { "A1", "A2", "B1", "C" }, Codes(DbObject<Customer>.Where(c => c.Code.StartsWith(prefix) || wanted.Contains(c.Code))));
            // An IN with an empty array adds no rows to the Or, so only the codes containing "2"
            // remain.
            Assert.Equal(new[] { "A2", "B2" }, Codes(DbObject<Customer>.Where(c => c.Code.Contains("2")).Or().WhereIn(c => c.Code, new string[0])));
            // Negating the Or removes exactly C and B1.
            Assert.Equal(new[] { "A1", "A2", "B2" }, Codes(DbObject<Customer>.Where(c => !(c.Code == "C" || c.Code == "B1"))));
            // In Like, "_" matches one character, so "_1" selects A1 and B1.
            Assert.Equal(new[] { "A1", "B1" }, Codes(DbObject<Customer>.Where(c => c.Code.Like("_1"))));
            Assert.Equal(5, DbObject<Customer>.All().Count());
            Assert.Equal("C", DbObject<Customer>.All().OrderByDesc(c => c.Code).Get().Code);
            // GetVector reads one column into a list: the Ids of B1 and B2.
            Assert.Equal(2, DbObject<Customer>.Where(c => c.Code.StartsWith("B")).GetVector<int>("Id").Count);
            // Deleting through a selection removes A1 and A2, leaving 3 of the 5 rows.
            Assert.True(DbObject<Customer>.Where(c => c.Code.StartsWith("A")).Delete().Succeed);
            Assert.Equal(3, DbObject<Customer>.All().Count());
        }

        [Fact]
        public void FailingSave_IsReportedInResult()
        {
            TestDatabase.Fresh<Customer>("OrmFail").CreateTable();
            Assert.True(new Customer { Code = "DUP" }.Save().Succeed);

            // The second "DUP" breaks the unique index. The save fails, the object stays new, and
            // the database's "Duplicate" error appears in the result text.
            var duplicate = new Customer { Code = "DUP" };
            var result = duplicate.Save();

            Assert.True(result.Fail);
            Assert.True(duplicate.IsNew);
            Assert.Contains("Duplicate", result.ToString());
            // With transactions on, the after-save error rolls back the insert, so "UNDONE" is not
            // found afterwards.
            DbObject<Customer>.Provider.UseTransactions = true;
            Customer.FailAfterSave = true;
            try
            {
                var undone = new Customer { Code = "UNDONE" }.Save();
                Assert.True(undone.Fail);
            }
            finally
            {
                Customer.FailAfterSave = false;
                DbObject<Customer>.Provider.UseTransactions = false;
            }
            Assert.Null(DbObject<Customer>.Get(c => c.Code == "UNDONE"));

            TestDatabase.Fresh<Order>("OrmFail");
            // An empty string counts as missing for a Required field. The only message names the
            // Note property.
            var unnoted = new Order { Note = "" }.Save();
            Assert.True(unnoted.Fail);
            Assert.Equal("Note", unnoted.Messages.Single().PropertyName);
        }
    }
}
