/*
 * Unit tests of the Light mapping and validation library and of Business.Person, run without any
 * database. Private classes declare tables through attributes so that TableFactory.Build can be
 * checked on inheritance, a TableRef redirect, member mappings and malformed declarations. Other
 * tests pin down how QueueCache evicts entries and how it behaves under concurrent use, how
 * BrokenRuleList filters rules, the boundary values of CommonRules, the copy and equality rules of
 * Query, and the rules and dirty tracking of Person.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using Business;
using Light;
using Light.Model;
using Light.Validation;
using Xunit;

namespace Tests
{
    public class LightTests
    {
        /// <summary>
        /// Inherit = true lets a derived table take over its Key primary key and its AfterActivate
        /// trigger.
        /// </summary>
        [Table(Inherit = true)]
        private class Base
        {
            [Column(DbType.Int32, PrimaryKey = true)]
            public int Key;

            [Trigger(Actions.AfterActivate)]
            private void Activated() { }
        }

        /// <summary>
        /// Mapping maps the private field hidden to a column named Hidden. The test expects the
        /// columns in the order Hidden, Name, Id, Key: mapped members first, then the class's own
        /// members, then Base's Key.
        /// </summary>
        [Table("Things", Schema = "dbo", Inherit = true), Mapping("hidden", DbType.String, Name = "Hidden")]
        private class Thing : Base
        {
            private string hidden;

            [Column(DbType.String, Size = 20)]
            public string Name { get; set; }

            [Column("Id", DbType.Int32, AutoIncrement = true)]
            private int id;
        }

        /// <summary>
        /// Building ThingRef is expected to give Thing's table, so the TableRef redirect is
        /// followed.
        /// </summary>
        [TableRef(typeof(Thing))]
        private class ThingRef { }

        /// <summary>
        /// Has no Table attribute, so Build must reject it.
        /// </summary>
        private class Unmapped { }

        /// <summary>
        /// The Mapping names a member, Missing, that the class does not have, so Build must reject
        /// it.
        /// </summary>
        [Table, Mapping("Missing", DbType.Int32)]
        private class BadMapping { }

        /// <summary>
        /// Concurrency is set through a class-level Mapping on a property rather than through a
        /// Column attribute.
        /// </summary>
        [Table, Mapping("Stamp", DbType.Int32, Concurrency = true)]
        private class Stamped
        {
            public int Stamp { get; set; }
        }

        [Fact]
        public void TableFactoryBuildsColumnsKeysAndTriggersThroughTheTree()
        {
            Table table = TableFactory.Build(typeof(ThingRef));
            Assert.Equal("Things", table.Name);
            Assert.Equal("dbo", table.Schema);
            Assert.Equal(new[] { "Hidden", "Name", "Id", "Key" }, table.Columns.Select(c => c.Name));
            Assert.Equal(20, table.GetColumn("Name").Size);
            Assert.Equal("Key", table.KeyColumns.Single().Name);
            Assert.Same(table.GetColumn("Id"), table.AutoIncrementColumn);
            Assert.Equal(Actions.AfterActivate, table.Triggers.Single().Action);
            Assert.True(TableFactory.Build(typeof(Stamped)).GetColumn("Stamp").Concurrency);
        }

        [Fact]
        public void TableFactoryRejectsBadDeclarations()
        {
            Assert.Throws<DeclarationException>(() => TableFactory.Build(typeof(Unmapped)));
            Assert.Throws<DeclarationException>(() => TableFactory.Build(typeof(BadMapping)));
        }

        [Fact]
        public void QueueCacheEvictsTheOldestEntries()
        {
            QueueCache cache = new QueueCache(20);
            for (int i = 0; i < 20; i++)
                cache.Put("k" + i, i);
            // Shrinking from 20 entries to 12 is expected to drop the eight oldest, k0 to k7.
            // Adding k20 to k8..k19 then leaves only k15..k20, so seven entries go at once, and
            // reading k8 did not protect it.
            cache.Size = 12;
            Assert.Null(cache.Get("k7"));
            Assert.Equal(8, cache.Get("k8"));
            cache.Put("k20", 20);
            Assert.Null(cache.Get("k14"));
            Assert.Equal(new object[] { "k15", "k16", "k17", "k18", "k19", "k20" }, cache.Cast<object>());
        }

        [Fact]
        public void QueueCacheServesThreadsThatShareIt()
        {
            QueueCache cache = new QueueCache(10);
            Exception error = null;
            // Four background threads each make 100000 puts and gets on a cache of 10 entries. A
            // thread that throws stores its exception in error, and Join waits at most 30 seconds,
            // so a deadlock fails the test instead of hanging it.
            Thread[] threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
            {
                try
                {
                    for (int i = 0; i < 100000; i++)
                    {
                        cache.Put(t + "k" + i, i);
                        cache.Get(t + "k" + (i - 1));
                    }
                }
                catch (Exception e) { error = e; }
            }) { IsBackground = true }).ToArray();
            foreach (Thread thread in threads)
                thread.Start();
            Assert.All(threads, thread => Assert.True(thread.Join(TimeSpan.FromSeconds(30))));
            Assert.Null(error);
        }

        [Fact]
        public void BrokenRuleListFiltersByPropertyOrGroup()
        {
            BrokenRuleList list = new BrokenRuleList();
            list.AddRule(new PropertyRule("a", "A", "Name", false));
            list.AddRule(new GroupRule("b", "B", "G", false));
            list.AddRule(new Light.Validation.Rule("c", "C", false));
            list.AddRule(new Light.Validation.Rule("c", "C", true));
            Assert.Equal(2, list.Count);
            list.PropertyFilter = "Name";
            Assert.Equal("a", list.Single().Name);
            // Setting GroupFilter clears PropertyFilter, so the two filters never combine; only
            // the group rule "b" remains.
            list.GroupFilter = "G";
            Assert.Null(list.PropertyFilter);
            Assert.Equal("b", list.Single().Name);
        }

        [Fact]
        public void CommonRulesCheckTheirValues()
        {
            // Whitespace counts as a value, null passes MaxLength, and zero counts as positive.
            Assert.False(CommonRules.StringRequired(""));
            Assert.True(CommonRules.StringRequired(" "));
            Assert.True(CommonRules.MaxLength(null, 1));
            Assert.False(CommonRules.MaxLength("ab", 1));
            Assert.False(CommonRules.MinLength("a", 2));
            Assert.True(CommonRules.IsPositive(0));
            Assert.False(CommonRules.IsPositive(-1));
        }

        [Fact]
        public void QueryCloneSharesParametersAndEqualsComparesClauses()
        {
            Query query = new Query("[Age] > @age", "[Age]");
            query.AddParam("@age", DbType.Int32, 1);
            // The copy shares the parameter objects but not the list, so adding to the copy leaves
            // the original with one parameter. Equals and GetHashCode compare the clauses only, so
            // a query without the order clause differs.
            Query copy = query.Clone();
            Assert.Same(query.Parameters[0], copy.Parameters[0]);
            copy.AddParam(DbType.Int32, 2);
            Assert.Single(query.Parameters);
            Assert.True(query.Equals(copy));
            Assert.Equal(query.GetHashCode(), copy.GetHashCode());
            Assert.False(query.Equals(new Query("[Age] > @age")));
        }

        [Fact]
        public void PersonRulesAndIsDirty()
        {
            Person person = new Person();
            Assert.False(person.IsDirty);
            Assert.False(person.IsValid);
            Assert.Equal(new[] { "FirstNameREQ", "LastNameREQ", "AgeMAX" }, person.BrokenRules.Select(r => r.Name));
            // 51 characters is one over the 50-character limit, so FirstNameLEN becomes the only
            // broken rule until the name is shortened.
            person.FirstName = new string('x', 51);
            person.LastName = "Lee";
            person.Age = 1;
            Assert.True(person.IsDirty);
            Assert.False(person.IsValid);
            Assert.Equal("FirstNameLEN", person.BrokenRules.Single().Name);
            person.FirstName = "Ann";
            Assert.True(person.IsValid);
        }
    }
}
