using FluentValidation;
using Lanvolio.Utility.DTO.Results;
using MediatR;

namespace Lanvolio.Application;

/// <summary>
/// Runs the request's validators before its handler. A broken rule answers a failed result with
/// the validators' messages, and the handler is not reached.
/// </summary>
public class ValidationBehavior<TRequest, TResponse>(IEnumerable<IValidator<TRequest>> validators)
    : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
{
    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        var errors = new List<string>();
        foreach (var validator in validators)
        {
            var validation = await validator.ValidateAsync(request, cancellationToken);
            errors.AddRange(validation.Errors.Select(d => d.ErrorMessage));
        }

        if (errors.Count == 0)
        {
            return await next();
        }

        var failure = typeof(TResponse).IsGenericType
            ? (Result)Activator.CreateInstance(typeof(Result<>).MakeGenericType(typeof(TResponse).GetGenericArguments()))
            : new Result();
        failure.Message = string.Join(" ", errors);
        failure.Code = ResultCode.ValidationError;
        return (TResponse)(object)failure;
    }
}
