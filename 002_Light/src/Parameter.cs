/*
 * Carries one value's parameter name, type, size, precision and scale; Dao copies it onto a
 * command parameter, built from a Query or from a mapped column.
 */
using System.Data;

namespace Light
{
    /// <summary>
    /// A value that a Query hands to the database as a parameter.
    /// </summary>
    public class Parameter
    {
        private string parameterName;
        private DbType dbType;
        private int size;
        private byte precision;
        private byte scale;
        private object value;

        public string ParameterName { get { return parameterName; } set { parameterName = value; } }
        public DbType DbType { get { return dbType; } set { dbType = value; } }
        /// <summary>
        /// Dao copies Size onto the command parameter only when it is above zero.
        /// </summary>
        public int Size { get { return size; } set { size = value; } }
        public byte Precision { get { return precision; } set { precision = value; } }
        public byte Scale { get { return scale; } set { scale = value; } }
        /// <summary>
        /// Dao sends a null Value as DBNull.
        /// </summary>
        public object Value { get { return value; } set { this.value = value; } }
    }
}
