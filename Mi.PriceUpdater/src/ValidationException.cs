/*
 * An ArgumentException subtype; the CSV reader rejects a whole file on it.
 */
using System;

namespace Mi.PriceUpdater
{
    public class ValidationException : ArgumentException
    {
        public ValidationException(string message) : base(message)
        {
        }
    }
}
