/*
 * Adds a value of type T to the outcome. Failures hold default(T), and reading Value on a failure
 * throws InvalidOperationException instead of returning it.
 */
namespace Maps.Plugins.Data.Helpers.Result
{
    public class Result<T> : Result
    {
        private readonly T value;
        public T Value
        {
            get
            {
                if (!this.IsSuccess)
                {
                    throw new System.InvalidOperationException();
                }

                return this.value;
            }
        }

        protected internal Result(T value, bool isSuccess, string error)
            : base(isSuccess, error)
        {
            this.value = value;
        }
    }
}
