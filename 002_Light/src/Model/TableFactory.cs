using System;

using System.Reflection;
using System.Collections.Generic;

namespace Light.Model
{
    /// <summary>
    /// Manages instances of the Table class
    /// </summary>
    /// <remarks>
    /// Automatically created if it does not exist.
    /// </remarks>
    public static class TableFactory
    {

        // Bitmask used to retrieve members from a master class (and not the children)
        private const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// DeclaredOnly makes each step of the inheritance crawl see only its own members, so no
        /// column or trigger is added twice.
        /// </summary>
        private const BindingFlags DECLARED_FLAGS = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A type with TableRef is built from the referenced type. The recursion has no cycle
        /// guard, so two types that reference each other overflow the stack.
        /// </summary>
        public static Table Build(Type type){

            // If the type is decorated with TableRef, we build a Table with the
            // definition of the referenced type.
            if(type.IsDefined(typeof(TableRefAttribute), false)){
                TableRefAttribute att = (TableRefAttribute)type.GetCustomAttributes(typeof(TableRefAttribute), false)[0];
                return Build(att.RefType); 
            }
            
            // If the type is not decorated with the Table attribute, an exception is thrown.
            if(!type.IsDefined(typeof(TableAttribute), false))
                throw new DeclarationException("Type " + type.Name + " does not have the Table attribute.");

            // Only one TableAttribute can be applied to a Type.
            TableAttribute tblatt = (TableAttribute)type.GetCustomAttributes(typeof(TableAttribute), false)[0];
            // This writes the default name back into the cached attribute instance, so it persists
            // for later reads of that attribute.
            if(string.IsNullOrEmpty(tblatt.Name))
                tblatt.Name = type.Name;
            
			List<AbstractColumn> columns = new List<AbstractColumn>();
            List<Trigger> triggers = new List<Trigger>();

            object[] array = type.GetCustomAttributes(typeof(MappingAttribute), false);
            foreach(MappingAttribute mapping in array){
                AbstractColumn column = null;
                // An uppercase first letter tries a property before a field, and lowercase tries a
                // field first. An empty MemberName throws IndexOutOfRangeException here.
                if(char.IsUpper(mapping.MemberName[0])) {
                    PropertyInfo info = type.GetProperty(mapping.MemberName, FLAGS);
                    if(info != null)
                        column = new PropertyColumn(info, mapping.Name, mapping.DBType, mapping.Size, mapping.Precision, mapping.Scale, mapping.PrimaryKey, mapping.AutoIncrement, mapping.Concurrency);
                    else {
                        FieldInfo finfo = type.GetField(mapping.MemberName, FLAGS);
                        if(finfo != null)
                            column = new FieldColumn(finfo, mapping.Name, mapping.DBType, mapping.Size, mapping.Precision, mapping.Scale, mapping.PrimaryKey, mapping.AutoIncrement, mapping.Concurrency); 
                    }
                } 
                else { // lowercase
                    FieldInfo finfo = type.GetField(mapping.MemberName, FLAGS);
                        if(finfo != null)
                            column = new FieldColumn(finfo, mapping.Name, mapping.DBType, mapping.Size, mapping.Precision, mapping.Scale, mapping.PrimaryKey, mapping.AutoIncrement, mapping.Concurrency); 
                    else {
                        PropertyInfo info = type.GetProperty(mapping.MemberName, FLAGS);
                        if(info != null)
                            column = new PropertyColumn(info, mapping.Name, mapping.DBType, mapping.Size, mapping.Precision, mapping.Scale, mapping.PrimaryKey, mapping.AutoIncrement, mapping.Concurrency);
                    }
                }
                // A Mapping that matches neither a property nor a field fails the whole build
                // instead of being skipped.
                if(column != null) 
                    columns.Add(column);
                else
                    throw new DeclarationException("Type " + type.Name + " has a Mapping for an invalid member.");
            }

            // GetProperties does not return inherited properties...
            Type nextType = type;
            // The crawl continues only while each visited class has Inherit set and its base class
            // has its own TableAttribute.
            TableAttribute nextAtt = tblatt;

            // Loop until we have crawled all the tree.
            do {
            // The derived type's columns and triggers are added first, then each base class's in
            // turn.
            ProcessProperties(nextType, columns);
            ProcessFields(nextType, columns);
            ProcessTriggers(nextType, triggers);

            // Only crawl the tree if Inherit is true
            if(!nextAtt.Inherit)
                break;

            // We move up inside the class tree
            nextType = nextType.BaseType;

            // We get the base class' TableAttribute if it exists
            if(nextType.IsDefined(typeof(TableAttribute), false))
                nextAtt = (TableAttribute)nextType.GetCustomAttributes(typeof(TableAttribute), false)[0];
            else
                nextAtt = null;

            // We loop until we are at the end of the class tree.
            } while(nextAtt != null);
            
            // The table always takes its name, schema, sequence and read-only flag from the
            // starting type, never from its bases.
            return new Table(tblatt.Name, tblatt.Schema, tblatt.Sequence, columns.ToArray(), triggers.ToArray(), tblatt.ReadOnly);
		}

        #region Helpers

        /// <summary>
        /// Gets all properties from a type with the specified ColumnAttributes, adding them to the 
        /// list.
        /// </summary>
        /// <param name="type">The type from which the properties are going to be extracted.</param>
        /// <param name="list">The list where we are going to put the ColumnAttributes found</param>
        private static void ProcessProperties(Type type, List<AbstractColumn> list){
            // Only the first ColumnAttribute on a member is used, and the name defaults to the
            // member name.
            object[] array = null;
            PropertyInfo[] arr = type.GetProperties(DECLARED_FLAGS);

            foreach(PropertyInfo p in arr){
                array = p.GetCustomAttributes(typeof(ColumnAttribute), false);
                if(array.Length == 0) 
                    continue;
                ColumnAttribute att = (ColumnAttribute)array[0];
                if(string.IsNullOrEmpty(att.Name))
                    att.Name = p.Name;
                list.Add(new PropertyColumn(p, att.Name, att.DBType, att.Size, att.Precision, att.Scale, att.PrimaryKey, att.AutoIncrement, att.Concurrency));
            }
        }

        /// <summary>
        /// Gets all fields from a type with the specified ColumnAttributes, adding them to the 
        /// list.
        /// </summary>
        /// <param name="type">The type from which the properties are going to be extracted.</param>
        /// <param name="list">The list where we are going to put the ColumnAttributes found</param>
        private static void ProcessFields(Type type, List<AbstractColumn> list){
            // Fields follow the same rules as properties: first attribute only, and the member
            // name as the default.
            object[] att = null;
            FieldInfo[] arr = type.GetFields(DECLARED_FLAGS);

            foreach(FieldInfo f in arr){
                att = f.GetCustomAttributes(typeof(ColumnAttribute), false);
                if(att.Length == 0) continue;
                ColumnAttribute ca = (ColumnAttribute)att[0];
                if(string.IsNullOrEmpty(ca.Name))
                    ca.Name = f.Name;
                list.Add(new FieldColumn(f, ca.Name, ca.DBType, ca.Size, ca.Precision, ca.Scale, ca.PrimaryKey, ca.AutoIncrement, ca.Concurrency));
            }
        }


        /// <summary>
        /// Gets all methods from a type with the specified TriggerAttribute, adding them to the 
        /// list.
        /// </summary>
        /// <param name="type">The type from which the methods are going to be extracted.</param>
        /// <param name="list">The list where we are going to put the TriggerAttributes found</param>
        private static void ProcessTriggers(Type type, List<Trigger> list){
            // Each method with a TriggerAttribute becomes one Trigger for the Action it declares.
            object[] att = null;
            MethodInfo[] arr = type.GetMethods(DECLARED_FLAGS);

            foreach(MethodInfo m in arr){
                att = m.GetCustomAttributes(typeof(TriggerAttribute), false);
                if(att.Length == 0) continue;
                
                TriggerAttribute ta = (TriggerAttribute)att[0];
                list.Add(new Trigger(m, ta.Action));
            }
        }
        #endregion
	}
}
