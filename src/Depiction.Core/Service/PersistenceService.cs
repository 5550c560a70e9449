/*
 * Saves an object graph of type T to a file with the binary formatter and reads it back, while
 * limiting which types a file can make the formatter build. The constructor gives the formatter a
 * SavedTypesBinder that is computed once from T, and Retrieve passes every type name in the file
 * through it. Save reports its own failures through ExceptionHandler and does not throw, whereas
 * Retrieve lets file and deserialization exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Depiction.API;


namespace Depiction.Core.Service
{
    public class PersistenceService<T> : IPersistenceService<T> where T : new()
    {
        private readonly IFormatter formatter;

        public PersistenceService()
        {
            formatter = new BinaryFormatter { Binder = new SavedTypesBinder(typeof(T)) };
        }

        #region IPersistenceService<T> Members

        public T Retrieve(string fileName)
        {
            // FileShare.Read lets others read the file while it is open, but not write to it.
            using (Stream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The cast throws InvalidCastException if the file's root object is one of T's
                // field types rather than a T.
                T result = (T)formatter.Deserialize(fileStream);
                return result;
            }
        }

        public void Save(T objectToSave, string fileName)
        {
            try
            {
                // FileMode.Create replaces any existing file, and FileShare.None keeps others out
                // while the write runs.
                using (Stream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    formatter.Serialize(fileStream, objectToSave);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.HandleException("Unable to save object", exception, false);
            }
        }

        #endregion

        /// <summary>
        /// Lets a file build only the types a saved T is made of: T, the types of its serialized fields,
        /// their generic arguments and array elements, all the way down. Any other type refuses the file.
        /// </summary>
        private class SavedTypesBinder : SerializationBinder
        {
            private readonly HashSet<Type> savedTypes = new HashSet<Type>();

            public SavedTypesBinder(Type type)
            {
                Admit(type);
            }

            private void Admit(Type type)
            {
                // HashSet.Add returns false for a type that is already admitted, which stops
                // recursion on self-referencing types such as a node with a field of its own type.
                if (!savedTypes.Add(type)) return;
                if (type.HasElementType) Admit(type.GetElementType());
                if (type.IsGenericType)
                    foreach (Type argument in type.GetGenericArguments()) Admit(argument);
                // Only declared field types are admitted, including the private and inherited
                // fields the formatter writes. An object stored in a field typed as a base class,
                // interface or object is refused unless its exact type is admitted by another
                // path.
                if (type.IsSerializable)
                    foreach (MemberInfo member in FormatterServices.GetSerializableMembers(type)) Admit(((FieldInfo)member).FieldType);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Assembly.CreateQualifiedName joins the names into "typeName, assemblyName" for
                // Type.GetType, and a name that does not resolve counts as refused.
                Type type = Type.GetType(Assembly.CreateQualifiedName(assemblyName, typeName));
                if (type == null || !savedTypes.Contains(type))
                    throw new SerializationException(string.Format("The file holds a {0}, which is no part of a saved {1}", typeName, typeof(T).Name));
                return type;
            }
        }
    }
}
