/*
 * Holds a where clause, an order clause and a parameter list describing a query, with fluent
 * setters that return the same instance for chaining. Equality and hashing look only at the two
 * clauses, so queries differing just in parameters compare equal.
 */
using System;
using System.Collections.Generic;

using System.Data;
using Light.Model;

namespace Light {
	public sealed class Query : IEquatable<Query> {  
        string whereClause;
        string orderClause;
        /// <summary>
        /// Starts with room for three entries; the list itself is never null, so the adding methods
        /// need no check.
        /// </summary>
        List<Parameter> parameters = new List<Parameter>(3);

        public Query() : this(null) {        
        }

        public Query(string whereClause) : this(whereClause, null, null) {        
        }
        public Query(string whereClause, string orderClause) : this(whereClause, orderClause, null) {        
        }

        public Query(string whereClause, Parameter[] parameters) : this(whereClause, null, parameters) {
        }

        public Query(string whereClause, string orderClause, Parameter[] parameters) {
            this.whereClause = whereClause;
            this.orderClause = orderClause;

            // A null array leaves the list empty instead of failing.
            if(parameters != null)
                this.parameters.AddRange(parameters);
        }

        #region Property

        #region Where

        public string Where {
            get {
                return whereClause;
            }
            set {
                whereClause = value;
            }
        }

        #endregion	
	
        #region Order

        public string Order {
            get {
                return orderClause;
            }
            set {
                orderClause = value;
            }
        }

        #endregion	
        #region Parameters        
        
        /// <summary>
        /// Returns the live list, so callers can add or remove parameters directly through it.
        /// </summary>
        public IList<Parameter> Parameters {
            get {
                return parameters;
            }
        }

        public void AddParam(DbType dbtype, object value) {
            // These overloads fill absent arguments with an empty name and zero size, precision
            // and scale, all ending in the six-argument form.
            AddParam("", dbtype, value);
        }

        public void AddParam(string name, DbType dbtype, object value) {
            AddParam(name, dbtype, 0, value);
        }

        public void AddParam(DbType dbtype, int size, object value) {
            AddParam("", dbtype, size, value);
        }

        public void AddParam(string name, DbType dbtype, int size, object value) {
            AddParam(name, dbtype, size, 0, 0, value);
        }

        public void AddParam(DbType dbtype, int size, byte precision, byte scale, object value) {
            AddParam("", dbtype, size, precision, scale, value);
        }

        /// <summary>
        /// Builds a new Parameter on each call; reusing a name appends another entry instead of
        /// replacing the earlier one.
        /// </summary>
        public void AddParam(string name, DbType dbtype, int size, byte precision, byte scale, object value) {
            Parameter p = new Parameter();
            p.ParameterName = name;
            p.DbType = dbtype;
            p.Size = size;
            p.Precision = precision;
            p.Scale = scale;

            p.Value = value;
            parameters.Add(p);
        }

        public Query Add(Parameter parameter) {
            parameters.Add(parameter);
            return this;
        }

        public Query Add(params Parameter[] parameters) {
            this.parameters.AddRange(parameters);
            return this;
        }
        #endregion

        #endregion

        #region Method

        public Query SetWhere(string whereClause) {
            this.whereClause = whereClause;
            return this;
        }

        public Query SetOrder(string orderClause) {
            this.orderClause = orderClause;
            return this;
        }


        public override bool Equals(object obj) {
            // The is test fails for null, so a null argument returns false before reaching the
            // typed overload.
            if(obj is Query)
                return Equals((Query)obj);
            return false;
        }

        /// <summary>
        /// Parameters are not compared, so a query with one parameter equals one with none when
        /// both clauses match.
        /// </summary>
        public bool Equals(Query other) {
            return 
                (whereClause == null ? other.whereClause == null : whereClause.Equals(other.whereClause)) &&
                (orderClause == null ? other.orderClause == null : orderClause.Equals(other.orderClause))
                ;
        }

        /// <summary>
        /// This hashes the two clauses that Equals compares, so equal queries hash alike.
        /// </summary>
        public override int GetHashCode() {
            // XOR makes the hash symmetric: where "a" with order "b" hashes the same as where "b"
            // with order "a".
            return (whereClause == null ? 0 : whereClause.GetHashCode()) ^ (orderClause == null ? 0 : orderClause.GetHashCode());
        }

        /// <summary>
        /// Query object that represents an unsetted value
        /// </summary>
        public static Query Null {
            // Returns a null reference, not an empty Query instance.
            get {
                return null;
            }
        }

        public Query Clone() {
            // The new query gets its own list, but each Parameter object is added as is, so both
            // queries share those objects.
            Query copy = new Query(whereClause, orderClause);
            foreach(Parameter p in parameters)
                copy.Add(p);
            return copy;
        }

        #endregion

    }
}
