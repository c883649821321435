/*
 * Collects validation errors keyed by control name, alongside an IsValid flag that callers set
 * themselves; adding errors does not change the flag.
 */
using System.Collections.Generic;

namespace FenreVel.Model
{
    public class ValidatorResponseModel
    {
        public ValidatorResponseModel()
        {
            ValidationErrors = new Dictionary<string, string>();
        }
        public bool IsValid { get; set; }
        public Dictionary<string, string> ValidationErrors { get; }

        public bool AddValidationError(string controlName, string errorMsg)
        {
            bool resultStatus = false;
            // Only the first message per control is kept; a repeat returns false and leaves the
            // stored text as it was, and a null name throws from ContainsKey.
            if (!this.ValidationErrors.ContainsKey(controlName))
            {
                ValidationErrors.Add(controlName, errorMsg);
                resultStatus = true;
            }
            return resultStatus;
        }
    }
}
