/*
 * Represents the outcome of an operation as a success flag with an error message. Instances are
 * built only through the static factories, and Combine reduces several outcomes to one.
 */
using System;
using System.Linq;

namespace Maps.Plugins.Data.Helpers.Result
{
    public class Result
    {
        public bool IsSuccess { get; }
        public string Error { get; }
        public bool IsFailure => !this.IsSuccess;

        protected Result(bool isSuccess, string error)
        {
            // Success requires exactly string.Empty as the error, and failure requires anything
            // else, which is why Ok passes string.Empty.
            if (isSuccess && error != string.Empty ||
                !isSuccess && error == string.Empty)
            {
                throw new ArgumentException();
            }

            this.IsSuccess = isSuccess;
            this.Error = error;
        }

        public static Result Fail(string message)
        {
            return new Result(false, message);
        }

        public static Result<T> Fail<T>(string message)
        {
            return new Result<T>(default(T), false, message);
        }

        public static Result Ok()
        {
            return new Result(true, string.Empty);
        }

        public static Result<T> Ok<T>(T value)
        {
            return new Result<T>(value, true, string.Empty);
        }

        public static Result Combine(params Result[] results)
        {
            // Returns the first failing result itself, or a new success when none fail or none are
            // passed.
            return results.FirstOrDefault(x => x.IsFailure) ?? Result.Ok();
        }

    }
}
