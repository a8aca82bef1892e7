/*
 * Validation error map from names to message arrays, created empty, with one derived error code.
 */
using System.Collections.Generic;
using System.Linq;

namespace VellaTec.Client.Application.Model
{
    public class ValidationProblemDetails
    {
        public ValidationProblemDetails()
        {
            Errors = new Dictionary<string, string[]>();
        }

        public IDictionary<string, string[]> Errors { get; }
        /// <summary>
        /// Returns the first "DomainValidations" message. A missing key or a null array gives an
        /// empty string, but an empty array gives null from FirstOrDefault.
        /// </summary>
        public string ErrorCode {
            get
            {
                if (Errors.ContainsKey("DomainValidations"))
                {
                    var validations = Errors["DomainValidations"];
                    if (validations != null)
                    {
                        return validations.FirstOrDefault();
                    }
                }

                return string.Empty;
            }
        }
    }
}
