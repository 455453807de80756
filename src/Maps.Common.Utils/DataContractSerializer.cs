using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace Maps.Common.Utils
{
    /// <summary>
    /// Stores objects with the data contract serializer. Every object is written with its
    /// type and assembly, so that what a plugin stores (e.g. the fiducials of a holder
    /// definition, kept behind interfaces) reads back as the same concrete types. A type is read
    /// back by name only from the assembly of the stored type or of one of its base classes.
    /// </summary>
    public static class DataContractSerializer
    {
        /// <summary>
        /// The caller owns the stream: the writer is created with ownsStream false, so disposing it
        /// leaves the stream open.
        /// </summary>
        public static void Serialize(Stream stream, object value)
        {
            using (var writer = XmlDictionaryWriter.CreateTextWriter(stream, System.Text.Encoding.UTF8, false))
            {
                CreateSerializer(value.GetType()).WriteObject(writer, value);
            }
        }

        public static T Deserialize<T>(Stream stream)
        {
            // Max quotas lift the reader's size and depth limits, so large holder definitions can
            // be read back.
            using (var reader = XmlDictionaryReader.CreateTextReader(stream, XmlDictionaryReaderQuotas.Max))
            {
                // The root element name is not checked against T, so a root written for a subclass
                // of T still reads.
                return (T)CreateSerializer(typeof(T)).ReadObject(reader, false);
            }
        }

        private static System.Runtime.Serialization.DataContractSerializer CreateSerializer(Type type)
        {
            // The object graph has no item limit. Shared instances are handled by IsReference on
            // the contracts, not by this setting. The resolver is bound to the root type's
            // assemblies.
            return new System.Runtime.Serialization.DataContractSerializer(type, GenericArguments(type), int.MaxValue, false, false, null, new TypeNameResolver(type));
        }

        // Known types: the type arguments of the type and its base classes (e.g. a holder definition's
        // acquisition parameters). Mono writes a member declared as object without asking the resolver.
        private static IEnumerable<Type> GenericArguments(Type type)
        {
            // Recursion ends past object, whose base type is null.
            if (type == null)
            {
                return Type.EmptyTypes;
            }
            return (type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes).Concat(GenericArguments(type.BaseType));
        }

        private class TypeNameResolver : DataContractResolver
        {
            private readonly HashSet<Assembly> assemblies = new HashSet<Assembly>();

            public TypeNameResolver(Type type)
            {
                // Stops before object, so the core library's assembly is never searched by name.
                for (; type != null && type != typeof(object); type = type.BaseType)
                {
                    assemblies.Add(type.Assembly);
                }
            }

            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                // Types the serializer already knows keep their normal contract names. Any other
                // type is written as its full CLR name, with the assembly's full name as the
                // namespace.
                if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                {
                    return true;
                }
                var dictionary = new XmlDictionary();
                typeName = dictionary.Add(type.FullName);
                typeNamespace = dictionary.Add(type.Assembly.FullName);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                // A name the known types cannot resolve is looked up only in the assemblies
                // collected for the root type. A type from any other assembly yields null and the
                // read fails.
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null)
                    ?? assemblies.Where(a => a.FullName == typeNamespace).Select(a => a.GetType(typeName)).FirstOrDefault();
            }
        }
    }
}
