using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Business;
using Data;
using Light;
using Light.Validation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PersonDAL and SqlServerDao over a SqlConnection to the SQL Server stand-in that start.sh
    /// starts; each test stores people under a last name of its own.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// Maps the Person table directly with Light attributes. Log has no Column attribute, and
        /// the trigger methods write "before" or "after" plus the Id they saw into it.
        /// </summary>
        [Table("Person")]
        private class TracedPerson
        {
            public List<string> Log = new List<string>();

            [Column("Id", DbType.Int32, PrimaryKey = true, AutoIncrement = true)]
            public int Id;
            [Column(DbType.String, Size = 50)]
            public string FirstName = "Traced";
            [Column(DbType.String, Size = 50)]
            public string LastName;
            [Column(DbType.Int32)]
            public int Age = 9;

            /// <summary>
            /// Throws when LastName is null. DaoFiresTriggersInOrder expects the Dao to wrap this
            /// in a TriggerException and to leave Id at 0, so no row is inserted.
            /// </summary>
            [Trigger(Actions.BeforeInsert | Actions.BeforeUpdate | Actions.BeforeDelete)]
            private void Before()
            {
                if (LastName == null)
                    throw new InvalidOperationException("no last name");
                Log.Add("before " + Id);
            }

            /// <summary>
            /// AfterActivate is listed too, which is why an object loaded by Find carries exactly
            /// one "after" entry and no "before".
            /// </summary>
            [Trigger(Actions.AfterInsert | Actions.AfterUpdate | Actions.AfterDelete | Actions.AfterActivate)]
            private void After()
            {
                Log.Add("after " + Id);
            }
        }

        /// <summary>
        /// Declared read-only and mapping only the key, so it can be used only to check that the
        /// Dao refuses writes to this table.
        /// </summary>
        [Table("Person", ReadOnly = true)]
        private class ReadOnlyPerson
        {
            [Column("Id", DbType.Int32, PrimaryKey = true)]
            public int Id;
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, which fits the 50-character LastName
        /// column and makes a name that no other test or earlier run has used.
        /// </summary>
        private static string Unique()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static Person NewPerson(string firstName, string lastName, int age)
        {
            Person person = new Person();
            person.FirstName = firstName;
            person.LastName = lastName;
            person.Age = age;
            return person;
        }

        private static Dao OpenDao()
        {
            SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["PeopleDB"].ConnectionString);
            connection.Open();
            return new SqlServerDao(connection);
        }

        [Fact]
        public void PersonDalAddsListsGetsUpdatesAndDeletes()
        {
            string last = Unique();
            Person ann = NewPerson("Ann", last, 30), bob = NewPerson("Bob", last, 40);
            // Each add is expected to report one row and to write the generated key back into Id,
            // in ascending order, and to clear IsDirty.
            Assert.Equal(1, new PersonDAL().AddPerson(ann));
            Assert.Equal(1, new PersonDAL().AddPerson(bob));
            Assert.True(ann.Id > 0 && bob.Id > ann.Id);
            Assert.False(ann.IsDirty);
            Assert.Equal(new[] { ann.Id, bob.Id }, new PersonDAL().ListPersons().Where(p => p.LastName == last).Select(p => p.Id));

            Person stored = new PersonDAL().GetPerson(bob.Id);
            Assert.Equal("Bob", stored.FirstName);
            Assert.False(stored.IsDirty);
            stored.Age = 41;
            Assert.True(stored.IsDirty);
            Assert.Equal(1, new PersonDAL().UpdatePerson(stored));
            // stored is no longer dirty after the first update, so a second update is expected to
            // write nothing and return 0.
            Assert.Equal(0, new PersonDAL().UpdatePerson(stored));
            Assert.Equal(41, new PersonDAL().GetPerson(bob.Id).Age);

            Assert.Equal(1, new PersonDAL().DeletePerson(ann));
            Assert.Null(new PersonDAL().GetPerson(ann.Id));
        }

        [Fact]
        public void PersonDalRefusesInvalidAndSkipsUnchangedPeople()
        {
            string last = Unique();
            // An empty first name is invalid and throws, while a fresh Person is not dirty and is
            // skipped with 0 before any validation; neither call may store a row.
            Assert.Throws<ValidationException>(() => new PersonDAL().AddPerson(NewPerson("", last, 0)));
            Assert.Equal(0, new PersonDAL().AddPerson(new Person()));
            Assert.DoesNotContain(new PersonDAL().ListPersons(), p => p.LastName == last);
        }

        [Fact]
        public void DaoSelectsByAQuery()
        {
            string last = Unique();
            using (Dao dao = OpenDao())
            {
                foreach (int age in new[] { 20, 50, 35 })
                    dao.Insert(NewPerson("Query", last, age));
                // With ages 20, 50 and 35, the filter @age 25 drops 20 and the DESC order puts 50
                // before 35, giving { 50, 35 }.
                Query query = new Query("[LastName] = @last AND [Age] > @age", "[Age] DESC");
                query.AddParam("@last", DbType.String, last);
                query.AddParam("@age", DbType.Int32, 25);
                Assert.Equal(new[] { 50, 35 }, dao.Select<Person>(query).Select(p => p.Age));
            }
        }

        [Fact]
        public void DaoFiresTriggersInOrder()
        {
            using (Dao dao = OpenDao())
            {
                TracedPerson person = new TracedPerson();
                person.LastName = Unique();
                dao.Insert(person);
                dao.Update(person);
                // The first "before" sees Id 0 because the key is generated only by the insert;
                // every later entry sees the stored Id.
                Assert.Equal(new[] { "before 0", "after " + person.Id, "before " + person.Id, "after " + person.Id }, person.Log);
                Assert.Equal(new[] { "after " + person.Id }, dao.Find<TracedPerson>(person.Id).Log);

                TracedPerson nameless = new TracedPerson();
                Assert.IsType<InvalidOperationException>(Assert.Throws<TriggerException>(() => dao.Insert(nameless)).InnerException);
                Assert.Equal(0, nameless.Id);
            }
        }

        [Fact]
        public void DaoRefusesToWriteAReadOnlyTable()
        {
            // The attempt must fail with a LightException before any row is written.
            using (Dao dao = OpenDao())
                Assert.Throws<LightException>(() => dao.Insert(new ReadOnlyPerson()));
        }
    }
}
