/*
 * Static yes/no checks for validating values; each returns true when the value passes.
 */
using System;

namespace Light.Validation
{
    public class CommonRules
    {
        public static Boolean StringRequired(String value)
        {
            // Null and empty fail, while whitespace such as " " passes.
            if (value == null || value == String.Empty)
                return false;
            return true;
        }
        public static Boolean MaxLength(String value, int maxLength)
        {
            // Null passes both length checks, so pair them with StringRequired to reject missing
            // values; MaxLength("abc", 3) is true.
            if (value == null)
                return true;
            if (value.Length > maxLength)
                return false;
            return true;
        }
        public static Boolean MinLength(String value, int minLength)
        {
            if (value == null)
                return true;
            if (value.Length < minLength)
                return false;
            return true;
        }
        public static Boolean IsPositive(Object number)
        {
            // Zero passes; a null argument converts to 0 and also passes, while values Convert
            // cannot turn into a decimal throw.
            decimal n = Convert.ToDecimal(number);
            if (n >= 0)
                return true;
            return false;
        }
    }
}
