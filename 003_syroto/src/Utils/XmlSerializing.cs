using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using syroto.Extensions;
using syroto.DataStructures;

namespace syroto.Utils
{
    /// <summary>
    /// Serialization tools to serialize complex objects to and from xml.
    /// </summary>
    public static class XmlSerializing
    {
        /// <summary>
        /// Every serializer instance the pool contains is dedicated to a unique type, plain or with
        /// derived types.
        /// </summary>
        static Dictionary<Tuple<Type, bool>, XmlSerializer> xmlSerializers = new Dictionary<Tuple<Type, bool>, XmlSerializer>();

        /// <summary>
        /// Classes ans derived classes get stored to this map when using auto dervived class detection.
        /// </summary>
        static Dictionary<Type, IEnumerable<Type>> mapAllDerivedClasses = new Dictionary<Type, IEnumerable<Type>>();


        /// <summary>
        /// Extracts the derived classes of every object-class recursively from given type.
        /// </summary>
        static void ExtractClassInheritances( Type type )
        {
            // if we are dealing with array type, get the element type
            if ( type.IsArray )
                type = type.GetElementType();

            // Only the generic type's own short name is matched, so any type named List`1 is
            // unwrapped to its element type through the Item indexer, not just
            // System.Collections.Generic.List.
            if ( type.Name == "List`1" )
                type = type.GetProperty( "Item" ).PropertyType;

            // This check must come before the recursion, because a type that refers back to itself
            // would otherwise recurse without end; object is skipped since everything derives from
            // it.
            if ( mapAllDerivedClasses.ContainsKey( type ) || type == typeof(object) )
                return;

            // get the directly derived classes and store it under the base class
            IEnumerable<Type> listDerivedClasses = Tools.GetDirectlyDerivedTypes( type );

            // The type is registered before its members are walked, so a cycle that reaches it
            // again stops at the check above.
            mapAllDerivedClasses.Add( type, listDerivedClasses );

            var list = new List<Type>();
            list.Add(type);
            list.AddRange(listDerivedClasses);

            // The type itself and each direct subclass are scanned, and every subclass is then
            // expanded in turn, so deeper levels of the hierarchy are collected as well.
            foreach (var t in list)
            {
                // recursive subcalls to get all derived classes from members
                foreach ( FieldInfo info in t.GetFields() )
                    if ( info.FieldType.IsClass )
                        ExtractClassInheritances( info.FieldType );

                // Strings are classes too, so string members also pass through here; any type
                // already in the map returns at once.
                foreach ( PropertyInfo info in t.GetProperties() )
                    if ( info.PropertyType.IsClass )
                        ExtractClassInheritances( info.PropertyType );

                if (t != type)
                    ExtractClassInheritances(t);
            }
        }

        /// <summary>
        /// Creates a new xml element name which replaces the base class type with the given derived class type.
        /// </summary>
        static string CreateNewElementName( string attribute, string baseType, Type derivedClass )
        {
            // For example, member "Shapes" with base type "Shape" and derived type Circle gives
            // "Circles", while member "Item" with base "Shape" gives "CircleItem".
            string seedType = null;

            // the base class type or the attribute may contain each other...
            if ( baseType.Contains( attribute ) )
                seedType = attribute;
            else if ( attribute.Contains( baseType ) )
                seedType = baseType;

            // .. the replacement becomes clear
            if ( seedType != null )
                return attribute.Replace( seedType, derivedClass.Name );

            // otherwise we concatenate the derived class type to the attribute
            return derivedClass.Name + attribute;
        }

        /// <summary>
        /// Creates xml attribute overrides into which all derived classes are serialized.
        /// </summary>
        static XmlAttributeOverrides CreateAttributeOverrides( Type type, Dictionary<Type, IEnumerable<Type>> mapDerivedClasses )
        {
            // Both lookups live for one whole override build, so a type or member reached along
            // several paths is handled only once and cycles end.
            var handledTypes = new Dictionary<Type, Type>(100);
            var handledAttrOverrides = new KeyList();

            var attrOverrides = new XmlAttributeOverrides();
            CreateAttributeOverrides(type, mapDerivedClasses, attrOverrides, handledTypes, handledAttrOverrides);

            return attrOverrides;
        }

        /// <summary>
        /// The recursive worker; it fills attrOverrides in place and shares the visited sets across
        /// all the recursive calls.
        /// </summary>
        static void CreateAttributeOverrides(
            Type type,
            Dictionary<Type, IEnumerable<Type>> mapDerivedClasses,
            XmlAttributeOverrides attrOverrides,
            Dictionary<Type, Type> handledTypes,
            KeyList handledAttrOverrides)
        {
            if (handledTypes.ContainsKey(type))
                return;
            handledTypes.Add(type, type);

            // see which derived classes the given type has in the inheritance map
            var derivedClasses = new List<Type>();
            // Derived classes are only marked as handled here and are not walked themselves; their
            // members reach the overrides only through GetAllPropertiesAndFields.
            if ( Tools.RetrieveDerivedClasses( type, derivedClasses, mapDerivedClasses ) && derivedClasses.Count() > 0 )
            {
                foreach (var t in derivedClasses)
                {
                    if (!handledTypes.ContainsKey(t))
                        handledTypes.Add(t, t);
                }
            }

            // get all members of the type...
            foreach (MemberInfo member in type.GetAllPropertiesAndFields(mapDerivedClasses))
            {
                // The key is the declaring type plus the member name, so an inherited member seen
                // through several subclasses gets one override, which XmlAttributeOverrides keys
                // by the declaring type.
                var name = member.DeclaringType.FullName + "." + member.Name;
                if (handledAttrOverrides.ContainsKey(name))
                    continue;
                handledAttrOverrides.Add(name);

                // A member of type object has no derived-class entry, so it gets no override and
                // falls through to the recursion below.
                Type memberType = member.GetMemberType();

                // first we need to check for type List<base class> or array of base class -> we change memberType to get derived classes correctly
                if ( memberType.IsArray )
                    memberType = memberType.GetElementType();

                // The member type is unwrapped for lists and arrays so that their element type is
                // checked for subclasses; the override then applies to the list's items.
                if ( memberType.Name == "List`1" )
                    memberType = memberType.GetProperty( "Item" ).PropertyType;

                // if member is derivedClass create new XmlAttributes
                var memberDerivedTypes = new List<Type>();
                if (Tools.RetrieveDerivedClasses(memberType, memberDerivedTypes, mapDerivedClasses) && memberDerivedTypes.Count() > 0)
                {
                    var attributes = new XmlAttributes();
                    // The declared type is added last, so base instances still get their own
                    // element name next to those of the subclasses.
                    memberDerivedTypes.Add(memberType);

                    // add all derived classes to a new XmlAttributes object:
                    foreach ( Type derivedType in memberDerivedTypes )
                        attributes.XmlElements.Add(
                            new XmlElementAttribute
                            {
                                // create xml element name from member name
                                ElementName = CreateNewElementName( member.Name, memberType.Name, derivedType ),
                                Type = derivedType
                            }
                           );

                    // and store it under the overrules object
                    attrOverrides.Add( member.DeclaringType, member.Name, attributes );
                }

                // now handle recursive member types
                if (memberType.IsClass)
                    CreateAttributeOverrides(memberType, mapDerivedClasses, attrOverrides, handledTypes, handledAttrOverrides);
            }
        }

        /// <summary>
        /// Serializers are cached by type and by whether derived types are handled. The first call
        /// with derived types fixes them for the type, and later calls with another non-null
        /// listDerivedTypes get that same cached serializer.
        /// </summary>
        static XmlSerializer CreateXmlSerializer( Type type, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            XmlSerializer serializer;
            var key = Tuple.Create( type, listDerivedTypes != null );

            if ( xmlSerializers.ContainsKey( key ) )
                serializer = xmlSerializers[ key ];
            else
            {
                // A null list means plain serialization, an empty list means automatic discovery,
                // and a non-empty list holds explicit subclass groups.
                if ( listDerivedTypes != null )
                {
                    // get base element type if array
                    var elementType = type.IsArray ? type.GetElementType() : type;

                    Dictionary<Type, IEnumerable<Type>> mapDerivedClasses = new Dictionary<Type, IEnumerable<Type>>();

                    if ( listDerivedTypes.Count() == 0 )
                    {
                        // Discovery writes into the shared static map, so results from earlier
                        // calls for other types also become part of this serializer's overrides.
                        ExtractClassInheritances( elementType );
                        mapDerivedClasses = mapAllDerivedClasses;
                    }
                    else
                        // break listDerivedTypes down to the mapDerivedClasses - the first type is considered the base class
                        foreach ( IEnumerable<Type> inhList in listDerivedTypes )
                            if ( inhList.Count() > 0 )
                                mapDerivedClasses.Add( inhList.First().BaseType, inhList );

                    XmlAttributeOverrides attrOverrides = CreateAttributeOverrides( elementType, mapDerivedClasses );
                    // Building a serializer with overrides produces a new generated assembly each
                    // time, and the cache above makes sure this happens only once per type.
                    serializer = new XmlSerializer( type, attrOverrides );
                }
                else
                    serializer = new XmlSerializer( type );

                xmlSerializers.Add( key, serializer );
            }

            return serializer;
        }

        // ------------------------------------------------------------------------

        /// <summary>
        /// Serializes an object to an xml filename.
        /// </summary>
        public static void SerializeToXmlFile( object obj, string path )
        {
            SerializeToXmlFile( obj, path, null, null );
        }

        /// <summary>
        /// Serializes an object to an xml file with a specific encoding.
        /// </summary>
        public static void SerializeToXmlFile( object obj, string path, Encoding encoding )
        {
            SerializeToXmlFile( obj, path, encoding, null );
        }

        /// <summary>
        /// Serializes an object of any type to an xml filename, just as Serialize, but allows to use automatic inheritance detection for derived classes.
        /// </summary>
        public static void SerializeToXmlFile( object obj, string path, Encoding encoding, bool useAutoInheritance )
        {
            List<IEnumerable<Type>> listDerivedTypes = null;

            if ( useAutoInheritance )
                listDerivedTypes = new List<IEnumerable<Type>>();

            SerializeToXmlFile( obj, path, encoding, listDerivedTypes );
        }

        /// <summary>
        /// Serializes an object of any type to an xml filename, just as Serialize, but allows to use automatic inheritance detection for derived classes.
        /// </summary>
        public static void SerializeToXmlFile( object obj, string path, bool useAutoInheritance )
        {
            SerializeToXmlFile( obj, path, null, useAutoInheritance );
        }

        /// <summary>
        /// Serializes an object of any type to an xml filename, with custom handling of derived classes.
        /// </summary>
        public static void SerializeToXmlFile( object obj, string path, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            SerializeToXmlFile( obj, path, null, listDerivedTypes );
        }

        /// <summary>
        /// Serializes an object of any type to an xml file with a specific encoding, with custom handling of derived classes.
        /// </summary>
        public static void SerializeToXmlFile( object obj, string path, Encoding encoding, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            // A null object writes nothing and does not create or truncate the file.
            if ( obj == null )
                return;

            if ( encoding == null )
                encoding = Encoding.Default;

            Type type = obj.GetType();

            // The file is overwritten, not appended to. The writer is closed even if serialization
            // throws.
            using ( TextWriter writer = new StreamWriter( path, false, encoding ) )
            {
                XmlSerializer serializer = CreateXmlSerializer( type, listDerivedTypes );

                if ( serializer != null )
                    serializer.Serialize( writer, obj );
            }
        }

        // ------------------------------------------------------------------------

        /// <summary>
        /// Serializes an object of any type to a string.
        /// </summary>
        public static String SerializeToXml( object obj )
        {
            return SerializeToXml( obj, null, null );
        }

        /// <summary>
        /// Serializes an object of any type to a string with a specific encoding.
        /// </summary>
        public static String SerializeToXml( object obj, Encoding encoding )
        {
            return SerializeToXml( obj, encoding, null );
        }

        /// <summary>
        /// Serializes an object of any type to an xml string.
        /// </summary>
        public static String SerializeToXml( object obj, bool useAutoInheritance )
        {
            return SerializeToXml( obj, null, useAutoInheritance );
        }

        /// <summary>
        /// Serializes an object of any type to an xml string.
        /// </summary>
        public static String SerializeToXml( object obj, Encoding encoding, bool useAutoInheritance )
        {
            return SerializeToXml( obj, encoding, useAutoInheritance, false );
        }

        /// <summary>
        /// Serializes an object of any type to an xml string.
        /// </summary>
        public static String SerializeToXml( object obj, Encoding encoding, bool useAutoInheritance, bool withoutNamespaces )
        {
            List<IEnumerable<Type>> listDerivedTypes = null;

            if ( useAutoInheritance )
                listDerivedTypes = new List<IEnumerable<Type>>();

            return SerializeToXml( obj, encoding, listDerivedTypes, withoutNamespaces );
        }

        /// <summary>
        /// Serializes an object of any type to a string, with custom handling of derived classes.
        /// </summary>
        public static String SerializeToXml( object obj, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            return SerializeToXml( obj, null, listDerivedTypes );
        }

        /// <summary>
        /// Serializes an object of any type to a string, with custom handling of derived classes with a specific encoding.
        /// </summary>
        public static String SerializeToXml( object obj, Encoding encoding, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            return SerializeToXml( obj, encoding, listDerivedTypes, false );
        }

        /// <summary>
        /// Serializes an object of any type to an xml string.
        /// </summary>
        public static String SerializeToXml( object obj, Encoding encoding, IEnumerable<IEnumerable<Type>> listDerivedTypes, bool withoutNamespaces )
        {
            if ( obj == null )
                return "";

            Type type = obj.GetType();
            // The XML declaration reports the writer's encoding, so this wrapper lets the declared
            // encoding match the one requested instead of UTF-16.
            TextWriter writer = new StringWriterWithEncoding( encoding != null ? encoding : Encoding.Default );
            XmlSerializer serializer = CreateXmlSerializer( type, listDerivedTypes );

            if ( serializer != null )
            {
                if ( withoutNamespaces )
                {
                    var ns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace stops the serializer from
                    // adding the default xsi and xsd declarations to the root element.
                    ns.Add( "", "" );
                    serializer.Serialize( writer, obj, ns );
                }
                else
                    serializer.Serialize( writer, obj );
            }

            return writer.ToString();
        }

        // ------------------------------------------------------------------------

        /// <summary>
        /// Deserializes from a xml filename.
        /// </summary>
        public static T DeserializeFromXmlFile<T>( string path )
        {
            return DeserializeFromXmlFile<T>( path, null, null );
        }

        /// <summary>
        /// Deserializes from a xml file with specific encoding.
        /// </summary>
        public static T DeserializeFromXmlFile<T>( string path, Encoding encoding )
        {
            return DeserializeFromXmlFile<T>( path, encoding, null );
        }

        /// <summary>
        /// Deserializes any type of object from xml, with automatic inheritance detection for derived classes.
        /// </summary>
        public static T DeserializeFromXmlFile<T>( string path, Encoding encoding, bool useAutoInheritance )
        {
            List<IEnumerable<Type>> listDerivedTypes = null;

            if ( useAutoInheritance )
                listDerivedTypes = new List<IEnumerable<Type>>();

            return DeserializeFromXmlFile<T>( path, encoding, listDerivedTypes );
        }

        /// <summary>
        /// Deserializes any type of object from xml, with custom handling of derived classes.
        /// </summary>
        public static T DeserializeFromXmlFile<T>( string path, Encoding encoding, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            XmlSerializer serializer = CreateXmlSerializer( typeof( T ), listDerivedTypes );

            if ( serializer != null )
            {
                // The encoding passed in only acts as the fallback when there is no byte order
                // mark, because StreamReader detects one by default.
                using ( TextReader reader = new StreamReader( path, encoding != null ? encoding : Encoding.Default ) )
                {
                    return (T)serializer.Deserialize( reader );
                }
            }

            return default( T );
        }

        // ------------------------------------------------------------------------

        /// <summary>
        /// Deserializes from an xml string.
        /// </summary>
        public static T DeserializeFromXml<T>( string xml )
        {
            return DeserializeFromXml<T>( xml, null );
        }

        /// <summary>
        /// Deserializes any type of object from xml, with automatic inheritance detection for derived classes.
        /// </summary>
        public static T DeserializeFromXml<T>( string xml, bool useAutoInheritance )
        {
            List<IEnumerable<Type>> listDerivedTypes = null;

            if ( useAutoInheritance )
                listDerivedTypes = new List<IEnumerable<Type>>();

            return DeserializeFromXml<T>( xml, listDerivedTypes );
        }

        /// <summary>
        /// Deserializes any type of object from xml, with custom handling of derived classes.
        /// </summary>
        public static T DeserializeFromXml<T>( string xml, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            XmlSerializer serializer = CreateXmlSerializer( typeof( T ), listDerivedTypes );

            if ( serializer != null )
            {
                TextReader reader = new StringReader( xml );
                return (T)serializer.Deserialize( reader );
            }

            return default( T );
        }

        /// <summary>
        /// Deserializes any type of object from xml, with automatic inheritance detection for derived classes.
        /// </summary>
        public static object DeserializeFromXml( Type type, string xml )
        {
            return DeserializeFromXml( type, xml, null );
        }

        /// <summary>
        /// Deserializes any type of object from xml, with automatic inheritance detection for derived classes.
        /// </summary>
        public static object DeserializeFromXml( Type type, string xml, bool useAutoInheritance )
        {
            List<IEnumerable<Type>> listDerivedTypes = null;

            if ( useAutoInheritance )
                listDerivedTypes = new List<IEnumerable<Type>>();

            return DeserializeFromXml( type, xml, listDerivedTypes );
        }

        /// <summary>
        /// Deserializes any type of object from xml, with custom handling of derived classes.
        /// </summary>
        public static object DeserializeFromXml( Type type, string xml, IEnumerable<IEnumerable<Type>> listDerivedTypes )
        {
            XmlSerializer serializer = CreateXmlSerializer( type, listDerivedTypes );

            if ( serializer != null )
            {
                TextReader reader = new StringReader( xml );
                return serializer.Deserialize( reader );
            }

            return null;
        }

        // ------------------------------------------------------------------------
    }
}
