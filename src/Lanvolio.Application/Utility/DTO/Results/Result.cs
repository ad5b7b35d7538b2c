/*
 * Defines the outcome that request handlers return: a success flag, a message, a ResultCode, and
 * for Result<T> a payload. The static factories fill these fields. A failure leaves IsSuccess
 * false and Data at its default. A success keeps Code at Success, the enum's zero value, unless
 * another code is passed.
 */
namespace Lanvolio.Utility.DTO.Results;

public enum ResultCode
{
    Success,
    Failure,
    Error,
    Warning,
    NotFound,
    Unauthorized,
    Forbidden,
    BadRequest,
    Invalid,
    InvalidRequest,
    ValidationError
}

public interface IResult
{
    bool IsSuccess { get; }
    string Message { get; }
    ResultCode Code { get; }
}

public interface IResult<out T> : IResult
{
    T Data { get; }
}

public class Result : IResult
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public ResultCode Code { get; set; }

    public static Result Success(string message) => new() { IsSuccess = true, Message = message };

    /// <summary>
    /// Chosen only when the data is statically object. A typed argument binds to Success&lt;T&gt;
    /// instead, because that overload is a better match.
    /// </summary>
    public static Result<object> Success(string message, object data) => Success<object>(message, data);

    public static Result<T> Success<T>(string message, T data = default, ResultCode code = ResultCode.Success) =>
        new() { IsSuccess = true, Message = message, Data = data, Code = code };

    public static Result Failure(string message, ResultCode code = ResultCode.Failure) => new() { Message = message, Code = code };

    public static Result<T> Failure<T>(string message, ResultCode code = ResultCode.Failure) => new() { Message = message, Code = code };

    public static Result NotFound(string message) => Failure(message, ResultCode.NotFound);

    public static Result<T> NotFound<T>(string message) => Failure<T>(message, ResultCode.NotFound);

    public static Result NoPermission(string message) => Failure(message, ResultCode.Forbidden);
}

public class Result<T> : Result, IResult<T>
{
    public T Data { get; set; }
}
