/*
 * Casts an object to T, returning default(T) for null; a non-null value of an incompatible type
 * throws InvalidCastException.
 */
namespace Rendator
{
    public static class GenericExtension
    {
        public static T ConvertToType<T> ( this object value ) {
            // Return default(T) if object is null
            T returnValue = default(T);
            if ( value != null ) {
                returnValue = (T)value;
            }

            return returnValue;
        }

    }
}
