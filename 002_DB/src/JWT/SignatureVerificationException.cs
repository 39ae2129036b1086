/*
 * An exception in the JWT namespace that carries only a message and adds no members beyond
 * Exception.
 */
using System;

namespace JWT
{
    public class SignatureVerificationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureVerificationException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public SignatureVerificationException(string message) : base(message)
        {
        }
    }
}
