using System.Collections.Generic;
using Business;
using Data;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        [Fact]
        public void PersonDalStoresAndReadsPeople()
        {
            Person p = new Person();
            p.FirstName = "Ann"; p.LastName = "Lee"; p.Age = 30;
            Assert.Equal(1, new PersonDAL().AddPerson(p));
            Assert.True(p.Id > 0);
            Assert.Contains(new PersonDAL().ListPersons(), x => x.Id == p.Id);
        }
    }
}
