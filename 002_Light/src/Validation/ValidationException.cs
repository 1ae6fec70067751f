using System;

namespace Light.Validation
{
    /// <summary>
    /// Represents a validation error.
    /// </summary>
    [Serializable()]
    public class ValidationException : ApplicationException
    {
        /// <summary>
        /// This is the default message when no message is given.
        /// </summary>
        const string standardMsg = "The entity you are trying to update contains invalid data and cannot be updated.";

        /// <summary>
        /// Intialiaze a new instance of the ValidationException class.
        /// </summary>
        public ValidationException() : base(standardMsg) {}
        /// <summary>
        /// Intialiaze a new instance of the ValidationException class.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        public ValidationException(Exception innerException) : base(standardMsg, innerException) {}
        /// <summary>
        /// Intialiaze a new instance of the ValidationException class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ValidationException(string message) : base(message) {}
        /// <summary>
        /// Intialiaze a new instance of the ValidationException class.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception.</param>
        public ValidationException(string message, Exception innerException) : base(message, innerException) {}
    }
}
