/*
 * Immutable outcome of a transfer: a success or failure flag plus a user-facing message, created
 * only through Success and Failed. As a record struct it compares by value;
 * default(TransferResult) counts as success with a null message.
 */
namespace MILAVEX.CaseDesigner.Core.DataTransfer
{
    public readonly record struct TransferResult
    {
        public enum ResultType
        {
            Success,
            Failure
        }

        private TransferResult(ResultType result, string message)
        {
            Result = result;
            Message = message;
        }

        public bool IsSuccess => Result == ResultType.Success;
        public bool IsFailure => Result == ResultType.Failure;

        public ResultType Result { get; }
        public string Message { get; }

        public static TransferResult Success(string message) => new(ResultType.Success, message);
        public static TransferResult Failed(string message) => new(ResultType.Failure, message);
    }
}
