/*
 * Reads, lists, deletes, inserts and updates Person records through the Dao inherited from
 * DALBase, with each database call made inside a using block over DB.
 */
using System.Collections.Generic;
using System.Linq;
using Business;
using Light.Validation;

namespace Data
{
    public class PersonDAL : DALBase
    {
        public Person GetPerson(int id)
        {
            using (this.DB)
            {
                return this.DB.Find<Person>(id);
            }
        }

        public List<Person> ListPersons()
        {
            using (this.DB)
            {
                return this.DB.Select<Person>();
            }
        }

        public int DeletePerson(Person ent)
        {
            using (this.DB)
            {
                return this.DB.Delete<Person>(ent);
            }
        }

        public int AddPerson(Person ent)
        {
            // An unchanged entity is skipped and reports 0 rows, with no validation or database
            // access.
            if (!ent.IsDirty) return 0;
            // An invalid entity throws before the Dao is touched, so nothing is written.
            if (!ent.IsValid)
                throw new ValidationException();
            using (this.DB)
            {
                try
                {
                    return this.DB.Insert<Person>(ent);
                }
                catch (System.Data.Common.DbException de)
                {
                    throw de;
                }
            }
        }
        public int UpdatePerson(Person ent)
        {
            // Same guard order as AddPerson: a clean entity returns 0 and an invalid one throws
            // ValidationException.
            if (!ent.IsDirty) return 0;
            if (!ent.IsValid)
                throw new ValidationException();
            using (this.DB)
            {
                return this.DB.Update<Person>(ent);
            }
        }

    }
}
