using System.Collections.Generic;

namespace Light.Model
{
    /// <summary>
    /// A type's table mapping, as TableFactory builds it: its columns, the triggers declared on
    /// its methods and whether it can be written.
    /// </summary>
    public class Table : ITable
    {
        #region Private fields

        private string name;
        private string schema;
        private string sequence;
        private AbstractColumn[] columns;
        private AbstractColumn[] keyColumns;
        private AbstractColumn autoIncrementColumn;
        private Trigger[] triggers;
        private bool readOnly;

        #endregion

        #region Constructors

        /// <summary>
        /// The key columns are the PrimaryKey columns and the AutoIncrement column the last one
        /// so declared, in the order of the given columns.
        /// </summary>
        public Table(string name, string schema, string sequence, AbstractColumn[] columns, Trigger[] triggers, bool readOnly)
        {
            this.name = name;
            this.schema = schema;
            this.sequence = sequence;
            this.columns = columns;
            this.triggers = triggers;
            this.readOnly = readOnly;

            List<AbstractColumn> keys = new List<AbstractColumn>();
            foreach (AbstractColumn column in columns)
            {
                if (column.PrimaryKey)
                    keys.Add(column);
                if (column.AutoIncrement)
                    autoIncrementColumn = column;
            }
            keyColumns = keys.ToArray();
        }

        #endregion

        #region Properties

        public string Name { get { return name; } }
        public string Schema { get { return schema; } }
        public string Sequence { get { return sequence; } }
        public AbstractColumn AutoIncrementColumn { get { return autoIncrementColumn; } }
        public AbstractColumn[] Columns { get { return columns; } }
        public AbstractColumn[] KeyColumns { get { return keyColumns; } }
        public Trigger[] Triggers { get { return triggers; } }
        public bool ReadOnly { get { return readOnly; } }

        #endregion

        #region Methods

        public AbstractColumn GetColumn(string name)
        {
            foreach (AbstractColumn column in columns)
                if (column.Name == name)
                    return column;
            return null;
        }

        #endregion
    }
}
