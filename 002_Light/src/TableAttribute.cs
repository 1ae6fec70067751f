using System;

namespace Light
{
    /// <summary>
    /// Maps a class to a table. An empty Name is replaced by the class name when the table is
    /// built; Inherit makes the build crawl into a base class that has its own TableAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    public class TableAttribute : Attribute
    {
        private string name;
        private string schema;
        private string sequence;
        private bool inherit;
        private bool readOnly;

        public TableAttribute() { }
        public TableAttribute(string name) { this.name = name; }

        public string Name { get { return name; } set { name = value; } }
        public string Schema { get { return schema; } set { schema = value; } }
        public string Sequence { get { return sequence; } set { sequence = value; } }
        public bool Inherit { get { return inherit; } set { inherit = value; } }

        /// <summary>
        /// A read-only table can be read but refuses inserts, updates and deletes.
        /// </summary>
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; } }
    }
}
