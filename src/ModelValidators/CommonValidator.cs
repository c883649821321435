/*
 * Static helpers that turn enum, type and length checks into Boolean results, catching parse and
 * lookup exceptions and returning false instead.
 */
using System;

namespace FenreVel.ModelValidators
{
    public class CommonValidator
    {
        public static bool CheckEnumType(Type enumType, Object value)
        {
            try
            {
                // Enum.IsDefined throws for a null value or a value of the wrong underlying type;
                // the catch turns those cases into false.
                return Enum.IsDefined(enumType, value);
            }
            catch
            {
                return false;
            }
        }
        public static bool checkType(Type dtype, Object value)
        {
            try
            {
                // Only int and DateTime are actually parsed, DateTime by current culture; any
                // other type returns true unchecked, and a null value fails through the catch.
                if (dtype == typeof(int))
                {
                    int val = int.Parse(value.ToString());
                }
                else if (dtype == typeof(DateTime))
                {
                    DateTime val = DateTime.Parse(value.ToString());
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        public static bool CheckLength(int length, Object value)
        {
            // A minimum-length test: length 3 passes "abc" and fails "ab"; a null value throws
            // here because nothing catches it.
            return value.ToString().Length >= length;
        }
    }
}
