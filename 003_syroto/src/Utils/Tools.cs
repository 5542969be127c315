using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace syroto.Utils
{
    /// <summary>
    /// Allgemeine Hilfsmethoden: Zugriff auf Member per Reflection, Typinformationen, Entschlüsselung und Threads.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Prozedur ohne Parameter und Rückgabewert.
        /// </summary>
        public delegate void SimpleProcedureDelegate();

        #region Member
        /// <summary>
        /// Liefert das öffentliche Feld oder die öffentliche Eigenschaft memberName des Objekts; wirft, wenn es keine gibt.
        /// </summary>
        public static MemberInfo GetMemberInfo(object obj, string memberName)
        {
            foreach (MemberInfo memberInfo in obj.GetType().GetMember(memberName, BindingFlags.Public | BindingFlags.Instance))
            {
                if (memberInfo.MemberType == MemberTypes.Field || memberInfo.MemberType == MemberTypes.Property)
                    return memberInfo;
            }
            throw new Exception(string.Format("GetMemberInfo failed: {0} has no field or property {1}", obj.GetType().Name, memberName));
        }

        /// <summary>
        /// Liest den Wert eines Feldes oder einer Eigenschaft; Fehler des Getters werden weitergereicht.
        /// </summary>
        public static object GetMemberValue(object obj, MemberInfo memberInfo)
        {
            if (memberInfo.MemberType == MemberTypes.Field)
                return ((FieldInfo)memberInfo).GetValue(obj);
            if (memberInfo.MemberType == MemberTypes.Property)
                return ((PropertyInfo)memberInfo).GetValue(obj, null);
            throw new Exception("GetMemberValue failed: unallowed kind of memberInfo");
        }

        /// <summary>
        /// Liest einen Member über einen Pfad wie "Adresse.Ort.Name"; ein null-Wert unterwegs ergibt null.
        /// </summary>
        public static object GetMemberValue(object obj, string memberName)
        {
            foreach (string name in memberName.Split('.'))
            {
                if (obj == null)
                    return null;
                obj = GetMemberValue(obj, GetMemberInfo(obj, name));
            }
            return obj;
        }

        public static void SetMemberValue(object obj, MemberInfo memberInfo, object value)
        {
            if (memberInfo.MemberType == MemberTypes.Field)
                ((FieldInfo)memberInfo).SetValue(obj, value);
            else if (memberInfo.MemberType == MemberTypes.Property)
                ((PropertyInfo)memberInfo).SetValue(obj, value, null);
            else
                throw new Exception("SetMemberValue failed: unallowed kind of memberInfo");
        }
        #endregion

        #region Typen
        /// <summary>
        /// Byte-Größe der Typen, die Converting.GetBytes(object) verarbeitet.
        /// </summary>
        public static int SizeOf(Type type)
        {
            if (type == typeof(byte) || type == typeof(bool))
                return 1;
            if (type == typeof(char) || type == typeof(short) || type == typeof(ushort))
                return 2;
            if (type == typeof(int) || type == typeof(uint) || type == typeof(float))
                return 4;
            if (type == typeof(long) || type == typeof(ulong) || type == typeof(double) || type == typeof(DateTime))
                return 8;
            throw new Exception(string.Format("SizeOf failed: not handled type: {0}", type.Name));
        }

        /// <summary>
        /// Die direkt von type abgeleiteten Klassen aus allen geladenen Assemblies.
        /// </summary>
        public static IEnumerable<Type> GetDirectlyDerivedTypes(Type type)
        {
            var derivedTypes = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.BaseType == type)
                        derivedTypes.Add(t);
                }
            }
            return derivedTypes;
        }

        /// <summary>
        /// Sammelt rekursiv alle abgeleiteten Klassen von type aus der Map in derivedClasses; false, wenn type nicht in der Map steht.
        /// </summary>
        public static bool RetrieveDerivedClasses(Type type, List<Type> derivedClasses, Dictionary<Type, IEnumerable<Type>> mapDerivedClasses)
        {
            IEnumerable<Type> directlyDerived;
            if (!mapDerivedClasses.TryGetValue(type, out directlyDerived))
                return false;
            foreach (Type t in directlyDerived)
            {
                if (derivedClasses.Contains(t))
                    continue;
                derivedClasses.Add(t);
                RetrieveDerivedClasses(t, derivedClasses, mapDerivedClasses);
            }
            return true;
        }
        #endregion

        #region Umgebung
        /// <summary>
        /// Entschlüsselt einen hexadezimal kodierten AES-Text; Schlüssel und IV werden aus key abgeleitet (SHA-256 bzw. MD5).
        /// </summary>
        public static string DecryptString(string cipherText, string key)
        {
            byte[] cipherBytes = new byte[cipherText.Length / 2];
            for (int i = 0; i < cipherBytes.Length; i++)
                cipherBytes[i] = Convert.ToByte(cipherText.Substring(i * 2, 2), 16);

            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (Aes aes = Aes.Create())
            using (SHA256 sha256 = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(sha256.ComputeHash(keyBytes), md5.ComputeHash(keyBytes)))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        /// <summary>
        /// True, wenn der Code in ASP.NET läuft.
        /// </summary>
        public static bool IsWebApplication()
        {
            return System.Web.Hosting.HostingEnvironment.IsHosted;
        }

        /// <summary>
        /// Verzeichnis der gestarteten Assembly.
        /// </summary>
        public static string GetExePath()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Führt method in einem Hintergrund-Thread aus.
        /// </summary>
        public static void ExecuteMethodAsync(Action method)
        {
            new Thread(() => method()) { IsBackground = true }.Start();
        }
        #endregion
    }
}
