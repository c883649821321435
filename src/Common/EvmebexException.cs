/*
 * An exception that can carry a list of error messages; when that list is given, ToString returns
 * those messages instead of the usual exception text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FenreVel.Common
{
    public class EvmebexException : Exception
    {
        List<string> errorMessageList;

        public EvmebexException(string message, List<string> errorMessageList = null)
            : base(message)
        {
            this.errorMessageList = errorMessageList;
        }
        public override string ToString()
        {
            // Without a list, the standard type, message and stack trace output is kept.
            if (errorMessageList == null)
                return base.ToString();

            StringBuilder strB = new StringBuilder();
            // AppendLine ends each message with a newline, so an empty list yields an empty
            // string.
            foreach (string item in errorMessageList)
                strB.AppendLine(item);

            return strB.ToString();
        }
    }
}
