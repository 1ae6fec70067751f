namespace Light.Model
{
    /// <summary>
    /// This is a table mapping read-only at this level, with no members for changing columns.
    /// </summary>
    public interface ITable
    {
        #region Properties

        /// <summary>
        /// Gets the table name.
        /// </summary>
        string Name
        { get; }

        /// <summary>
        /// Gets the table's schema.
        /// </summary>
        string Schema
        { get; }


        /// <summary>
        /// Gets the table sequence. 
        /// </summary>
        /// <remarks>OBSOLETE: This property is going to be automatically set from the triggers</remarks>
        string Sequence
        { get; }

        /// <summary>
        /// Gets the AutoIncrement column if exists.
        /// </summary>
        AbstractColumn AutoIncrementColumn
        { get; }

        /// <summary>
        /// Gets the column list.
        /// </summary>
        AbstractColumn[] Columns
        { get; }

        /// <summary>
        /// Gets the list of columns that are part of the primary key.
        /// </summary>
        AbstractColumn[] KeyColumns
        { get; }
        #endregion

        #region Methods

        /// <summary>
        /// Finds a column by its name.
        /// </summary>
        /// <param name="name">Column's name</param>
        /// <returns>The column.</returns>
        AbstractColumn GetColumn(string name);

        #endregion
    }
}
