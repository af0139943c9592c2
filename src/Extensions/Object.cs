using System.Reflection;

namespace Analitico.Extensions
{
    /// <summary>
    /// The name hides System.Object inside this namespace, so plain object references must use the
    /// object keyword.
    /// </summary>
    internal static class Object
    {
        ///<summary>
        /// Checks if an object has a certain property 
        ///</summary>
        internal static bool HasProperty(this object obj, string propertyName)
        {
            if (obj == null)
            {
                return false;
            }
            var objType = obj.GetType();
            if (objType == null)
            {
                return false;
            }
            // GetProperty finds only public instance or static members and matches the name
            // case-sensitively.
            return (objType.GetProperty(propertyName) != null);
        }

        /// <summary>
        /// Sets the value of an object's property, returns TRUE if the operation did succeed, FALSE otherwise
        /// </summary>
        internal static bool SetProperty(this object obj, string propertyName, object value)
        {
            if (obj == null)
            {
                return false;
            }
            var objType = obj.GetType();
            if (objType == null)
            {
                return false;
            }
            var property = objType.GetProperty(propertyName);
            if (property == null)
            {
                return false;
            }
            // A read-only property returns false instead of throwing.
            if (!property.CanWrite)
            {
                return false;
            }
            // SetValue still throws if the value cannot be assigned to the property's type.
            property.SetValue(obj, value);
            return true;
        }
    }
}
